// Stand-in for the Kactus "Embar" WCF service: hosts EmbarService at net.tcp://localhost:{port}/KNmEmbar.
using System;
using System.ServiceModel;
using System.Threading;
using KNmEmbarBD.ServiceReference;

namespace EmbarServer
{
    public static class Program
    {
        /// <summary>
        /// Abre el servicio en net.tcp://localhost:{port}/KNmEmbar.
        /// </summary>
        /// <param name="port">Puerto local.</param>
        /// <returns>El host abierto.</returns>
        public static ServiceHost Open(int port)
        {
            ServiceHost oHost = new ServiceHost(typeof(EmbarService));
            oHost.AddServiceEndpoint(typeof(IEmbarWcfContract), new NetTcpBinding(SecurityMode.Transport), String.Format("net.tcp://localhost:{0}/KNmEmbar", port));
            oHost.Open();
            return oHost;
        }

        static void Main(string[] args)
        {
            ServiceHost oHost = Open(args.Length > 0 ? Int32.Parse(args[0]) : 8731);
            Console.WriteLine("Embar stand-in listening at " + oHost.Description.Endpoints[0].Address.Uri);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
