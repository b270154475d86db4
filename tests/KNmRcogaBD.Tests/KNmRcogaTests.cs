/*
 * Integration tests that run the KNmRcoga client against the AppServer stub on a fixed local port.
 * Each test instance opens its own host in a field initializer and aborts it in Dispose; xUnit
 * runs the tests of one class one after another, which the shared port requires. Reiniciar aborts
 * and reopens the host to cut live connections. Rows written through AS_ApplyUpdates survive a
 * restart because the stub keeps them in a static dictionary, while login state does not, since it
 * lives in the per-session service instance. Iniciar gives a client that has already logged in.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmRcogaBD.Tests
{
    public class KNmRcogaTests : IDisposable
    {
        const int Puerto = 18523;

        /// <summary>
        /// The host opens at construction, so every test begins with a listening server.
        /// </summary>
        private ServiceHost host = AppServer.ServidorKNmRcoga.Abrir(Puerto);

        public void Dispose()
        {
            // Abort, rather than Close, drops open sessions at once instead of waiting for clients
            // to finish.
            host.Abort();
        }

        void Reiniciar()
        {
            // Aborting cuts the client's existing connection. The new host starts with no
            // sessions, so session-bound calls pass only after a fresh login.
            host.Abort();
            host = AppServer.ServidorKNmRcoga.Abrir(Puerto);
        }

        KNmRcoga Conectar()
        {
            var cliente = new KNmRcoga();
            cliente.Set_Appserver("localhost:" + Puerto, "KNmRcogaWCF");
            return cliente;
        }

        KNmRcoga Iniciar()
        {
            var cliente = Conectar();
            object datos;
            string error;
            // Later calls that need a session depend on this login succeeding.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            return cliente;
        }

        [Fact]
        public void ProgramLogin_RechazaUsuarioVacioOConexionPerdidaYAceptaUsuario()
        {
            var cliente = Conectar();
            object datos;
            string error;

            // The server refuses an empty name with code 1 and the text Usuario requerido.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario requerido", error);

            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);

            Reiniciar();
            // After the restart, the login over the cut connection is expected to return 1 instead
            // of throwing.
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana" }, out datos, out error));
        }

        [Fact]
        public void DatosDelProveedor_SeEscribenYSeLeen()
        {
            var cliente = Iniciar();
            object owner = null;
            object parametros = DBNull.Value;
            int errores, registros;

            // The stub returns null from AS_ApplyUpdates, and the test expects that to reach the
            // caller as DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("EMPLEADOS", new object[] { 1, "Ana" }, 0, out errores, ref owner));
            // A byte array as Delta must round-trip with its type intact, as the cast in the read
            // below checks.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("EMPLEADOS", new byte[] { 7, 8 }, 0, out errores, ref owner));

            // Count -1 returns every stored row. EMPLEADOS is written only by this test, so
            // exactly the two rows above are expected.
            var filas = (object[])cliente.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal(2, registros);
            Assert.Equal(new object[] { 1, "Ana" }, (object[])filas[0]);
            Assert.Equal(new byte[] { 7, 8 }, (byte[])filas[1]);
            // parametros goes in as DBNull.Value and is expected to come back as an empty string.
            Assert.Equal("", parametros);

            Assert.Contains("EMPLEADOS", ((string)cliente.AS_GetProviderNames()).Split(','));
            // The stub answers AS_GetParams with the provider's row count, hence 2.
            Assert.Equal(2, cliente.AS_GetParams("EMPLEADOS", ref owner));
            Assert.Equal("Luis", cliente.AS_RowRequest("EMPLEADOS", "Luis", 0, ref owner));
            // The stub returns the length of Data, so the expected 1 means DBNull.Value arrives as
            // a one-element array.
            Assert.Equal(1, cliente.AS_DataRequest("EMPLEADOS", DBNull.Value));

            cliente.AS_Execute("EMPLEADOS", "DELETE", ref parametros, ref owner);
            // AS_Execute clears the provider whatever the command text, so the same read now
            // yields no rows.
            Assert.Empty((object[])cliente.AS_GetRecords("EMPLEADOS", -1, out registros, 0, null, ref parametros, ref owner));
            Assert.Equal(0, registros);
        }

        [Fact]
        public void FuncionesDelServidor_Responden()
        {
            var cliente = Iniciar();
            object datos;
            string error;

            // Generic echoes its input and returns its length. The expected 1 and { "" } show
            // DBNull.Value reaching the server as a single empty string.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);

            Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            // An empty first element makes the stub answer 1 with Sentencia vacía.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia vacía", error);

            Assert.Equal(0, cliente.GenerarReporte(new object[] { "NOMINA", 3 }, out datos, out error));
            Assert.Equal(new object[] { "NOMINA", 3 }, (object[])datos);
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "RMT", 1 }));
            cliente.BuscarPathProgramaArreglo(new object[] { "NmNomina" }, "", "U", "ana", out datos);
            Assert.Equal(new object[] { "NmNomina.exe" }, (object[])datos);

            // Client and server share the machine clock, so a one-minute window on either side is
            // enough.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            cliente.AsignaEmpresa(new object[] { "01" });
            cliente.ActualizarSalidas("NmNomina");
        }

        [Fact]
        public void Llamadas_SinSesion_LanzanCOMExceptionConElErrorDelServidor()
        {
            var cliente = Conectar();

            // For session-bound calls made without a login, the stub raises a FaultException. The
            // client is expected to surface it as a COMException with the same message.
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => cliente.AsignaEmpresa(new object[] { "01" })).Message);
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => cliente.ActualizarSalidas("NmNomina")).Message);
        }

        [Fact]
        public void ConexionPerdida_SeReconectaEIniciaSesionDeNuevo()
        {
            var cliente = Iniciar();
            object owner = null;
            object parametros = DBNull.Value;
            object datos;
            string error;
            int errores, registros;

            //El WCF de Mono da TimeoutException en la primera llamada tras perder la conexion: las escrituras no se reenvian
            Reiniciar();
            // Both failing writes leave no row, so the count read further down is 1, from the
            // successful write only.
            Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("CARGOS", new object[] { "Jefe" }, 0, out errores, ref owner));
            Reiniciar();
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // This write needs a session on the new host, so success here means the client logged
            // in again by itself after the failure above.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("CARGOS", new object[] { "Jefe" }, 0, out errores, ref owner));

            Reiniciar();
            // The static row store survives the restart, and this read on a freshly restarted host
            // is expected not to throw.
            cliente.AS_GetRecords("CARGOS", -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal(1, registros);

            Reiniciar();
            // The test expects the COMException for this call to carry the timeout text.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => cliente.Generic(DBNull.Value, out datos)).Message);
        }

        [Fact]
        public void Dispose_CierraLaConexion()
        {
            var cliente = Iniciar();
            object datos;

            cliente.Dispose();

            // A disposed client is expected to throw here, not reconnect as it does after a lost
            // connection.
            Assert.Throws<COMException>(() => cliente.Generic(DBNull.Value, out datos));
        }
    }
}
