using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using KNmRCoEnBD;

namespace KNmRCoEnBD.Tests
{
    // Starts the stand-in application server with mono on a free loopback port and ends it by its process id.
    public sealed class ServidorKactus : IDisposable
    {
        public int Puerto { get; }
        readonly StringBuilder g_salida = new StringBuilder();
        Process g_proceso;

        public ServidorKactus()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped right
            // away so the mono process can bind that port.
            TcpListener lvarListener = new TcpListener(IPAddress.Loopback, 0);
            lvarListener.Start();
            Puerto = ((IPEndPoint)lvarListener.LocalEndpoint).Port;
            lvarListener.Stop();
            Iniciar();
        }

        public void Iniciar(int pDemoraMs = 0)
        {
            // The path climbs five directories from the test output folder to the repository root.
            // The stub must already be built for net48 there.
            string lvarExe = Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/KactusAppServer/bin/Debug/net48/KactusAppServer.exe");
            ManualResetEventSlim lvarEscuchando = new ManualResetEventSlim();
            // Clearing on every start means Imprimio only sees lines from the current server
            // process.
            lock (g_salida)
                g_salida.Clear();
            g_proceso = new Process { StartInfo = new ProcessStartInfo("mono", lvarExe + " " + Puerto + " " + pDemoraMs) { RedirectStandardOutput = true } };
            g_proceso.OutputDataReceived += (s, e) =>
            {
                lock (g_salida)
                    g_salida.AppendLine(e.Data);
                // e.Data is null when the output stream ends.
                if (e.Data != null && e.Data.StartsWith("Escuchando"))
                    lvarEscuchando.Set();
            };
            g_proceso.Start();
            g_proceso.BeginOutputReadLine();
            // Waits up to 30 seconds for the line the server prints after its host opens.
            // Otherwise the test fails with TimeoutException.
            if (!lvarEscuchando.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("El servidor no escucha en el puerto " + Puerto);
        }

        // The server prints each call before it answers; its line may reach this process a little later.
        public bool Imprimio(string pStLinea)
        {
            // Polls the collected output for up to 5 seconds and returns false if the line never
            // appears.
            return SpinWait.SpinUntil(() => { lock (g_salida) return g_salida.ToString().Contains(pStLinea); }, 5000);
        }

        public void Detener()
        {
            g_proceso.Kill();
            // Waiting for the exit lets the port be free before a following Iniciar.
            g_proceso.WaitForExit();
        }

        public void Dispose()
        {
            Detener();
        }

        public KNmRCoEn Conectar(string pStUsuario)
        {
            KNmRCoEn lvarServer = new KNmRCoEn();
            lvarServer.Set_Appserver("localhost", Puerto.ToString());
            // The login result is ignored, so a refused user still gets a client back, one that is
            // not logged in.
            lvarServer.ProgramLogin(new object[] { pStUsuario }, out object lvarOut, out string lvarError);
            return lvarServer;
        }
    }
}
