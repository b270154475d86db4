/*
 * Creates WCF net.tcp client channels for a contract T and makes each operation's data-contract
 * serializer also accept the known types declared on that operation. ServiceWrapper builds the
 * factory, swaps the serializer behaviors through Aplicar, then creates the channel. The
 * application server calls Aplicar on its own endpoint, so both ends serialize with the same type
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string servicio)
        {
            var fabrica = new ChannelFactory<T>(new NetTcpBinding(), "net.tcp://" + servidor + "/" + servicio);
            // This has to run before CreateChannel, which builds the serializers from the
            // behaviors present at that moment.
            SerializadorConTiposConocidos.Aplicar(fabrica.Endpoint);
            Channel = fabrica.CreateChannel();
        }
    }

    //El WCF de Mono ignora [ServiceKnownType] en las operaciones sincronas: se añaden aqui los tipos conocidos de cada operacion
    public class SerializadorConTiposConocidos : DataContractSerializerOperationBehavior
    {
        private OperationDescription operacion;

        public SerializadorConTiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The known types WCF passes in come first, then the ones from the operation
            // description. Duplicates are not filtered out.
            return base.CreateSerializer(type, name, ns, knownTypes.Concat(operacion.KnownTypes).ToList());
        }

        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (var operacion in endpoint.Contract.Operations)
            {
                // Removing the stock behavior first leaves one serializer behavior per operation
                // instead of two.
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorConTiposConocidos(operacion));
            }
        }
    }
}
