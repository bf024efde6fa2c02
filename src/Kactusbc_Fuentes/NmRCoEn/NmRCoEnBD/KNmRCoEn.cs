/*
 * Exposes a remote service to COM clients by forwarding each call to a WCF channel held in com and
 * adapting the arguments both ways: DBNull and scalar values become object arrays, and null
 * results become DBNull. Set_Appserver must run first, because it creates the channel and stores
 * the server and port. ProgramLogin stores its input so that InicializaServer can rebuild the
 * channel and log in again. The IAppServer calls and EjecutarSQL retry once after a
 * CommunicationException, and AS_GetRecords also retries after a timeout. All other failures reach
 * the caller as COMException. Dispose closes the channel, or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KNmRCoEnBD.ServiceReference;

namespace KNmRCoEnBD
{
    /// <summary>
    /// AutoDual makes COM generate a dual interface from the public members of this class. The Guid
    /// and ProgId are the identities under which COM registers it.
    /// </summary>
    [Guid("B49210C7-C5F4-4941-8018-CED5D0507808")]
    [ProgId("KNmRCoEnBD.KNmRCoEn")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KNmRCoEn : IAppServerProxy, IAppServer, IDisposable
    {


        #region Variables
        /// <summary>
        /// Stays null until Set_Appserver runs. A call made before then fails with
        /// NullReferenceException, which the general catch turns into a COMException.
        /// </summary>
        IKNmRCoEnWCF com;
        /// <summary>
        /// Appended directly after the exception type name in the AS_ methods and Generic, and
        /// after two spaces in the later methods.
        /// </summary>
        string g_MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Holds the last login parameters, which InicializaServer replays when it reconnects.
        /// ProgramLogin sets this before its own call, so it is stored even if that login fails.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives only the out values of the replayed login. g_Txterror becomes the COMException
        /// message when the relogin returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;

        /// <summary>
        /// Stored by Set_Appserver so that InicializaServer can rebuild the channel to the same
        /// endpoint.
        /// </summary>
        string g_servidor;
        string g_puerto;
        #endregion


        #region Appserver

        #region Metodos de IAppserver

        /// <summary>
        /// Returns DBNull.Value in place of a null result, so the COM caller gets a database null.
        /// An exception from the retry in the CommunicationException handler is not caught by the
        /// later handlers and leaves the method unchanged.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object lvarRet;
            try
            {
                lvarRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lvarRet == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return lvarRet;
                }

            }
            catch (FaultException faultEx)
            {
                // Service faults pass on only their message, without the exception type name.
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException Ex)
            {
                // Reconnects and logs in again, then repeats the same call once with the same
                // arguments.
                InicializaServer();
                lvarRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (lvarRet == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return lvarRet;
                }
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Normalises arguments before the call: a null CommandText becomes "". DBNull Params
        /// become "" and are then wrapped. Any non-array value is wrapped in a one-element array,
        /// and an existing object[] is passed unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            // For example, Params = 5 becomes new object[] { 5 }, and DBNull becomes new object[]
            // { "" }.
            object[] lvarParams = Params is object[] ? (object[])Params : new object[] { Params };

            object lvarRet;
            try
            {
                lvarRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvarParams, ref OwnerData);
                // Resets the caller's Params to "" instead of passing back the array the service
                // returned through ref.
                Params = "";
                return lvarRet;
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                lvarRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvarParams, ref OwnerData);
                Params = "";
                return lvarRet;
            }
            catch (TimeoutException timeoutEx)
            {
                // Unlike the other methods, a timeout here also triggers a reconnect and one
                // retry, rather than the inactivity error.
                InicializaServer();
                lvarRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lvarParams, ref OwnerData);
                Params = "";
                return lvarRet;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data that is not DBNull is cast to object[]. This cast runs outside the try, so a
        /// non-array value reaches the caller as an InvalidCastException rather than a
        /// COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lvarData = new object[] { "" };
            if (!(Data is DBNull))
                lvarData = (object[])Data;

            try
            {
                return com.AS_DataRequest(ProviderName, lvarData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lvarData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Takes no arguments, so the retry after a reconnect simply repeats the call.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by ref in both the first call and the retry, so the caller sees
        /// whatever the last successful call wrote back.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException Ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer calls, this one does not reconnect: a CommunicationException
        /// becomes a COMException carrying only its message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultEx)
            {
                throw new COMException(faultEx.Message);
            }
            catch (CommunicationException comEx)
            {
                throw new COMException(comEx.Message);
            }
            catch (TimeoutException timeoutEx)
            {
                throw new COMException(timeoutEx.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Communication and timeout failures are not thrown from here. Instead the method returns
        /// 0, with p_data_out set to 0 and the exception message in p_txtError. A p_data_in that is
        /// not an object[] fails the cast and becomes a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] lvarParams = (object[])p_data_in;
                object[] lvarRec;
                int lvarIdx = com.ProgramLogin(lvarParams, out lvarRec, out p_txtError);
                p_data_out = lvarRec;
                return lvarIdx;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception eg)
            {
                throw new COMException(eg.Message);
            }

        }

        /// <summary>
        /// Rebuilds the channel, then replays the stored login, treating a result of 1 as failure.
        /// If the relogin itself hits a communication or timeout error, ProgramLogin returns 0, so
        /// nothing is thrown here and the caller's retry proceeds on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// DBNull input becomes new object[] { "" }, and anything else is cast to object[] before
        /// the try. A failed cast therefore reaches the caller as InvalidCastException. This method
        /// does not reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] lvarParams = pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN;

            try
            {
                object[] lvarRec;
                int lvarIdx = com.Generic(lvarParams, out lvarRec);
                pDataOUT = lvarRec;
                return lvarIdx;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + eg.Message);
            }

        }

        /// <summary>
        /// Returns the date the service reports. There is no reconnect, and every failure becomes a
        /// COMException whose parts are separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }

        }

        /// <summary>
        /// The cast of pArrPrograma runs inside the try, so a non-array argument becomes a
        /// COMException that starts with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] lvarRec;
                object[] lvarPrograma = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(lvarPrograma, pStParams, pStTipUsua, pStCodUsua, out lvarRec);
                pDataOUT = lvarRec;

            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. pDataIN must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lvarParams = (object[])pDataIN;
                return com.GenerarRMT(lvarParams);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }

        }

        /// <summary>
        /// Casts pDataIN to object[] inside the try and forwards it. There is no result and no
        /// reconnect.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lvarParams = (object[])pDataIN;
                com.AsignaEmpresa(lvarParams);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }

        }

        /// <summary>
        /// lvarRec is declared outside the try so that the CommunicationException handler can reuse
        /// it. That handler reconnects, casts pDataIN again and repeats the call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] lvarRec;

            try
            {
                object[] lvarParams = (object[])pDataIN;
                int lvarIdx = com.EjecutarSQL(lvarParams, out lvarRec, out pStError);
                pDataOUT = lvarRec;
                return lvarIdx;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                InicializaServer();
                object[] lvarParams = (object[])pDataIN;
                int lvarIdx = com.EjecutarSQL(lvarParams, out lvarRec, out pStError);
                pDataOUT = lvarRec;
                return lvarIdx;
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }
        }

        /// <summary>
        /// Same forwarding as EjecutarSQL, but a communication error is reported as the inactivity
        /// message instead of being retried.
        /// </summary>
        public int GenericMethod(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] lvarParams = (object[])pDataIn;
                object[] lvarRec;
                int lvarIdx = com.GenericMethod(lvarParams, out lvarRec, out pStError);
                pDataOut = lvarRec;
                return lvarIdx;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (Exception eg)
            {
                throw new COMException(eg.GetType().FullName + "  " + eg.Message);
            }
        }
        #endregion

        #region Metodos de Implementacion

        /// <summary>
        /// Stores the endpoint before building the channel, because InicializaServer reads
        /// g_servidor and g_puerto to reconnect. The new channel replaces any earlier one held in
        /// com.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = new ServiceWrapper<IKNmRCoEnWCF>(pStServidor, pStPuerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A faulted channel is aborted, because it cannot be closed normally. If Close throws a
        /// CommunicationException, the channel is aborted so it is still released.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                {
                    try
                    {
                        ((IClientChannel)com).Close();
                    }
                    catch (CommunicationException)
                    {
                        ((IClientChannel)com).Abort();
                    }
                }
            }
        }

        #endregion
    }
}
