/*
 * Tests each KNmEmbar call end to end against an EmbarService host opened on a free loopback port.
 * xUnit builds a new instance of the class for each test, so every test gets its own host through
 * the constructor, and Dispose aborts whichever host g_Host holds at the end. Conectar returns a
 * client that has already logged in, because the service refuses other calls from a session that
 * has not. Two tests break the connection on purpose. One restarts the host on the same port, and
 * the other sends traffic through a relay that holds back a reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmEmbarBD;
using Xunit;

namespace KNmEmbarBD.Tests
{
    /// <summary>
    /// Cada trabajo de KNmEmbar contra el servicio de prueba, abierto en un puerto libre.
    /// </summary>
    public class KNmEmbarTests : IDisposable
    {
        private readonly int g_Puerto;
        /// <summary>
        /// This field is not readonly because some tests replace the host, and Dispose must abort
        /// the last one.
        /// </summary>
        private ServiceHost g_Host;

        public KNmEmbarTests()
        {
            // Port 0 makes the system pick a free port, which is read back from LocalEndpoint. The
            // listener is stopped so that the host can bind that port.
            TcpListener oLibre = new TcpListener(IPAddress.Loopback, 0);
            oLibre.Start();
            g_Puerto = ((IPEndPoint)oLibre.LocalEndpoint).Port;
            oLibre.Stop();
            g_Host = EmbarServer.Program.Open(g_Puerto);
        }

        public void Dispose()
        {
            // Abort drops the host at once, without waiting for open sessions to close.
            g_Host.Abort();
        }

        private KNmEmbar Conectar()
        {
            KNmEmbar oEmbar = new KNmEmbar();
            oEmbar.Set_Appserver("localhost:" + g_Puerto, "KNmEmbar");
            object DataOut;
            string TxtError;
            // The login result is asserted here, so a later failure in a test cannot come from the
            // login.
            Assert.Equal(0, oEmbar.ProgramLogin(new object[] { "usuario", "clave" }, out DataOut, out TxtError));
            return oEmbar;
        }

        [Fact]
        public void ConectaEIngresa()
        {
            KNmEmbar oEmbar = new KNmEmbar();
            oEmbar.Set_Appserver("localhost:" + g_Puerto, "KNmEmbar");
            object DataOut;
            string TxtError;

            // A blank first element counts as a missing user, because the service checks it with
            // IsNullOrWhiteSpace. The service then returns 1 with a message.
            Assert.Equal(1, oEmbar.ProgramLogin(new object[] { " " }, out DataOut, out TxtError));
            Assert.Equal("Falta el usuario", TxtError);

            Assert.Equal(0, oEmbar.ProgramLogin(new object[] { "usuario", "clave" }, out DataOut, out TxtError));
            // On success the service hands the input back as DataOut.
            Assert.Equal(new object[] { "usuario", "clave" }, (object[])DataOut);
            Assert.Equal("", TxtError);
        }

        [Fact]
        public void DatosDelProveedor()
        {
            KNmEmbar oEmbar = Conectar();
            int ErrorCount, RecsOut;
            object OwnerData = null, Params = new object[] { "" };

            // The service returns null here, and the test expects the client to give it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, oEmbar.AS_ApplyUpdates("Nomina", "A1\nA2\nB1", -1, out ErrorCount, ref OwnerData));
            Assert.Equal(0, ErrorCount);
            // The delta splits into A1, A2 and B1. A Count of 2 takes the first two, so RecsOut is
            // 2.
            Assert.Equal("A1\nA2", oEmbar.AS_GetRecords("Nomina", 2, out RecsOut, 0, null, ref Params, ref OwnerData));
            Assert.Equal(2, RecsOut);
            Assert.Contains("Nomina", ((string)oEmbar.AS_GetProviderNames()).Split('\n'));
            // AS_GetParams returns the number of records the provider holds, which is 3.
            Assert.Equal(3, oEmbar.AS_GetParams("Nomina", ref OwnerData));
            // AS_RowRequest returns the first record that starts with the Row text, so B gives B1.
            Assert.Equal("B1", oEmbar.AS_RowRequest("Nomina", "B", 0, ref OwnerData));

            Params = null;
            // AS_Execute removes every record that starts with A (A1 and A2) and returns the
            // count, 2, in Params. That leaves only B1 for the next read.
            oEmbar.AS_Execute("Nomina", "A", ref Params, ref OwnerData);
            Assert.Equal(2, Params);
            Assert.Equal("B1", oEmbar.AS_GetRecords("Nomina", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
            Assert.Equal(2, oEmbar.AS_DataRequest("Nomina", new object[] { "x", "y" }));
        }

        [Fact]
        public void GenericoYSQL()
        {
            KNmEmbar oEmbar = Conectar();
            object DataOut;
            string TxtError;

            // Generic echoes its input and returns the element count.
            Assert.Equal(2, oEmbar.Generic(new object[] { "proc", 7 }, out DataOut));
            Assert.Equal(new object[] { "proc", 7 }, (object[])DataOut);

            Assert.Equal(1, oEmbar.EjecutarSQL(new object[] { "select 1" }, out DataOut, out TxtError));
            Assert.Equal(new object[] { "select 1" }, (object[])DataOut);
            Assert.Equal(0, oEmbar.EjecutarSQL(new object[] { "" }, out DataOut, out TxtError));
            Assert.Equal("Falta el texto SQL", TxtError);
        }

        [Fact]
        public void FechaDelServidor()
        {
            // Server and test share one machine clock, so a window of one minute either side is
            // enough.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EmpresaYPathDelPrograma()
        {
            KNmEmbar oEmbar = Conectar();
            object DataOut;

            // The company is kept in the session's service instance. Because of that, the path
            // call must use the same client to combine Empresa1 with NM001.exe.
            oEmbar.AsignaEmpresa(new object[] { "Empresa1" });
            oEmbar.BuscarPathProgramaArreglo(new object[] { "NM001" }, "-p", "A", "42", out DataOut);
            Assert.Equal(new object[] { Path.Combine("Empresa1", "NM001.exe"), "-p", "A", "42" }, (object[])DataOut);
        }

        [Fact]
        public void SalidasYReportes()
        {
            KNmEmbar oEmbar = Conectar();
            object DataOut;
            string TxtError;

            oEmbar.ActualizarSalidas("NM001");
            // GenerarRMT gives 1 only for codes that ActualizarSalidas registered in this session,
            // so NM002 gives 0.
            Assert.Equal(1, oEmbar.GenerarRMT(new object[] { "NM001" }));
            Assert.Equal(0, oEmbar.GenerarRMT(new object[] { "NM002" }));

            string Ruta = Path.Combine("reportes", "Embar");
            // RmtEmba returns the length of the combined path, and the path itself in DataOut.
            Assert.Equal(Ruta.Length, oEmbar.RmtEmba(new object[] { "reportes" }, out DataOut, out TxtError));
            Assert.Equal(new object[] { Ruta }, (object[])DataOut);
        }

        [Fact]
        public void RecuperaElCanalCaido()
        {
            KNmEmbar oEmbar = Conectar();
            int ErrorCount, RecsOut;
            object OwnerData = null, Params = DBNull.Value;
            // Records live in a static dictionary, so R1 survives the host restart below.
            oEmbar.AS_ApplyUpdates("Caido", "R1", -1, out ErrorCount, ref OwnerData);

            g_Host.Close();
            // The old channel dies with the host. A session on the new host has not logged in, so
            // the read can only succeed if the client opens a new channel and logs in again.
            g_Host = EmbarServer.Program.Open(g_Puerto);

            Assert.Equal("R1", oEmbar.AS_GetRecords("Caido", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
        }

        [Fact]
        public void NoRepiteLaActualizacionVencida()
        {
            // The relay takes its own free port. The client talks to the relay, and the relay
            // forwards to g_Puerto.
            TcpListener oRelevo = new TcpListener(IPAddress.Loopback, 0);
            oRelevo.Start();
            int Relevo = ((IPEndPoint)oRelevo.LocalEndpoint).Port;
            g_Host.Abort();
            g_Host = new ServiceHost(typeof(EmbarServer.EmbarService));
            // The endpoint address is the relay's URI, so it matches the messages the client
            // addresses to the relay. The listen URI is g_Puerto, where the relay actually
            // delivers them.
            g_Host.AddServiceEndpoint(typeof(ServiceReference.IEmbarWcfContract), new NetTcpBinding(SecurityMode.Transport),
                new Uri("net.tcp://localhost:" + Relevo + "/KNmEmbar"), new Uri("net.tcp://localhost:" + g_Puerto + "/KNmEmbar"));
            g_Host.Open();
            // El relevo retiene la respuesta del primer AS_ApplyUpdates: el servidor ya lo aplicó y el cliente vence.
            bool Retenida = false;
            new Thread(() =>
            {
                while (true)
                {
                    // Each accepted client connection gets its own connection to the server. The
                    // accept loop runs forever on a background thread, so it does not keep the
                    // test process alive.
                    TcpClient oCliente = oRelevo.AcceptTcpClient(), oServidor = new TcpClient("localhost", g_Puerto);
                    bool Retener = false;
                    // Requests are always forwarded. The first chunk whose text contains
                    // AS_ApplyUpdates sets both flags, so the server has already applied the
                    // update when its reply is lost.
                    new Thread(() => Copiar(oCliente.GetStream(), oServidor.GetStream(), d => { if (!Retenida && d.Contains("AS_ApplyUpdates")) Retenida = Retener = true; return true; })) { IsBackground = true }.Start();
                    // Once Retener is set, every later reply on this connection is dropped, not
                    // only the reply to the update.
                    new Thread(() => Copiar(oServidor.GetStream(), oCliente.GetStream(), d => !Retener)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();

            KNmEmbar oEmbar = new KNmEmbar();
            oEmbar.Set_Appserver("localhost:" + Relevo, "KNmEmbar");
            object DataOut, OwnerData = null, Params = DBNull.Value;
            string TxtError;
            int ErrorCount, RecsOut;
            oEmbar.ProgramLogin(new object[] { "usuario" }, out DataOut, out TxtError);

            // The held-back reply makes the call fail, and the test expects that failure as a
            // COMException.
            Assert.Throws<COMException>(() => oEmbar.AS_ApplyUpdates("Vencida", "V1", -1, out ErrorCount, ref OwnerData));
            // If the client resent the failed update, the record would be stored twice and the
            // result would be V1 and V1 on two lines.
            Assert.Equal("V1", oEmbar.AS_GetRecords("Vencida", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
        }

        /// <summary>
        /// Copies bytes from pDe to pA until Read returns 0. Each chunk is decoded as UTF-8 and
        /// passed to pPasa, and a false drops only that chunk.
        /// </summary>
        private static void Copiar(Stream pDe, Stream pA, Func<string, bool> pPasa)
        {
            byte[] Buffer = new byte[65536];
            int Leidos;
            while ((Leidos = pDe.Read(Buffer, 0, Buffer.Length)) > 0)
                if (pPasa(System.Text.Encoding.UTF8.GetString(Buffer, 0, Leidos)))
                    pA.Write(Buffer, 0, Leidos);
        }

        [Fact]
        public void FallaDelServicioLlegaComoCOMException()
        {
            KNmEmbar oEmbar = new KNmEmbar();
            oEmbar.Set_Appserver("localhost:" + g_Puerto, "KNmEmbar");
            int RecsOut;
            object OwnerData = null, Params = DBNull.Value;

            // No login was made, so the service faults with a message naming ProgramLogin. The
            // test expects that text inside the COMException.
            COMException ex = Assert.Throws<COMException>(() => oEmbar.AS_GetRecords("Nomina", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
            Assert.Contains("ProgramLogin", ex.Message);
        }

        [Fact]
        public void LiberaElCanal()
        {
            KNmEmbar oEmbar = Conectar();
            oEmbar.Dispose();
            Assert.Throws<COMException>(() => oEmbar.BuscarFechaServidor());
        }

        [Fact]
        public void ArreglosDelCliente()
        {
            KNmEmbar oEmbar = Conectar();
            int ErrorCount, RecsOut;
            object OwnerData = null, Params = DBNull.Value, DataOut;
            oEmbar.AS_ApplyUpdates("Cliente", "C1", -1, out ErrorCount, ref OwnerData);

            Assert.Equal("C1", oEmbar.AS_GetRecords("Cliente", -1, out RecsOut, 0, null, ref Params, ref OwnerData));
            // The test expects Params to come back as an empty string whatever was passed in,
            // whether the command text is null or Params is a number.
            Assert.Equal("", Params);
            Params = 5;
            Assert.Equal("C1", oEmbar.AS_GetRecords("Cliente", -1, out RecsOut, 0, "", ref Params, ref OwnerData));
            Assert.Equal("", Params);

            // The service returns the array length. A result of 1 means the client turned
            // DBNull.Value into a one-element array, and the next assertions show that element is
            // an empty string.
            Assert.Equal(1, oEmbar.AS_DataRequest("Cliente", DBNull.Value));
            Assert.Equal(1, oEmbar.Generic(DBNull.Value, out DataOut));
            Assert.Equal(new object[] { "" }, (object[])DataOut);
        }
    }
}
