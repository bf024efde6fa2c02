namespace KNmRCoEnBD.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRCoEnWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRCoEnWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AS_Execute", ReplyAction="http://kactus/IKNmRCoEnWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRCoEnWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/Generic", ReplyAction="http://kactus/IKNmRCoEnWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRCoEnWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRCoEnWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRCoEnWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRCoEnWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRCoEnWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRCoEnWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRCoEnWCF/GenericMethod", ReplyAction="http://kactus/IKNmRCoEnWCF/GenericMethodResponse")]
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int GenericMethod(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
