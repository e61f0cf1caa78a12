/*
 * Exposes a sessionful WCF data service to COM clients through a COM-visible object that holds one
 * client channel in com. Set_Appserver must run first to build the channel for a host and port,
 * and ProgramLogin then stores its input so that InicializaServer can later rebuild the channel
 * and replay the login. Each method casts COM variants to object arrays, calls the channel, and
 * turns any exception into a COMException. AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect and resend once after
 * a CommunicationException, and the other methods report it. Dispose closes or aborts whichever
 * channel is current.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;
using ServiceGateway.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;

namespace ServiceGateway
{
	/// <summary>
	/// The COM interface, with a fixed Guid, through which COM clients reach the non-Midas calls;
	/// its members take variants as object and are cast to object arrays in the class.
	/// </summary>
	[Guid( "F2A909D5-3ABF-40F7-AFFC-A7025EE4098B" )]
	[ComVisible( true )]
	public interface IComServiceProxy
	{
		void Set_Appserver(string host, string port);
		/// <summary>
		/// Returns the code from the server, where 1 means failure to InicializaServer; the output
		/// and error text are filled even when the service cannot be reached.
		/// </summary>
		int         ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AppServerProject intermediario con el servidor
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmHisfeBD.KNmHisfe"), Guid("8DDD6E02-D617-427E-A835-98165303D46A")]
    public class ComServiceProxy:IComServiceProxy,Midas.IAppServer ,IDisposable 
    {
        /// <summary>
        /// The current client channel, null until Set_Appserver runs. It is also cast to
        /// IClientChannel, so it must be a WCF channel, and each remote call goes through it.
        /// </summary>
        private IDataService com;
       
        //para reKanalizar llamados
        private object g_data_in;
        /// <summary>
        /// Receives the output and error text of the login replayed by InicializaServer; the
        /// caller's own login output is never stored here.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Host and port are kept so that InicializaServer can rebuild the channel for the same
        /// endpoint.
        /// </summary>
        private string g_host;
        private string g_port;


        /// <summary>
        /// Appended to an exception's type name for timeouts and some communication failures, e.g.
        /// "System.TimeoutException" followed by this text, with no space in the Midas methods and
        /// two spaces in the later ones.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creation through the ProgId needs a public parameterless constructor; the object
        /// cannot serve calls until Set_Appserver runs.
        /// </summary>
        public ComServiceProxy()
        {

        }
        /// <summary>
        /// Reinicializar el canal en caso de perdida de conexion     
        /// </summary>
        private void InicializaServer()
        {
            // Depends on the host, port and login input saved by earlier Set_Appserver and
            // ProgramLogin calls.
            Set_Appserver(g_host, g_port);
            // Reconnection replays the stored login data. Login returns 1 for failure, so the
            // message the server gave is raised and the retried call never runs. If the service is
            // unreachable again, ProgramLogin returns 1 as well and the connection error is raised.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Records the endpoint before the channel is built, so a reconnect uses it even if
        /// building fails.
        /// </summary>
        public void Set_Appserver( string host, string port )
        {
            g_host=host;
            g_port=port;
            // The previous channel is aborted, not closed, as it may be faulted or its server gone,
            // and then replaced. Dispose only ever sees the latest channel.
            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            this.com =  new ServiceWrapper<ServiceGateway.ServiceReference.IDataService>(host, port).Channel;
        }
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM receives as a null variant rather
                // than an empty one.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one; otherwise an error the server reported would trigger a
                // reconnect and resend.
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException )
            {
                // The retry runs inside the catch block, so an exception it raises, or one from
                // InicializaServer, reaches the caller as is and not through the handlers below.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData );
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException Te)
            {
                // The server may already have applied the delta, so it is not sent again: the
                // channel is rebuilt and the timeout is reported.
                InicializaServer();
                // The timeout reaches the client as the exception's full type name joined directly
                // to Message.
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        public object AS_GetRecords(string ProviderName, int Count
                                , out int RecsOut, int Options
                                , string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes "" and is then wrapped below, so the server receives a one-element
            // array holding "".
            if (Params is DBNull)
                Params = "";
            object[] olParams; 
            // An array from COM is passed as is; any other value, such as 5, is wrapped as a
            // one-element array {5}.
            if(Params is object[] && !(Params is DBNull))
                olParams= (object[])Params;
            else
            {
                olParams= new object[1];
                olParams[0]=Params;
            }
            try
            {
                object result = com.AS_GetRecords(ProviderName, Count
                    , out RecsOut, Options, CommandText, ref olParams, ref OwnerData );
                // Params is reset to an empty string after every successful call, so changes the
                // server makes to olParams never reach the caller.
                Params="";
                return result;
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                    object result = com.AS_GetRecords(ProviderName, Count
                        , out RecsOut, Options, CommandText, ref olParams, ref OwnerData );
                Params="";
                return result;
            }
            catch (TimeoutException )
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and also resends the request
                // once.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count
                    , out RecsOut, Options, CommandText, ref olParams, ref OwnerData );
                Params="";
                return result;
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] olParams = null;
            try
            {
                // The cast runs inside the try, so a non-array value raises InvalidCastException
                // and is reported by the general handler with its type name.
                if (!(Data is DBNull))
                    olParams = (object[])Data;
                else
                {
                    olParams = new object[1];
                    olParams[0] = "";
                }
                return com.AS_DataRequest(ProviderName, olParams);
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException )
            {
                // olParams is declared outside the try, so the retry resends the array already
                // built.
                InicializaServer();
                    return com.AS_DataRequest(ProviderName, olParams );
            }
            catch (TimeoutException Te)
            {
                // A timeout is only reported here; the channel is not rebuilt.
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        /// <summary>
        /// Takes no arguments, so a reconnect and a single resend cover a lost connection.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
            return com.AS_GetProviderNames();
            }
            catch (TimeoutException Te)
            {
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                    // OwnerData is passed by ref again, so the retry sends whatever value the
                    // failed call left in it.
                    return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Te)
            {
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        public object AS_RowRequest(string ProviderName, 
            object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData );
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData );
            }
            catch (TimeoutException Te)
            {
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        /// <summary>
        /// Has no retry: a communication failure is reported with only its own message and the
        /// channel is left unchanged.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText
                              , ref object Params, ref object OwnerData)
        {
            try
            {
                 com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData );
            }
            catch (System.ServiceModel.FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (System.ServiceModel.CommunicationException Ce)
            {
                throw (new COMException(Ce.Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError )
        {

            try
            {
                // The input is stored before the call, so a later reconnect replays it even if
                // this login is refused or fails.
                g_data_in = p_data_in;
                // A non-array input raises InvalidCastException, which the general handler reports
                // with its message only and no type name.
                object[]  pData_in =(object[]) p_data_in;
                object[] pData_out ;
                int iError = this.com.ProgramLogin( pData_in, out pData_out, out p_txtError );
                p_data_out=pData_out;
                return iError;
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                // The failure code 1 is returned, as for a refused login. The output is the boxed
                // integer 0, not an array.
                p_data_out = 0;
                p_txtError = Ce.Message;
                return 1;
            }
            catch (TimeoutException Te)
            {
                // A timeout gives the same failure result as a communication error: code 1, boxed
                // 0, and the exception text.
                p_data_out = 0;
                p_txtError = Te.Message;
                return 1;
            }
            catch (System.Exception E)
            {
                // Unlike the other methods, the exception's type name is not included here.
                throw (new COMException(E.Message));
            }
        }


        public int Generic( object pDataIN, out object pDataOUT )
        {
            object[] arrDatosIN;
            // DBNull becomes a one-element array holding "". Because this cast runs before the
            // try, a non-array input throws InvalidCastException to the caller without being
            // turned into a COMException.
            if (pDataIN is DBNull)
            {
                arrDatosIN = new object[1];
                arrDatosIN[0] = "";
            }
            else
            {
                arrDatosIN = (object[])pDataIN;
            }
            try
            {
                object[] arrDatosOUT;
                int iError = this.com.Generic(  arrDatosIN, out arrDatosOUT);
                pDataOUT = arrDatosOUT;
                return iError;
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                // Generic has no reconnect; a lost connection is reported with the exception type
                // name and Message.
                throw (new COMException(Ce.GetType().FullName + Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException (Te.GetType().FullName +Message));
            }
            catch (System.Exception E)
            {
                throw (new COMException(E.GetType().FullName + E.Message));
            }
        }


        /// <summary>
        /// From here on, messages put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                throw (new COMException(Ce.GetType().FullName + "  "+Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException(Te.GetType().FullName + "  "+Message));
            }
            catch (Exception E)
            {
                throw (new COMException(E.GetType().FullName + "  " + E.Message));
            }
        }

        /// <summary>
        /// No reconnect: each failure is reported, and the channel is left as it is.
        /// </summary>
        public void ActualizarSalidas( string pStCodProg )
        {
            try
            {
                this.com.ActualizarSalidas( pStCodProg );
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                throw (new COMException(Ce.GetType().FullName + "  "+Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException(Te.GetType().FullName + "  "+Message));
            }
            catch (Exception E)
            {
                throw (new COMException(E.GetType().FullName + "  " + E.Message));
            }
        }

        public void BuscarPathProgramaArreglo( object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT )
        {
            try
            {
                // The cast runs inside the try, so a non-array input is reported as a COMException
                // naming InvalidCastException.
                object[] arrProgramaIN = (object[])pArrPrograma;
                object[] arrProgramaOUT;
                this.com.BuscarPathProgramaArreglo(  arrProgramaIN, pStParams, pStTipUsua, pStCodUsua, out arrProgramaOUT );
                pDataOUT = arrProgramaOUT;
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                throw (new COMException(Ce.GetType().FullName + "  "+Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException(Te.GetType().FullName + "  "+Message));
            }
            catch (Exception E)
            {
                throw (new COMException(E.GetType().FullName + "  " + E.Message));
            }
        }


        /// <summary>
        /// Returns the server's integer result unchanged; failures reach the client only as
        /// COMException.
        /// </summary>
        public int GenerarRMT( object pDataIN)
        {
            try
            {
                object[] arrDatosIN = (object[])pDataIN;
                return this.com.GenerarRMT( arrDatosIN);
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                throw (new COMException(Ce.GetType().FullName + "  "+Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException(Te.GetType().FullName + "  "+Message));
            }
            catch (Exception E)
            {
                throw (new COMException(E.GetType().FullName + "  " + E.Message));
            }
        }


        /// <summary>
        /// No retry: a communication failure is reported and the channel is not rebuilt.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrDatosIN = (object[])pDataIN;
                    this.com.AsignaEmpresa( arrDatosIN);
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException Ce)
            {
                throw (new COMException(Ce.GetType().FullName + "  "+Message));
            }
            catch (TimeoutException Te)
            {
                throw (new COMException(Te.GetType().FullName + "  "+Message));
            }
            catch (Exception E)
            {
                throw (new COMException(E.GetType().FullName + "  " + E.Message));
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arrDatosIN = (object[])pDataIN;
                object[] arrDatosOUT;
                int iError = this.com.EjecutarSQL(arrDatosIN, out arrDatosOUT, out pStError);
                pDataOUT = arrDatosOUT;
                return iError;
            }
            catch (FaultException Fa)
            {
                throw (new COMException(Fa.Message));
            }
            catch (CommunicationException )
            {
                InicializaServer();
                // The input is cast again because the variables declared in the try block are out
                // of scope in this catch.
                object[] arrDatosIN = (object[])pDataIN;
                object[] arrDatosOUT;
                int iError = this.com.EjecutarSQL(arrDatosIN, out arrDatosOUT, out pStError);
                pDataOUT = arrDatosOUT;
                return iError;
            }
            catch (TimeoutException Te)
            {
                // The server may already have run the statement, so it is not sent again: the
                // channel is rebuilt and the timeout is reported.
                InicializaServer();
                throw (new COMException(Te.GetType().FullName + "  "+Message));
            }
            catch (Exception E)
            {
                throw (new COMException(E.GetType().FullName + "  " + E.Message));
            }
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Calling Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
        /// a null channel, when Set_Appserver never ran, is skipped.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)this.com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

    }
}
