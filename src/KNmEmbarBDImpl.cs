using System;
using System.ServiceModel;
using Midas;

using System.Runtime.InteropServices;

using System.ServiceModel.Security;
using KactusDiscovery;

namespace KNmEmbarBD
{
    /// <summary>
    /// Implementación para la interface IKNmEmbar
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("550B2DDB-299D-465C-A56F-82D96D9A9795")]
    [ComVisible(true)]
    [ProgId("KNmEmbarBD.KNmEmbar")]
    public class KNmEmbar : IKNmEmbar, IAppServer, IDisposable
    {

        /// <summary>
        /// Mensaje a mostrar en la Excepción.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Referenciando al contrato del Servicio WCF.
        /// </summary>
        private ServiceReference.IEmbarWcfContract com;

        /// <summary>
        /// Constructor de la Clase.
        /// </summary>
        public KNmEmbar()
        {

        }
        /// <summary>
        /// g_data_in and the server and service pair hold what InicializaServer needs to rebuild
        /// the session. g_data_out and g_Txterror only receive the outputs of that replay.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_Servidor;
        private string g_Servicio;

        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver values and replays the last
        /// ProgramLogin input on it, so both must have been called first. The contract requires a
        /// session, so a fresh channel starts without the earlier login. A login result of 1 counts
        /// as failure.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Servicio);
            // ProgramLogin returns 0 on a communication failure or timeout, so a reconnect that
            // cannot reach the server does not throw here. The retried call that follows meets
            // that failure instead.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region Implementación Appserver

        /// <summary>
        /// Permite la actualización de datos, lo que indica al proveedor que 
        /// debe guardar en la fuente de datos correspondiente este arreglo de datos.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor.</param>
        /// <param name="Delta">Objeto tipo arreglo de datos con los registros para actualizar.</param>
        /// <param name="MaxErrors">Máximo de errores que puede ejecutar.</param>
        /// <param name="ErrorCount">Indica la cantidad de errores.</param>
        /// <param name="OwnerData">Dato o información de propietario </param>
        /// <returns>Retorna el arreglo con los cambios ejecutados o actualizados por el server.</returns>
        public Object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object Repuesta;

            try
            {
                Repuesta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM interop hands to the caller
                // as a null variant rather than an empty one.
                if (Repuesta == null)
                {
                    Repuesta = DBNull.Value;
                }

                return Repuesta;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the CommunicationException one. Otherwise service faults would trigger a
                // reconnect and a repeated update.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries exactly once. An exception from the retry is not handled
                // by the sibling catch clauses, so it reaches the COM caller as it is, not wrapped
                // in a COMException.
                InicializaServer();


                Repuesta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (Repuesta == null)
                {
                    Repuesta = DBNull.Value;
                }

                return Repuesta;
            }
            catch (TimeoutException ex)
            {
                // After a timeout the channel is rebuilt for later calls, but this update is not
                // repeated. The caller gets the inactivity message.
                InicializaServer();

                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Un Cliente realiza esta llamada a la interface IAppServerRDS para recuperar una porción de los datos del 
        /// proveedor, devolverá parte de los datos.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor.</param>
        /// <param name="Count">Cantidad de registros.</param>
        /// <param name="RecsOut">Parámetro de salida donde se devuelve el numero de registros que retorna.</param>
        /// <param name="Options">Opciones.</param>
        /// <param name="CommandText">Texto del comando que se necesita devolver el arreglo de datos </param>
        /// <param name="Params">Parámetros.</param>
        /// <param name="OwnerData">Dato o información de propietario </param>
        /// <returns>Retorna el arreglo de datos buscado.</returns>
        public Object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command becomes an empty string. A DBNull Params is turned into "", so it is
            // sent below as the one-element array {""}.
            if (CommandText == null) { CommandText = ""; } if (Params is System.DBNull) { Params = ""; }
            object[] miArreglo = null;
            // Any Params that is not already an array, including a single value, is wrapped as a
            // one-element array because the contract takes object[].
            if ((Params is System.Object[]) && (!(Params is System.DBNull)))
            {
                miArreglo = (object[])Params;
            }
            else
            {
                miArreglo = new object[1] { Params };
            }


            object datos;

            try
            {
                datos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miArreglo, ref OwnerData);

                // The caller always gets Params back as an empty string. Values the service writes
                // into miArreglo are not passed back.
                Params = "";
                return datos;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();


                datos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miArreglo, ref OwnerData);

                Params = "";
                return datos;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the read once.
                InicializaServer();


                datos = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref miArreglo, ref OwnerData);

                Params = "";
                return datos;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Realiza una llamada a la interface IAppServerRDS para obtener desde la fuente de datos un arreglo con información.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor.</param>
        /// <param name="Data">Argumento.</param>
        /// <returns>Retorna el arreglo de datos buscado.</returns>
        public Object AS_DataRequest(string ProviderName, Object Data)
        {
            object[] miArreglo = null;
            // Any Data other than DBNull must be an object[]. The cast is outside the try, so a
            // wrong type surfaces as InvalidCastException, not as COMException.
            if (!(Data is System.DBNull))
            {
                miArreglo = (object[])Data;
            }
            else
            {
                miArreglo = new object[1] { "" };
            }

            try
            {

                return com.AS_DataRequest(ProviderName, miArreglo);
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();


                return com.AS_DataRequest(ProviderName, miArreglo);
            }
            catch (TimeoutException ex)
            {

                // A timeout is reported with the inactivity message without rebuilding the
                // channel.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Un cliente invoca este método a fin de conocer a través del proveedor, una lista de datos de este último.
        /// </summary>
        /// <returns>Retorna una lista de datos del proveedor.</returns>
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
            catch (CommunicationException)
            {
                // This follows the same pattern as AS_DataRequest: one reconnect and retry on a
                // communication failure, and no rebuild on a timeout.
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

        /// <summary>
        /// Realiza una llamada a la interface IAppServerRDS para obtener desde la fuente de datos un arreglo 
        /// con información, como la estructura de todo el proveedor.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor.</param>
        /// <param name="OwnerData">Dato o información de propietario.</param>
        /// <returns>retorna un arreglo de datos con la estructura del proveedor.</returns>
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

            catch (CommunicationException)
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

        /// <summary>
        /// Realiza una llamada a la interface IAppServerRDS.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor.</param>
        /// <param name="Row">Arreglo de datos con los valores a retornar la llamada.</param>
        /// <param name="RequestType">Tipo de solicitud.</param>
        /// <param name="OwnerData">Dato o información de propietario. </param>
        /// <returns>Retorna un arreglo de datos con los valores solicitados.</returns>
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

            catch (CommunicationException)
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

        /// <summary>
        /// Ejecuta una llamada a la interface IAppServerRDS.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor.</param>
        /// <param name="CommandText">Texto del comando.</param>
        /// <param name="Params"></param>
        /// <param name="OwnerData"></param>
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

                // Here a communication failure is neither retried nor followed by a reconnect.
                // Only its message is passed on.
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

        #region Metodos

        /// <summary>
        /// Realiza el ingreso del programa en el servidor con un arreglo de datos.
        /// </summary>
        /// <param name="p_data_in">Arreglo de datos de ingreso.</param>
        /// <param name="p_data_out">Arreglo de retorno.</param>
        /// <param name="p_txtError">Error de la transacción.</param>
        /// <returns>Resultado del ingreso.</returns>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call so that InicializaServer can replay this input later.
                // This holds even when the login itself fails.
                g_data_in = p_data_in;

                // This cast is inside the try, so a non-array input ends in the general clause as
                // a COMException that carries only the message.
                object[] DataIn = (Object[])p_data_in;
                object[] DataOut;

                int Retorno = com.ProgramLogin(DataIn, out DataOut, out p_txtError);

                p_data_out = DataOut;

                return Retorno;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw here. They return 0, set
                // p_data_out to the integer 0 and put the exception text in p_txtError.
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
        /// Ejecuta el procedimiento genérico en el servidor.
        /// </summary>
        /// <param name="pDataIN">Arreglo de datos de entrada.</param>
        /// <param name="pDataOUT">Arreglo de retorno.</param>
        /// <returns>Resultado del procedimiento.</returns>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] miArreglo = null;
            // DBNull is sent as {""}. Any other non-array input throws InvalidCastException before
            // the try, outside the COMException wrapping.
            if (pDataIN is System.DBNull)
            {
                miArreglo = new object[1] { "" };
            }
            else
            {
                miArreglo = (object[])pDataIN;
            }

            try
            {
                object[] DataOut;

                int Retorno = com.Generic(miArreglo, out DataOut);

                pDataOUT = DataOut;

                return Retorno;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {

                // Communication failures and timeouts are not retried. Both report the inactivity
                // message, as in the methods below up to EjecutarSQL.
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

        /// <summary>
        /// Busca la fecha del servidor.
        /// </summary>
        /// <returns>Fecha del servidor.</returns>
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Actualiza las salidas del programa.
        /// </summary>
        /// <param name="pStCodProg">Código del programa.</param>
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Busca el path del programa a ejecutar.
        /// </summary>
        /// <param name="pArrPrograma">Arreglo de datos del programa.</param>
        /// <param name="pStParams">Parámetros.</param>
        /// <param name="pStTipUsua">Tipo de usuario.</param>
        /// <param name="pStCodUsua">Código de usuario.</param>
        /// <param name="pDataOUT">Arreglo de retorno.</param>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] DataIn = (Object[])pArrPrograma;
                object[] DataOut;

                com.BuscarPathProgramaArreglo(DataIn, pStParams, pStTipUsua, pStCodUsua, out DataOut);

                pDataOUT = DataOut;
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Obtiene el RMT del programa.
        /// </summary>
        /// <param name="pDataIN">Arreglo de datos de entrada.</param>
        /// <returns>Resultado de la generación.</returns>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] DataIn = (Object[])pDataIN;

                return com.GenerarRMT(DataIn);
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Detecta la empresa apartir de un Arreglo de datos, para poder realizar la conexión.
        /// </summary>
        /// <param name="pDataIN">Arreglo de datos que contiene Inf. de Empresa.</param>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] DataIn = (Object[])pDataIN;

                com.AsignaEmpresa(DataIn);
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Crea el canal hacia el servicio con los valores de conexión indicados.
        /// </summary>
        /// <param name="pStServidor">Servidor, como host o host:puerto.</param>
        /// <param name="pStServicio">Nombre del servicio.</param>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;

            // The server and service are stored before the channel is built so InicializaServer
            // can rebuild it with the same values. Until this runs, com is null and every call
            // fails with a COMException.
            com = new ServiceWrapper<ServiceReference.IEmbarWcfContract>(pStServidor, pStServicio).Channel;
        }

        /// <summary>
        /// Hacer conexiones de BD con la base de datos remotamente desde el server con un Arreglo de datos
        /// </summary>
        /// <param name="pDataIN">Arreglo de datos con conexión BD.</param>
        /// <param name="pDataOUT">Arreglo de retorno.</param>
        /// <param name="pStError">Error de la transacción</param>
        /// <returns>1:Lógico 0:Lógica negativa</returns>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            Object[] pDataINAux;
            Object[] pDataOUTAux;
            int Retorno;


            try
            {

                pDataINAux = (Object[])pDataIN;
                Retorno = com.EjecutarSQL(pDataINAux, out pDataOUTAux, out pStError);
                pDataOUT = pDataOUTAux;
                return Retorno;
            }
            catch (FaultException ex)
            {

                throw new COMException(ex.Message);
            }

            catch (CommunicationException)
            {
                // The single retry works as in AS_ApplyUpdates. The cast is repeated because a
                // variable assigned inside the try is not definitely assigned in its catch
                // clauses.
                InicializaServer();
                pDataINAux = (Object[])pDataIN;
                Retorno = com.EjecutarSQL(pDataINAux, out pDataOUTAux, out pStError);
                pDataOUT = pDataOUTAux;
                return Retorno;

            }
            catch (TimeoutException ex)
            {
                InicializaServer();

                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Obtiene la ruta(path) de un reporte apartir de la ruta base de datos.
        /// </summary>
        /// <param name="pDataIn">Arreglo de datos que contiene DTS.</param>
        /// <param name="pDataOut">Arreglo de datos con las rutas </param>
        /// <param name="pStError">Error en la comprobación recibida.</param>
        /// <returns>Si la longitud es mayor que 1 existe; En caso contrario no existe</returns>
        public int RmtEmba(Object pDataIn, out Object pDataOut, out string pStError)
        {

            try
            {

                object[] DataIn = (Object[])pDataIn;
                object[] DataOut;

                int Retorno = com.RmtEmba(DataIn, out DataOut, out pStError);

                pDataOut = DataOut;

                return Retorno;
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
                throw new COMException(ex.GetType().FullName + "  " + ex.Message.ToString());
            }

        }
        /// <summary>
        /// Indica cuando el canal interno está en un estado defectuoso.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region IDisposable Members

        /// <summary>
        /// Método free disposed
        /// </summary>
        public void Dispose()
        {
            // There is nothing to release when Set_Appserver was never called.
            if (com != null)
            {
                // A faulted channel must be aborted, because Close on a faulted channel throws.
                // The cast requires the channel to implement IClientChannel.
                if (((System.ServiceModel.IClientChannel)(this.com)).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)(this.com)).Abort();
                else
                    ((System.ServiceModel.IClientChannel)(this.com)).Close();
            }
        }
        #endregion
        #endregion
    }
}
