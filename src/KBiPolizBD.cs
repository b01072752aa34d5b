/*
 * Exposes a COM-visible object that passes each COM call on to a sessionful WCF service through
 * one channel proxy held in com. Along the way it turns COM variants such as DBNull or boxed
 * values into the object[] shapes the contract expects. Set_Appserver must run first to create the
 * channel, and ProgramLogin stores its input so that InicializaServer can later build a new
 * channel and log in again with the same host, port and login data. On a dropped connection some
 * methods reconnect and send the call once more, while others only report it; errors that are not
 * retried leave as COMException.
 */
using System;
using Midas;
using KBiPolizBD.ServiceReference;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KBiPolizBD
{
    /// <summary>
    /// COM interface for the operations outside the AS_ group; the class also implements IAppServer
    /// and exposes its AS_ methods through the dual class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("7D0D6D1E-2E99-4534-AEB8-C891AF461037")]
    public interface IKBiPoliz
    {
        /// <summary>
        /// Must run before any other member, since every forwarding method dereferences com and
        /// only this method assigns it.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// Returns the server's result code, where 1 means rejected; on a lost connection or
        /// timeout it returns 0 with a boxed int 0 in p_data_out instead of throwing.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual makes all public members of the class, including the AS_ methods, callable by
    /// early- and late-bound COM clients under the ProgId below.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("e178e5b8-539f-479d-93a4-c65b48294623")]
    [ProgId("KBiPolizBD.KBiPoliz")]
    public class KBiPoliz : IKBiPoliz, IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy for the current server session; Set_Appserver replaces it, so a call retried after
        /// InicializaServer goes over a new channel and a new session.
        /// </summary>
        IKBiPolizWCF com;

        /// <summary>
        /// Added after the exception's type name when a call times out, and in some methods also
        /// when the connection is lost.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creation uses this parameterless constructor, so com stays null until Set_Appserver
        /// is called.
        /// </summary>
        public KBiPoliz()
        {
        }

        /// <summary>
        /// Uses the stored host, port and last login input, so it only works after both
        /// Set_Appserver and ProgramLogin have run once; if the login fails, it throws a
        /// COMException carrying the error text.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // A return code of 1 is a failed login; a CommunicationException or TimeoutException
            // inside ProgramLogin returns 0 with 0 in the data, so that counts as failed too.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // g_Txterror holds either the server's error text or the message of the
                // communication exception caught inside ProgramLogin.
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Each call aborts the channel it replaces; the channel current at Dispose is closed or
            // aborted there.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The proxy taken from the wrapper is later cast to IClientChannel for Abort, Close
            // and State, so it has to be a WCF client channel.
            com = new KactusDiscovery.ServiceWrapper<IKBiPolizWCF>(host, port).Channel;
        }

        /// <summary>
        /// Last input given to ProgramLogin, replayed by InicializaServer; it stays null until the
        /// first login.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login, kept only so InicializaServer can test
        /// them.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port kept so that a reconnect reaches the same server.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// A null result becomes DBNull.Value, so the COM side gets a DBNull variant on both the
        /// first and the retried call.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }

            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one, or server faults would start a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection is handled by logging in again and sending the same delta
                // once more; a second failure propagates out of this handler as it is, not as a
                // COMException.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return result;
                }
            }
            catch (TimeoutException g)
            {
                // The server may have applied the delta already: the session is renewed, but the
                // call is not sent again.
                InicializaServer();
                throw new COMException(g.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The contract takes Params as object[], so a value that is not an array is wrapped in a
        /// one-element array. For example, Params = 5 is sent as {5}, and Params = DBNull is first
        /// replaced by "" and sent as {""}. A null CommandText is sent as an empty string.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if ((Params is System.DBNull))
                Params = "";

            object[] Par;
            if ((Params is object[]) && !(Params is System.DBNull))
            {
                Par = (object[])Params;
            }
            else
            {
                Par = new object[1];
                Par[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Par, ref OwnerData);
                // Params is set to an empty string after the call, so the caller does not get back
                // the array that was sent or anything the server wrote into Par.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Par, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and sends the read a second
                // time.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Par, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] strData;

            // Any value other than DBNull must already be an object[]; this cast runs before the
            // try block, so an InvalidCastException reaches the COM caller without translation.
            if (!System.DBNull.Value.Equals(Data))
            {
                strData = (object[])Data;
            }
            else
            {
                strData = new object[1]; //<-- ahora si envia vacio en lugar de nulo
                strData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, strData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, strData);
            }
            catch (TimeoutException g)
            {
                // A timeout does not reconnect here; the caller gets the type name followed by the
                // inactivity message.
                throw new COMException(g.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The reconnect and retry apply only to a dropped connection; a timeout is
                // reported without reconnecting.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Same pattern: reconnect on connection loss, then send the call once more.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Row and OwnerData are sent again without change on the retried call.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (CommunicationException f)
            {
                // A dropped connection is not retried here; only the exception's message is passed
                // on, with no type name.
                throw new COMException(f.Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so even a rejected or failing
                // login replaces the data that InicializaServer replays.
                g_data_in = p_data_in; //INICIO EL varialble que almacena la informacion
                // p_data_in must be an object[]; any other type fails this cast and the general
                // handler throws a COMException.
                object[] strData = (object[])p_data_in;

                object[] dataout;
                int Intout = com.ProgramLogin(strData, out dataout, out p_txtError);
                p_data_out = dataout;

                return Intout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                // The boxed int 0 in p_data_out is what InicializaServer checks to detect this
                // case, together with the return code.
                p_data_out = 0;
                p_txtError = f.Message;
                return 0;
            }
            catch (TimeoutException h)
            {
                p_data_out = 0;
                p_txtError = h.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] strData;

            // DBNull input is sent as a one-element array holding an empty string; any other input
            // must be an object[], and this cast runs outside the try block.
            if ((pDataIN is System.DBNull))
            {
                strData = new object[1];
                strData[0] = "";
            }
            else
            {
                strData = (object[])pDataIN;
            }

            try
            {
                object[] dataout;
                int Intout = com.Generic(strData, out dataout);
                pDataOUT = dataout;
                return Intout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                // No reconnect here: both a dropped connection and a timeout reach the caller as
                // the type name plus the inactivity message.
                throw new COMException(f.GetType().FullName + Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // From here on, the messages put two spaces between the exception type name and
                // the text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                // The connection is not rebuilt, so later calls keep using the same channel until
                // Set_Appserver is called again.
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + "  " + Message);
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
                // Sends only the program code; there is no result, so success means that no
                // exception came back.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so an argument that is not an array becomes a
                // COMException carrying the InvalidCastException type name.
                object[] strData = (object[])pArrPrograma;
                object[] dataout;
                com.BuscarPathProgramaArreglo(strData, pStParams, pStTipUsua, pStCodUsua, out dataout);

                // pDataOUT gets the server's array only when the call returns normally; on any
                // exception the method throws instead.
                pDataOUT = dataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] strData = (object[])pDataIN;
                // The server's integer result is returned to the COM caller unchanged.
                return com.GenerarRMT(strData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] strData = (object[])pDataIN;
                // Errors are reported the same way as in the other methods that do not retry.
                com.AsignaEmpresa(strData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException g)
            {
                throw new COMException(g.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // pDataIN must be an object[]; the retry below casts it again from the same
                // argument, so the resent statement gets the same input.
                object[] strData = (object[])pDataIN;
                object[] dataout;
                int Intout = com.EjecutarSQL(strData, out dataout, out pStError);

                pDataOUT = dataout;
                return Intout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection reconnects and runs the statement a second time; an error
                // in that second call leaves the method without translation.
                InicializaServer();
                object[] strData = (object[])pDataIN;
                object[] dataout;
                int Intout = com.EjecutarSQL(strData, out dataout, out pStError);
                pDataOUT = dataout;
                return Intout;
            }
            catch (TimeoutException g)
            {
                // The server may have executed the statement already: the session is renewed, but
                // the call is not sent again.
                InicializaServer();
                throw new COMException(g.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, System.EventArgs e)
        {

        }

        public void Dispose()
        {
            // Closing a faulted WCF channel throws, so a faulted channel is aborted instead, and
            // in any other state it is closed.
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

    }
}
