/*
 * Demo client that drives KNmRcoga against a running application server. It connects using args[0]
 * as host:port and args[1] as the service name, logs in as args[2], then calls each operation once
 * and prints every result through Mostrar. Rows are written to EMPLEADOS, read back, cleared with
 * AS_Execute and read again, so the second AS_GetRecords shows the state after the command. It
 * returns 0 after Dispose, and 1 when the login is rejected or any call raises a COMException.
 * Other exceptions, such as the one from fewer than three arguments, are not caught.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmRcogaBD;

namespace Cliente
{
    //Hace la parte del cliente Kactus: crea KNmRcoga y llama cada una de sus funciones como lo hace Delphi
    public class Cliente
    {
        public static int Main(string[] args)
        {
            KNmRcoga servidor = new KNmRcoga();
            object datosOut;
            // owner and parametros are passed by ref to several calls in turn, so whatever one
            // call writes back is what the next one sends.
            object owner = null;
            object parametros = DBNull.Value;
            string error;
            int errores;
            int registros;

            try
            {
                // This must come before any other call. The tests pass an address such as
                // localhost:18523 and the service name KNmRcogaWCF.
                servidor.Set_Appserver(args[0], args[1]);

                // A nonzero result means rejection, with the reason in error, and the run stops
                // there with exit code 1.
                if (servidor.ProgramLogin(new object[] { args[2] }, out datosOut, out error) != 0)
                {
                    Console.WriteLine("ProgramLogin rechazado: " + error);
                    return 1;
                }
                Console.WriteLine("ProgramLogin: " + Mostrar(datosOut));

                // Two rows go to the same provider before the read below, so that read has
                // something to return. Each line prints the returned value plus the ErrorCount out
                // parameter.
                Console.WriteLine("AS_ApplyUpdates: " + Mostrar(servidor.AS_ApplyUpdates("EMPLEADOS", new object[] { 1, "Ana" }, 0, out errores, ref owner)) + ", ErrorCount " + errores);
                Console.WriteLine("AS_ApplyUpdates: " + Mostrar(servidor.AS_ApplyUpdates("EMPLEADOS", new object[] { 2, "Luis" }, 0, out errores, ref owner)) + ", ErrorCount " + errores);
                // Count -1 asks for every record, and RecsOut reports how many came back.
                Console.WriteLine("AS_GetRecords: " + Mostrar(servidor.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "", ref parametros, ref owner)) + ", RecsOut " + registros);
                Console.WriteLine("AS_GetProviderNames: " + Mostrar(servidor.AS_GetProviderNames()));
                Console.WriteLine("AS_GetParams: " + Mostrar(servidor.AS_GetParams("EMPLEADOS", ref owner)));
                Console.WriteLine("AS_RowRequest: " + Mostrar(servidor.AS_RowRequest("EMPLEADOS", new object[] { 1 }, 0, ref owner)));
                Console.WriteLine("AS_DataRequest: " + Mostrar(servidor.AS_DataRequest("EMPLEADOS", new object[] { "a", "b" })));
                // Generic returns an int, printed directly, followed by whatever it placed in
                // datosOut.
                Console.WriteLine("Generic: " + servidor.Generic(new object[] { "CONSULTA", 7 }, out datosOut) + " " + Mostrar(datosOut));
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                Console.WriteLine("EjecutarSQL: " + servidor.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datosOut, out error) + " " + Mostrar(datosOut) + " '" + error + "'");
                Console.WriteLine("GenerarReporte: " + servidor.GenerarReporte(new object[] { "NOMINA", 2026 }, out datosOut, out error) + " " + Mostrar(datosOut) + " '" + error + "'");
                Console.WriteLine("GenerarRMT: " + servidor.GenerarRMT(new object[] { "RMT", 12, 2026 }));
                // The last argument reuses the login name from args[2]. The result arrives only
                // through datosOut, which is printed on the next line.
                servidor.BuscarPathProgramaArreglo(new object[] { "NmNomina", "NmLiquida" }, "", "U", args[2], out datosOut);
                Console.WriteLine("BuscarPathProgramaArreglo: " + Mostrar(datosOut));
                servidor.AsignaEmpresa(new object[] { "001" });
                Console.WriteLine("AsignaEmpresa: 001");
                servidor.ActualizarSalidas("NmNomina");
                Console.WriteLine("ActualizarSalidas: NmNomina");

                // This clears the EMPLEADOS provider, so the read that follows shows the provider
                // after the command.
                servidor.AS_Execute("EMPLEADOS", "DELETE FROM EMPLEADOS", ref parametros, ref owner);
                Console.WriteLine("AS_Execute: EMPLEADOS");
                Console.WriteLine("AS_GetRecords: " + Mostrar(servidor.AS_GetRecords("EMPLEADOS", -1, out registros, 0, "", ref parametros, ref owner)) + ", RecsOut " + registros);

                // After Dispose the client no longer answers, and the tests expect any further
                // call to throw COMException.
                servidor.Dispose();
                Console.WriteLine("Dispose");
                return 0;
            }
            catch (COMException x)
            {
                Console.WriteLine("COMException: " + x.Message);
                return 1;
            }
        }

        /// <summary>
        /// Formats a result for the console. Arrays, including byte arrays and nested ones, are
        /// expanded recursively, so rows {1,"Ana"} and {2,"Luis"} print as { { 1, Ana }, { 2, Luis
        /// } }. DBNull prints as the word DBNull, and null prints as an empty string because
        /// Convert.ToString of a null object gives an empty string.
        /// </summary>
        static string Mostrar(object valor)
        {
            if (valor is Array)
            {
                return "{ " + string.Join(", ", ((Array)valor).Cast<object>().Select(Mostrar)) + " }";
            }
            return valor is DBNull ? "DBNull" : Convert.ToString(valor);
        }
    }
}
