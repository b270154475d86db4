namespace KNmRcogaBD.ServiceReference {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRcogaWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRcogaWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRcogaWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRcogaWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRcogaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRcogaWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRcogaWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRcogaWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AS_Execute", ReplyAction="http://kactus/IKNmRcogaWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRcogaWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/Generic", ReplyAction="http://kactus/IKNmRcogaWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRcogaWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRcogaWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRcogaWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRcogaWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRcogaWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRcogaWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRcogaWCF/GenerarReporte", ReplyAction="http://kactus/IKNmRcogaWCF/GenerarReporteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarReporte(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
