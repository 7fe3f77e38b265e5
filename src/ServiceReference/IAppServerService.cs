/*
 * Declares the WCF service contract that the proxy's channel is built on. Each method maps to one
 * request and reply action, and out and ref parameters travel back in the reply message.
 * SessionMode.Required demands a session-capable binding, so each channel carries one session and
 * a new channel starts a new one; the proxy logs in again after reconnecting. ConfigurationName is
 * the contract name the client endpoint configuration must use. The ServiceKnownType attributes
 * let parameters typed as object carry object arrays through serialization.
 */
namespace RemoteAppServer.ServiceReference {
    
    
    /// <summary>
    /// Client channel for WCF service IAppServerService
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmTgrucWCF", SessionMode=global::System.ServiceModel.SessionMode.Required)]
    public interface IAppServerService {
        
        /// <summary>
        /// Delta and OwnerData are untyped, so they can only carry values the serializer knows,
        /// such as object arrays.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmTgrucWCF/AS_ApplyUpdatesResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        /// <summary>
        /// Params is typed as an object array here, while the COM-facing method takes a single
        /// object and wraps it before calling.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmTgrucWCF/AS_GetRecordsResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        /// <summary>
        /// Data must already be an object array; the proxy substitutes a one-element array for
        /// DBNull.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmTgrucWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        /// <summary>
        /// The provider names come back as an array inside the untyped result.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmTgrucWCF/AS_GetProviderNamesResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetProviderNames();
        
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_GetParams", ReplyAction="http://kactus/IKNmTgrucWCF/AS_GetParamsResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        /// <summary>
        /// Row travels as object and relies on the known type when it holds an array.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmTgrucWCF/AS_RowRequestResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        /// <summary>
        /// Params is untyped here, unlike in AS_GetRecords, so the proxy passes the caller's value
        /// straight through.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AS_Execute", ReplyAction="http://kactus/IKNmTgrucWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        /// <summary>
        /// pStError carries the server's error text. The proxy also fills it itself when the call
        /// cannot reach the server.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/ProgramLogin", ReplyAction="http://kactus/IKNmTgrucWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        /// <summary>
        /// Request and reply are both object arrays, which the proxy converts from and to COM
        /// variants.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/Generic", ReplyAction="http://kactus/IKNmTgrucWCF/GenericResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        /// <summary>
        /// No known-type attribute is needed because no parameter or result is typed as object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmTgrucWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        /// <summary>
        /// Takes only a string, so no known type is declared either.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmTgrucWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        /// <summary>
        /// The result comes back only through pDataOUT. The operation is not one-way, so the caller
        /// still waits for the reply.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmTgrucWCF/BuscarPathProgramaArregloResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        /// <summary>
        /// The server's integer result is returned to the proxy as it is.
        /// </summary>
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/GenerarRMT", ReplyAction="http://kactus/IKNmTgrucWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        /// <summary>
        /// Has no result, but as a request-reply operation it still reports server faults to the
        /// caller.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmTgrucWCF/AsignaEmpresaResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        /// <summary>
        /// The integer result and pStError both return to the caller. On a connection error the
        /// proxy resends this request once.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmTgrucWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmTgrucWCF/EjecutarSQLResponse")]
        [global::System.ServiceModel.ServiceKnownType(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
