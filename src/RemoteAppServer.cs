/*
 * Exposes a WCF application-server client to COM callers: each public method forwards its
 * arguments to one operation of the channel held in com and turns WCF failures into COMException.
 * Set_Appserver must run first to open the channel and record the endpoint. ProgramLogin records
 * its input so that InicializaServer can later reopen the channel on the same endpoint and log in
 * again. Several data methods catch a connection error, call InicializaServer and resend the
 * request once, while the rest only report the error. Untyped COM variants are turned into object
 * arrays before sending, and in several calls DBNull becomes an array holding one empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using RemoteAppServer.ServiceReference;

namespace RemoteAppServer
{
    /// <summary>
    /// COM contract for the login and helper calls. The AS_ data calls are not on it and reach COM
    /// only through the class interface generated for AppServerProxy. Out parameters surface to COM
    /// as by-reference arguments.
    /// </summary>
    [ComVisible(true)]
    [Guid("42FE58D5-15EA-469F-A8E5-39A850BCF8BB")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel every call uses and
        /// records the host and port for later reconnects.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the server's result code. The reconnect path treats a result of 1, or a
        /// non-empty error text, as a failed login.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual makes every public method of the class callable from COM both by dispatch and by
    /// vtable, including the AS_ methods and Dispose. Adding or reordering public methods changes
    /// the vtable layout that early-bound clients use. Registered clients resolve the class by the
    /// fixed Guid and ProgId, so changing them breaks existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("4ACFED0B-45B1-41CA-849C-122675D80C61")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("FenroRix.KNmTgruc")]
    public class AppServerProxy : IAppServerProxy, IDisposable, IAppServer
    {
        /// <summary>
        /// Null until Set_Appserver runs. A call made earlier throws NullReferenceException inside
        /// its try block, and the general catch turns that into a COMException.
        /// </summary>
        RemoteAppServer.ServiceReference.IAppServerService com = null;

        /// <summary>
        /// Fixed inactivity notice reported for communication and timeout errors. In the AS_
        /// methods and Generic it follows the exception type name with no separator, and in the
        /// later methods after two spaces. For example, a timeout in AS_GetParams reports
        /// System.TimeoutException followed at once by this text.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer. It stays null if no
        /// login was made.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login. Nothing else in this class reads it.
        /// </summary>
        Object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login and becomes the COMException text when
        /// that login fails.
        /// </summary>
        String g_Txterror;
        /// <summary>
        /// Endpoint recorded by Set_Appserver and reused by InicializaServer when it reconnects.
        /// </summary>
        String g_host;
        String g_port;

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// exists until Set_Appserver is called.
        /// </summary>
        public AppServerProxy()
        {

        }

        #region APPSERVER
        
        #region AS_Execute
        /// <summary>
        /// Reopens the channel to the recorded endpoint and repeats the last login on it. A failed
        /// login throws out of the caller's catch block, so the caller's resend is skipped and this
        /// COMException is what the COM client sees.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin returns 0 with the error text when the connection itself fails, so the
            // text is checked too.
            int result = ProgramLogin(g_data_in, out g_data_out, out g_Txterror);
            // Example: a connection failure during the replayed login returns 0 with the exception
            // text, so the text test throws. A server result of 1 throws even when the text is
            // empty, giving a COMException with an empty message.
            if (result == 1 || !String.IsNullOrEmpty(g_Txterror))
                throw new COMException(g_Txterror);
        }
        
        /// <summary>
        /// Aborts the previous channel and replaces it. The values are stored first so a later
        /// reconnect uses the same endpoint.
        /// </summary>
        public void Set_Appserver(String host, String port)
        {
            g_host = host;
            g_port = port;
            // Close on a faulted WCF channel throws, while Abort does not, so Abort lets the old
            // channel be dropped in any state.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Dispose and this method cast the channel to IClientChannel, so it must be a WCF
            // client channel and not a plain implementation of the interface.
            this.com = new ServiceWrapper<IAppServerService>(host, port).Channel;
        }
        #endregion

        #region APPLY UPDATES
        /// <summary>
        /// Returns DBNull instead of null so the COM caller receives an empty variant. Connection
        /// errors get one reconnect and retry, and an error during that retry escapes as a WCF
        /// exception, not a COMException. A timeout reconnects but is reported, not retried, since
        /// the server may still apply the updates.
        /// </summary>
        public Object AS_ApplyUpdates(string ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            try
            {
                Object resultObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultObj == null)
                    return DBNull.Value;
                return resultObj;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one. Otherwise server faults would trigger a reconnect and a
                // resend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Object resultObj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultObj == null)
                    return DBNull.Value;
                return resultObj;
            }
            catch (TimeoutException ex)
            {
                // TimeoutException is not a CommunicationException, so it needs its own catch. If
                // the reconnect itself fails, InicializaServer throws its own COMException instead
                // of this timeout report.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region GET RECORS
        /// <summary>
        /// Unlike AS_ApplyUpdates, here both connection errors and timeouts reconnect and resend
        /// once. An error in the resend escapes without COM wrapping.
        /// </summary>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // Example: Params = DBNull becomes "" here and then the one-element array {""} below.
            // A scalar such as 5 becomes {5}, and an object array is sent as it is.
            if (Params is DBNull)
                Params = "";
            Object[] aParams;
            if (Params is System.Object[] && !(Params is DBNull))
                aParams = (Object[])Params;
            else
            {
                aParams = new Object[1];
                aParams[0] = Params;
            }

            try
            {
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                // After every successful call the caller's Params is set to an empty string. Any
                // array the server hands back through aParams therefore does not reach the COM
                // caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                Object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aParams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region DATA REQUEST
        /// <summary>
        /// Only a connection error reconnects and resends; a timeout is reported without a
        /// reconnect.
        /// </summary>
        public Object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] a;
            // Any non-DBNull value is cast to an object array outside the try. A scalar therefore
            // fails with an InvalidCastException that reaches the caller without COM wrapping,
            // while null passes the cast and is passed on as null.
            if (!(Data is DBNull))
                a = (Object[])Data;
            else
            {
                a = new Object[1];
                a[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region GET PROVIDER NAMES
        /// <summary>
        /// Same pattern as AS_DataRequest: one reconnect and resend on connection errors, and a
        /// plain report on timeouts.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region GET PARAMS
        /// <summary>
        /// OwnerData is passed by reference, so the server's value comes back to the caller,
        /// including on the resend after a reconnect.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region ROW REQUEST
        /// <summary>
        /// Row is passed on without conversion, so the caller must supply a value the serializer
        /// can send; object arrays are declared as known types on the contract.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, Object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion
        #region EXECUTE COMMAND
        /// <summary>
        /// A connection error here is reported with its own message and no reconnect, so this
        /// method sends the command at most once.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion
        #endregion
        /// <summary>
        /// Connection and timeout errors do not throw here. The method returns 0, sets the output
        /// to the boxed integer 0 and puts the exception message in p_txtError, which is the case
        /// InicializaServer checks for.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                // g_data_in is stored before this cast, so InicializaServer replays the last input
                // even if this call fails. A non-array input throws InvalidCastException here,
                // which the general catch reports with its message only.
                Object[] lparametros_in = (Object[])p_data_in;
                Object[] larregloSalidaParams;
                int lresult = com.ProgramLogin(lparametros_in, out larregloSalidaParams, out p_txtError);
                p_data_out = larregloSalidaParams;
                return lresult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }




        /// <summary>
        /// No error path here reconnects, and connection errors are reported as the inactivity
        /// notice instead of their own message.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] parametros;
            // The cast is made before the try, so a non-array, non-DBNull input escapes as an
            // InvalidCastException.
            if (pDataIN is DBNull)
            {
                parametros = new Object[1];
                parametros[0] = "";
            }
            else
                parametros = (Object[])pDataIN;
            try
            {
                Object[] pDataOUT_OBJETO;
                int lresult = com.Generic(parametros, out pDataOUT_OBJETO);
                pDataOUT = pDataOUT_OBJETO;
                return lresult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

		#region Nuevas funciones WCF

        /// <summary>
        /// The methods from here on never reconnect. Faults carry only their message; other errors
        /// become the type name, two spaces and either the inactivity notice or the exception's own
        /// message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // Unlike Generic, the cast here is inside the try, so a non-array input is
                // reported through the general catch.
                Object[] lArrProgramaObjeto = (Object[])pArrPrograma;
                Object[] larregloSalidaParams;
                com.BuscarPathProgramaArreglo(lArrProgramaObjeto, pStParams, pStTipUsua, pStCodUsua, out larregloSalidaParams);
                pDataOUT = larregloSalidaParams;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }



        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                // Same cast rule as BuscarPathProgramaArreglo: a null input passes the cast and is
                // passed on as null.
                Object[] larrDatosGenerarRMT = (Object[])pDataIN;
                return com.GenerarRMT(larrDatosGenerarRMT);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] larrDatosAsignaEmpresa = (Object[])pDataIN;
                com.AsignaEmpresa(larrDatosAsignaEmpresa);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Retries once after a connection error. Because the statement is resent, a statement that
        /// had already run on the server before the failure may run twice. A timeout reconnects but
        /// is reported, not retried, since the statement may still run on the server.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            Object[] pDataOUTWCF,lDataSQL;
            int lResultado;
            try
            {
                 lDataSQL = (Object[])pDataIN;
                 lResultado = com.EjecutarSQL(lDataSQL, out pDataOUTWCF,out pStError);
                 pDataOUT = pDataOUTWCF;
                 return lResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // If the reconnect's login fails, InicializaServer throws and the statement is not
                // resent.
                InicializaServer();
				lDataSQL = (Object[])pDataIN;
                lResultado = com.EjecutarSQL(lDataSQL, out pDataOUTWCF, out pStError);
                pDataOUT = pDataOUTWCF;
                return lResultado;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
		#endregion


        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        #region IDisposable Members

        /// <summary>
        /// With no channel this does nothing. com keeps its reference after closing, so
        /// Set_Appserver must be called again before further use.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
}
