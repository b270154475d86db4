/*
 * Exposes a WCF session service to COM clients. Methods turn COM variants into the object arrays
 * the contract expects where needed, forward the call over the channel in com, and turn WCF errors
 * into COMException. Set_Appserver must run first to build the channel, and ProgramLogin next.
 * Both store their inputs in fields that InicializaServer replays to rebuild the channel and log
 * in again. Several methods run that rebuild on a CommunicationException and retry the call once,
 * while others only rethrow. Dispose closes the channel, or aborts it when it has faulted.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
//Añadimos las UTILIDADES PARA EL USO DE WCF
using KNmRcogaBD.ServiceReference;

namespace KNmRcogaBD
{
    /// <summary>
    /// Registered for COM under this GUID and ProgId. AutoDual gives COM clients a class interface
    /// with both early-bound and late-bound access to the public members.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("339D7BBE-29DD-466F-85A8-1964F8B3C47F"), ProgId("KNmRcogaBD.KNmRcoga")]
    public class KNmRcoga : IAppServerClient, Midas.IAppServer, IDisposable
    {
        #region DECLARACION DE VARIABLES

        /// <summary>
        /// WCF channel for the contract. It stays null until Set_Appserver runs, so an earlier call
        /// hits a NullReferenceException, which the catch-all blocks wrap into a COMException.
        /// </summary>
        IKNmRcogaWCF com = null;

        /// <summary>
        /// Spanish notice that the idle time ran out and the user must log in again. It is appended
        /// to the exception type name for timeouts and, in some methods, for communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Last login input and outputs, kept so InicializaServer can repeat ProgramLogin with the
        /// same data after rebuilding the channel.
        /// </summary>
        private Object g_data_in;
        private Object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Arguments of the last Set_Appserver call, reused by InicializaServer to build a fresh
        /// channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        #endregion DECLARACION DE VARIABLES

        #region Métodos de la interface Midas.IAppServer

        /// <summary>
        /// Forwards to the service and returns a null result as DBNull.Value, so the COM caller
        /// receives a null variant instead of nothing.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException must be caught before CommunicationException because it derives from
            // it, and the compiler rejects the reverse order. TimeoutException gets its own branch
            // since it is not a CommunicationException.
            try
            {
                var response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return response != null ? response : DBNull.Value;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Rebuilds the channel, logs in again, then retries once. An exception from the
                // retry is raised inside the catch block, so the sibling handlers do not wrap it.
                InicializaServer();

                var response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                return response != null ? response : DBNull.Value;
            }
            catch (System.TimeoutException timeout)
            {
                // The session is reset for the next call, but this call is still reported as
                // failed with the session notice.
                InicializaServer();

                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// The contract takes Params as object[]. A DBNull is first turned into an empty string,
        /// and any non-array value is wrapped in a one-element array. For example, Params = DBNull
        /// gives tmpParams = [""], while an object[] passes through unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if(CommandText == null)
            {
                CommandText = "";
            }
            if(Params is DBNull)
            {
                Params = "";
            }
            object[] tmpParams;
            if(Params is object[] && (! (Params is DBNull ) ))
            {
                tmpParams = (object[])Params; 
            }
            else 
            {
                tmpParams = new object[1];
                tmpParams[0] = Params;
            }

            try
            {
                var response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);

                // The caller's Params comes back as an empty string, not as the tmpParams array
                // the service may have updated through ref.
                Params = "";

                return response;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                var response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);

                Params = "";

                return response;
            }
            catch (System.TimeoutException timeout)
            {
                // Here a timeout also triggers the rebuild and one retry, unlike in
                // AS_ApplyUpdates.
                InicializaServer();

                var response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);

                Params = "";

                return response;
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as [""]. Any other value is cast to object[] before the try, so a
        /// non-array raises InvalidCastException without the COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tmpData;
            if (!(Data is DBNull))
            {
                tmpData = (object[])Data;
            }
            else
            {
                tmpData = new object[1];
                tmpData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, tmpData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                return com.AS_DataRequest(ProviderName, tmpData);
            }
            catch (System.TimeoutException timeout)
            {
                // Timeouts are not retried here, and the channel is left as it is.
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// A CommunicationException gets one rebuild and retry, and a timeout becomes a
        /// COMException with the session notice.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_GetProviderNames. OwnerData is passed by ref, so the retry sends
        /// whatever value the failed attempt left in it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// Same rebuild-and-retry on communication errors. Row is passed through as a plain object
        /// without array conversion.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// No retry here. Every error, communication ones included, is rethrown as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }
        #endregion
        
        #region Implementación para FuncionesGlobalesWCF
        
        /// <summary>
        /// Logs in through the service. Communication and timeout errors do not throw; instead they
        /// return 1 with p_data_out set to 0 and p_txtError holding the exception message, and
        /// InicializaServer reads that 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer can replay the same input later.
                g_data_in = p_data_in;
                object[] tmp_data_in = (object[])p_data_in;

                object[] tmp_data_out;

                int response = com.ProgramLogin(tmp_data_in, out tmp_data_out, out p_txtError);
                
                // The object[] from the service reaches the COM caller as a variant through the
                // object out parameter.
                p_data_out = tmp_data_out;

                return response;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;

                return 1;
            }
            catch (System.TimeoutException timeout)
            {
                p_data_out = 0;
                p_txtError = timeout.Message;

                return 1;
            }
            catch (Exception x)
            {
                throw new COMException(x.Message);
            }
        }
        /// <summary>
        /// A DBNull input is sent as [""]; any other input must be an object[], cast before the
        /// try. Communication errors are not retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objData;
            if ( pDataIN is DBNull )
            {
                objData = new object[1];
                objData[0] = "";
            }
            else
            {
                objData = (object[])pDataIN;
            }

            try
            {
                object[] tmpDataOUT;
                int response = com.Generic(objData, out tmpDataOUT);

                pDataOUT = tmpDataOUT;

                return response;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }
        /// <summary>
        /// No retry. Each WCF error becomes a COMException whose text joins the exception type name
        /// and message with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        /// <summary>
        /// The casts sit inside the try, so a non-array input surfaces as a COMException naming
        /// InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objData = (object[])pArrPrograma;
                object[] tmpDataOUT;
                    com.BuscarPathProgramaArreglo(objData, pStParams, pStTipUsua, pStCodUsua, out tmpDataOUT);

                    pDataOUT = tmpDataOUT;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        /// <summary>
        /// pDataIN must be an object[]; the service's integer result is returned unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] objData = (object[])pDataIN;
                return com.GenerarRMT(objData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        /// <summary>
        /// Same cast and error handling as GenerarRMT, with no result returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objData = (object[])pDataIN;
                com.AsignaEmpresa(objData);
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        /// <summary>
        /// On a CommunicationException the input is cast again and the call is retried once after
        /// the rebuild. A timeout rebuilds the session but still throws.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] objData = (object[])pDataIN;
                object[] tmpDataOUT;
                int response = com.EjecutarSQL(objData, out tmpDataOUT, out pStError);

                pDataOUT = tmpDataOUT;

                return response;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();

                object[] objData = (object[])pDataIN;
                object[] tmpDataOUT;
                int response = com.EjecutarSQL(objData, out tmpDataOUT, out pStError);

                pDataOUT = tmpDataOUT;

                return response;
            }
            catch (System.TimeoutException timeout)
            {
                InicializaServer();

                throw new COMException(timeout.GetType().FullName + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }
        /// <summary>
        /// Same out-array conversion as EjecutarSQL, but every error is rethrown without a retry.
        /// </summary>
        public int GenerarReporte(object pDataIn, out object pDataOut, out String pStError)
        {
            try
            {
                object[] objData = (object[])pDataIn;
                object[] tmpDataOUT;
                int response = com.GenerarReporte(objData, out tmpDataOUT, out pStError);
                
                pDataOut=tmpDataOUT;

                return response;
            }
            catch (FaultException f)
            {
                throw new COMException(f.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeout)
            {
                throw new COMException(timeout.GetType().FullName + "  " + Message);
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + "  " + x.Message);
            }
        }

        #endregion
        /// <summary>
        /// Rebuilds the channel from the stored Set_Appserver values and repeats the last login, so
        /// both must have run earlier. A result of 1 from ProgramLogin becomes a COMException
        /// carrying the stored error text, including the 1 it returns on communication or timeout
        /// errors.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // The outputs overwrite g_data_out and g_Txterror, and g_data_in is stored again with
            // the same value.
            int val = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);

            if (val == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the two values for later rebuilds and replaces com with a new channel taken from
        /// the wrapper's Channel property.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            com = new KactusDiscovery.ServiceWrapper<KNmRcogaBD.ServiceReference.IKNmRcogaWCF>(valueA, valueB).Channel;

        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when com is null. Close on a faulted WCF channel throws, so a faulted
        /// channel is aborted instead and the method returns early.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The contract type is cast to IClientChannel to read State, since WCF channel
                // proxies implement that interface.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                    return;
                }

                ((System.ServiceModel.IClientChannel)com).Close();
            }

        }

    }

    /// <summary>
    /// COM-visible interface for the channel setup and the global functions. The class implements
    /// it alongside Midas.IAppServer.
    /// </summary>
    [ComVisible(true), Guid("2C5B611A-DB62-48F7-B403-3EDABBEA2280")]
    public interface IAppServerClient
    {
        void Set_Appserver(string valueA, string valueB);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);

        int GenerarReporte(object pDataIn, out object pDataOut, out String pStError);
    }
}
