/*
 * Exposes a sessioned WCF service to COM clients: each public method converts COM variant
 * arguments into the object[] shapes the contract expects, calls the channel held in com, and
 * turns WCF failures into COMException. Set_Appserver creates the channel, and ProgramLogin's
 * input is stored so that a lost session can be rebuilt. When a call hits a
 * CommunicationException, several methods call InicializaServer, which recreates the channel from
 * the stored settings, replays the login and retries the call once. Other failures are rethrown
 * with the exception type name, and in most methods a timeout carries the inactivity text in
 * Message. Dispose closes or aborts the channel.
 */
using System;
using Midas;
using KactusDiscovery;
using System.ServiceModel;
using System.Runtime.InteropServices;
using AppServerBridge.ServiceReference;

namespace AppServerBridge
{
    /// <summary>
    /// AutoDual gives COM clients a dual class interface over the public members, so they can bind
    /// early or late. The ProgId is the name late-bound clients use to create the object.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A1073A9B-E0E0-4405-824E-414ED998A8B3")]
    [ProgId("KNmRbcsrBD.KNmRbcsr")]
    public class ComAppServer : IComAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// WCF channel for the session contract. It is null until Set_Appserver runs, so any call
        /// made before that fails with a COMException.
        /// </summary>
        IComAppServerWCF com = null;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can log in again with the
        /// same data after a reconnect.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// These receive the output and error text of the login that InicializaServer replays.
        /// g_Txterror becomes the COMException message when that login returns 1.
        /// </summary>
        object g_data_out = null;
        string g_Txterror = null;
        /// <summary>
        /// Connection settings passed to Set_Appserver, reused by InicializaServer to rebuild the
        /// channel.
        /// </summary>
        string g_valueA = null;
        string g_valueB = null;
        /// <summary>
        /// Text appended to the exception type name when a timeout, or in some methods a
        /// communication error, is reported to the COM caller.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
        #region Constructor

        public ComAppServer() { }

        /// <summary>
        /// Rebuilds the session after the channel has failed: it builds a new channel from the
        /// stored settings, then replays the stored login over it. Only a login result of 1 throws
        /// here. A login that itself fails with a communication error or a timeout returns 0, so
        /// the caller's retry still runs on the new channel. It is called from catch blocks, so
        /// anything it throws reaches the COM caller without the wrapping that the surrounding try
        /// applies.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(this.g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }    
        }

        #endregion

        #region IAppServer Members

        /// <summary>
        /// A null reply becomes DBNull.Value, so the COM caller receives a Null variant rather than
        /// a null reference.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first.
            // Server-side faults are reported with their own message and never trigger the
            // reconnect.
            try
            {
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and resend once. An error from this retry is not caught and reaches
                // the caller unwrapped.
                InicializaServer();
                var resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return resultado == null ? DBNull.Value : resultado;
            }
            catch (TimeoutException e)
            {
                // The server may have applied the delta already, so it is not sent again.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }        

        /// <summary>
        /// Adapts the COM arguments to the contract: a null CommandText becomes "" and Params
        /// always travels as object[]. For example, Params = DBNull becomes "" and is sent as { ""
        /// }, a single value 5 is sent as { 5 }, and an existing array is sent unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] parms = Params is object[] ? (object[])Params : new object[] { Params };
  
            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                // Params is reset to "" for the caller, so any values the service wrote back into
                // parms are not returned.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here is handled like a lost connection:
                // reconnect and fetch again.
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. DBNull is sent as the one-element array { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {   
            object[] dataRequest;
            if (Data is DBNull)
            {
                dataRequest = new object[1] { "" };
            }
            else
            {
                dataRequest = (object[])Data;
            }
            try
            {
                return com.AS_DataRequest(ProviderName, dataRequest);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataRequest);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e) 
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e) 
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// A communication error is not retried here. It is reported with the exception message
        /// only, and a timeout is reported with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IComAppServer Members
        
        /// <summary>
        /// Must be called before any other method. Calling it again replaces the current channel.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Kept for InicializaServer, which calls this method again with the same values to
            // rebuild the channel.
            g_valueA = valueA;
            g_valueB = valueB;
            // The replaced channel is aborted so that its connection and session are released.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IComAppServerWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Records the input even if the call then fails, so a later reconnect replays this login.
        /// A communication error or timeout does not throw; it returns 0 with p_data_out = 0 and
        /// the exception text in p_txtError. p_data_in must be an object[]; any other value ends as
        /// a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            g_data_in = p_data_in;            
            try
            {
                object[] inParameters = (object[])p_data_in;
                object[] outParameters;
                int resultado = com.ProgramLogin(inParameters, out outParameters, out p_txtError);
                p_data_out = outParameters;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// Single entry point for generic requests. DBNull input is sent as { "" }, as in
        /// AS_DataRequest. There is no reconnect: communication errors and timeouts both become a
        /// COMException carrying Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataInter;
            if (pDataIN is DBNull)
            {
                dataInter = new object[1] { "" };
            }
            else 
            {
                dataInter = (object[])pDataIN;
            }
            try
            {
                object[] dataOut;
                int resultado = com.Generic(dataInter, out dataOut);
                pDataOUT = dataOut;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// From here on, errors put two spaces between the exception type name and the text, e.g.
        /// "System.TimeoutException  " followed by Message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. The cast runs inside the try, so any other value ends
        /// as a COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT)
        {
            try 
            { 
                object[] programa = (object[])pArrPrograma;
                object[] dataOut;
                com.BuscarPathProgramaArreglo(programa, pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Input must be an object[]. There is no reconnect on communication errors.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Reconnects and runs the SQL again after a communication error. A failure during the
        /// retry reaches the caller unwrapped. A timeout is reported with Message.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] inParameters = (object[])pDataIN;
                object[] dataOut;
                int resultado = com.EjecutarSQL(inParameters, out dataOut, out pStError);
                pDataOUT = dataOut;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }   
            catch (CommunicationException)
            {
                InicializaServer();
                // pDataIN is cast again because inParameters from the try block is out of scope
                // here.
                object[] inParameters = (object[])pDataIN;
                object[] dataOut;
                int resultado = com.EjecutarSQL(inParameters, out dataOut, out pStError);
                pDataOUT = dataOut;
                return resultado;
            }
            catch (TimeoutException e)
            {
                // The server may have run the statement already, so it is not sent again.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region IDispose
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Close is used only on a healthy channel; a Faulted channel is aborted because Close on
        /// it would throw. Nothing happens if Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {            
            if (this.com != null)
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

        #endregion

    }
}
