// Stand-in for the KNmRcogaWCF application server, which can't be had here: it hosts IKNmRcogaWCF over net.tcp
// without a database; each answer is computed from the call's input or from the rows stored by earlier calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmRcogaBD.ServiceReference;

namespace AppServer
{
    //Sin IncludeExceptionDetailInFaults el WCF de Mono cambia el texto de una FaultException por uno generico
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmRcoga : IKNmRcogaWCF
    {
        static Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();

        private string usuario;
        private string empresa;

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Console.ReadLine();
            host.Close();
        }

        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(ServidorKNmRcoga));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmRcogaWCF), new NetTcpBinding(), "net.tcp://localhost:" + puerto + "/KNmRcogaWCF");
            KactusDiscovery.SerializadorConTiposConocidos.Aplicar(endpoint);
            host.Open();
            return host;
        }

        void Registrar(string operacion, bool requiereSesion = true)
        {
            Console.WriteLine(operacion + " usuario=" + usuario + " empresa=" + empresa);
            if (requiereSesion && usuario == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        List<object> Filas(string proveedor)
        {
            if (!filas.ContainsKey(proveedor))
            {
                filas[proveedor] = new List<object>();
            }
            return filas[proveedor];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates");
            lock (filas)
            {
                Filas(ProviderName).Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords");
            lock (filas)
            {
                object[] registros = Filas(ProviderName).Take(Count == -1 ? int.MaxValue : Count).ToArray();
                RecsOut = registros.Length;
                return registros;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest");
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (filas)
            {
                return string.Join(",", filas.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams");
            lock (filas)
            {
                return Filas(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest");
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute");
            lock (filas)
            {
                Filas(ProviderName).Clear();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", false);
            string nombre = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(nombre))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa");
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL");
            pDataOUT = pDataIN;
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia vacía";
                return 1;
            }
            pStError = "";
            return 0;
        }

        public int GenerarReporte(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Registrar("GenerarReporte");
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
