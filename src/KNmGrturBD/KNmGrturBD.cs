/*
 * Exposes a WCF service to COM clients by forwarding each call through one channel proxy and
 * turning failures into COMException. Set_Appserver must run first to build the channel and store
 * the server and port, and ProgramLogin stores the login input; InicializaServer replays both to
 * rebuild the session. Several forwarding methods react to a CommunicationException or
 * TimeoutException by calling InicializaServer and retrying the call once, while the rest report
 * the inactivity text in Message instead. Each method catches FaultException ahead of
 * CommunicationException because it derives from it, so service-side faults are reported rather
 * than retried. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KNmGrturBD.ServiceReference;
using Midas;

namespace KNmGrturBD
{
    /// <summary>
    /// AutoDual generates a class interface so COM clients can bind to the members both early and
    /// late; the ProgId is the name COM clients use to create the object.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmGrturBD.KNmGrtur")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("65C117FE-9357-4DC5-B9EF-40AB2CB85C23")]
    public class KNmGrtur : IKNmGrtur, IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy for the service, null until Set_Appserver assigns the channel. Calling a
        /// forwarding method before that raises a NullReferenceException, which the general catch
        /// reports as a COMException. Dispose treats it as an IClientChannel.
        /// </summary>
        IKNmGrturWCF com = null;

        /// <summary>
        /// Login input kept by ProgramLogin so InicializaServer can log in again with the same data
        /// after a reconnect.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// These two receive the output and error text of the re-login done by InicializaServer;
        /// g_Txterror becomes the COMException message when that login returns 1.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        #region Metodos Apps.Server
        /// <summary>
        /// Forwards a delta of changes to the service's provider; on a lost connection or timeout
        /// it reconnects and sends the same delta once more, with ErrorCount and OwnerData set by
        /// whichever call completes.
        /// </summary>
        public Object AS_ApplyUpdates(System.String ProviderName,
                                       object Delta,
                                       int MaxErrors,
                                       out int ErrorCount,
                                       ref object OwnerData)
        {
            object xRet;

            try
            {
                xRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM callers receive DBNull.Value in place of a null result, so an empty reply
                // reaches them as a variant null rather than a null reference.
                return xRet == null ? DBNull.Value : xRet;
            }
            catch (FaultException E)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // before it; otherwise a service fault would trigger a reconnect and a repeated
                // update.
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                // There is only one retry: an exception thrown by InicializaServer or by the
                // repeated call propagates from this catch block unchanged, since sibling catch
                // clauses do not handle it.
                InicializaServer();
                xRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return xRet == null ? DBNull.Value : xRet;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                xRet = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return xRet == null ? DBNull.Value : xRet;
            }
            catch (Exception E)
            {
                // Any other failure reaches COM as its type name directly followed by its message,
                // with no separator.
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Requests records from a provider, first reshaping CommandText and Params into the forms
        /// the service contract expects, and reconnects and retries once on a lost connection or
        /// timeout.
        /// </summary>
        public Object AS_GetRecords(System.String ProviderName,
                                    System.Int32 Count,
                                    out System.Int32 RecsOut,
                                    System.Int32 Options,
                                    System.String CommandText,
                                    ref Object Params,
                                    ref Object OwnerData)
        {
            // The service receives an empty string instead of null command text.
            if (CommandText == null)
                CommandText = "";

            // DBNull from COM becomes an empty string, which the next step wraps into a
            // one-element array.
            if (Params is DBNull)
                Params = "";

            object[] xParams;
            // Params is always sent as an object array: an array passes as is and anything else is
            // wrapped, e.g. Params = 7 gives {7} and DBNull gives {""}.
            if ((Params is object[]) && (!(Params is DBNull)))
            {
                xParams = (object[])Params;
            }
            else
            {
                xParams = new object[1];
                xParams[0] = Params;
            }

            try
            {
                object xRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                // After a successful call the caller's Params is reset to an empty string, so the
                // array the service may have changed through ref is not returned to COM.
                Params = "";
                return xRet;
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object xRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                Params = "";
                return xRet;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object xRet = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
                Params = "";
                return xRet;
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Sends a data request to a provider; only a lost connection triggers a reconnect and
        /// single retry, while a timeout is reported with the inactivity text.
        /// </summary>
        public Object AS_DataRequest(System.String ProviderName, object Data)
        {
            object[] xParams;
            if (Data is DBNull)
            {
                xParams = new object[1];
                xParams[0] = "";
            }
            else
            {
                // This cast sits outside the try, so a Data that is neither an array nor DBNull
                // surfaces as an InvalidCastException rather than a COMException.
                xParams = (object[])Data;
            }

            try
            {
                return com.AS_DataRequest(ProviderName, xParams);
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, xParams);
            }
            catch (TimeoutException ex)
            {
                // Reported as the exception type name followed by the inactivity text in Message,
                // not the exception's own message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Fetches provider names; a lost connection reconnects and retries once, and a timeout
        /// asks the user to sign in again through Message.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Uses the same rule as AS_GetProviderNames: reconnect and one retry on
        /// CommunicationException, inactivity text on TimeoutException.
        /// </summary>
        public Object AS_GetParams(System.String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Forwards a row request under the same retry rule; OwnerData travels to the service and
        /// back by ref.
        /// </summary>
        public Object AS_RowRequest(System.String ProviderName,
                                    object Row,
                                    System.Int32 RequestType,
                                    ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Runs a provider command with no reconnect at all: every failure, a lost connection
        /// included, is thrown to COM, and Params and OwnerData come back as the service set them.
        /// </summary>
        public void AS_Execute(System.String ProviderName,
                               System.String CommandText,
                               ref Object Params,
                               ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection is reported with its own message, unlike the timeout below,
                // which uses the inactivity text.
                throw new COMException(e.Message);
            }

            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }
        #endregion

        #region Metodos Propios
        /// <summary>
        /// Inactivity text shown to the user, in Spanish, asking them to sign in again; several
        /// timeout and connection failure messages append it after the exception type name.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the session after a dropped connection by creating a new channel from the
        /// stored server and port and then logging in with the stored input. It needs an earlier
        /// Set_Appserver and ProgramLogin, since it reads only the stored fields.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);
            // Only a return of 1 aborts with the service's error text; a ProgramLogin that itself
            // hits a connection failure returns 0, so the caller goes on to retry its call over
            // the new channel.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the address for later reconnects and replaces the channel; only the channel held
        /// when Dispose runs is closed by this class.
        /// </summary>
        public void Set_Appserver(string pServidor, string pPuerto)
        {
            g_servidor = pServidor;
            g_puerto = pPuerto;
            ServiceWrapper<IKNmGrturWCF> wrapper = new ServiceWrapper<IKNmGrturWCF>(pServidor, pPuerto);
            com = wrapper.Channel;
        }

        /// <summary>
        /// Logs in on the service and returns its code, with 1 treated as failure by
        /// InicializaServer. On a lost connection or timeout it returns 0, sets p_data_out to the
        /// integer 0 and puts the exception message in p_txtError, so a 0 alone does not show that
        /// the login reached the service.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so a later reconnect replays this input; it is kept even
                // if the cast or the login fails.
                this.g_data_in = p_data_in;
                Object[] pDataIN = (Object[])p_data_in;
                Object[] pDataOUT;
                int xRetorno = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return xRetorno;
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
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
            catch (Exception E)
            {
                throw new COMException(E.Message);
            }
        }

        /// <summary>
        /// Forwards a generic request; DBNull input becomes {""} and any other input must be an
        /// object array, cast outside the try. Connection and timeout failures are not retried and
        /// reach COM as the type name plus the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] xParams;
            if (pDataIN is DBNull)
            {
                xParams = new object[1];
                xParams[0] = "";
            }
            else
            {
                xParams = (object[])pDataIN;
            }
            try
            {
                Object[] xDataOUT;
                int xRetorno = com.Generic(xParams, out xDataOUT);
                pDataOUT = xDataOUT;
                return xRetorno;
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// Returns the service's date without retrying on any failure; connection and timeout
        /// failures put two spaces between the type name and the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + "  " + E.Message);
            }
        }

        /// <summary>
        /// ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT and AsignaEmpresa share one
        /// pattern: forward once, never reconnect, and report connection or timeout failures with
        /// the inactivity text.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + "  " + E.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported through the
                // general catch as a COMException carrying the InvalidCastException type name.
                Object[] xArrayPrograms = (Object[])pArrPrograma;
                Object[] xDataOUT;
                com.BuscarPathProgramaArreglo(xArrayPrograms, pStParams, pStTipUsua, pStCodUsua, out xDataOUT);
                // The typed output array is handed to COM through the object out parameter.
                pDataOUT = xDataOUT;
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + "  " + E.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                Object[] xListaParams = (Object[])pDataIN;
                return com.GenerarRMT(xListaParams);
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + "  " + E.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                Object[] xListaParams = (Object[])pDataIN;
                com.AsignaEmpresa(xListaParams);
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + "  " + E.Message);
            }
        }

        /// <summary>
        /// Runs SQL on the service, with pStError carrying the service's error text; a lost
        /// connection or timeout reconnects and repeats the call once, casting the input again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] xParams = (Object[])pDataIN;
                Object[] oSalida;
                int xRetorno = com.EjecutarSQL(xParams, out oSalida, out pStError);
                pDataOUT = oSalida;
                return xRetorno;
            }
            catch (FaultException E)
            {
                throw new COMException(E.Message);
            }
            catch (CommunicationException)
            {
                // If the re-login returns 1, InicializaServer throws before the query repeats.
                InicializaServer();
                Object[] xParams = (Object[])pDataIN;
                Object[] oSalida;
                int xRetorno = com.EjecutarSQL(xParams, out oSalida, out pStError);
                pDataOUT = oSalida;
                return xRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] xParams = (Object[])pDataIN;
                Object[] oSalida;
                int xRetorno = com.EjecutarSQL(xParams, out oSalida, out pStError);
                pDataOUT = oSalida;
                return xRetorno;
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + "  " + E.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Closes the channel, or aborts it when it is faulted, since closing a faulted WCF channel
        /// throws; it does nothing if Set_Appserver never ran.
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
