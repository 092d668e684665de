using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF hacia un servicio de Kactus.
    /// </summary>
    /// <typeparam name="T">Contrato del servicio.</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal abierto hacia el servicio.
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// Crea el canal net.tcp, con seguridad de transporte, hacia el servicio con los valores de conexión indicados.
        /// </summary>
        /// <param name="pStServidor">Servidor, como host o host:puerto.</param>
        /// <param name="pStServicio">Nombre del servicio.</param>
        public ServiceWrapper(string pStServidor, string pStServicio)
        {
            ChannelFactory<T> oFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress(String.Format("net.tcp://{0}/{1}", pStServidor, pStServicio)));

            // The channel is not opened here; WCF opens it on the first call.
            Channel = oFactory.CreateChannel();
        }
    }
}
