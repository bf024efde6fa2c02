/*
 * Checks how the client behaves when the server process is killed and restarted on the same port,
 * or answers after the client has stopped waiting. A restart loses the server's session and stored
 * data. MIDAS calls and EjecutarSQL must log in again with the saved user, which shows up as a new
 * "ProgramLogin ana" line. BuscarFechaServidor must fail instead. A call that times out must fail
 * without being sent a second time.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Xunit;

namespace KNmRCoEnBD.Tests
{
    // Each test ends its own stand-in server, since xunit runs test classes in parallel.
    public class RecuperacionTests
    {
        [Fact]
        public void SesionPerdida_MidasYEjecutarSQLIngresanDeNuevo_LosDemasFallan()
        {
            using ServidorKactus lvarServidor = new ServidorKactus();
            KNmRCoEn lvarServer = lvarServidor.Conectar("ana");

            lvarServidor.Detener();
            // Iniciar clears the collected output, so the later login check can only match lines
            // printed by the restarted process.
            lvarServidor.Iniciar();
            object lvarParams = DBNull.Value;
            object lvarOwner = "";
            // The restarted process starts with empty stores, so a provider never written to gives
            // an empty byte array and zero records.
            object lvarDatos = lvarServer.AS_GetRecords("dspVacio", -1, out int lvarRegistros, 0, "", ref lvarParams, ref lvarOwner);
            Assert.Empty((byte[])lvarDatos);
            Assert.Equal(0, lvarRegistros);
            Assert.True(lvarServidor.Imprimio("ProgramLogin ana"));

            lvarServidor.Detener();
            lvarServidor.Iniciar();
            Assert.Equal(0, lvarServer.EjecutarSQL(new object[] { "DELETE FROM T" }, out object lvarOut, out string lvarError));
            Assert.True(lvarServidor.Imprimio("ProgramLogin ana"));

            lvarServidor.Detener();
            lvarServidor.Iniciar();
            // A third restart must not be recovered for BuscarFechaServidor. The client reports it
            // with this timeout message.
            COMException lvarEx = Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", lvarEx.Message);
            lvarServer.Dispose();
        }

        // The server takes 2 s for each call and the client waits 1 s: the write is done, but its answer comes late.
        // Mono takes no new connection while it still works on a call whose client went away, hence the pause.
        [Fact]
        public void EscrituraVencida_NoSeEnviaDosVeces()
        {
            using ServidorKactus lvarServidor = new ServidorKactus();
            lvarServidor.Detener();
            // The constructor started the server without delay, so it is restarted with 2000 ms
            // per call. The login inside Conectar is not delayed.
            lvarServidor.Iniciar(2000);
            KNmRCoEn lvarServer = lvarServidor.Conectar("ana");
            object lvarOwner = "";
            // A 1 s wait against a 2 s server makes the write time out on the client while the
            // server still stores it.
            AcortarEspera(lvarServer);
            Assert.Throws<COMException>(() => lvarServer.AS_ApplyUpdates("dspLento", Encoding.ASCII.GetBytes("R1"), 0, out int lvarErrores, ref lvarOwner));
            Thread.Sleep(2000);
            object lvarParams = DBNull.Value;
            lvarServer.AS_GetRecords("dspLento", -1, out int lvarRegistros, 0, "", ref lvarParams, ref lvarOwner);
            // Exactly one stored record shows that the client did not resend the timed-out write.
            // This read itself takes 2 s and succeeds, so the shortened timeout no longer applied
            // to it.
            Assert.Equal(1, lvarRegistros);

            // The timeout is shortened again before the next call, because the read above
            // succeeded with the longer wait.
            AcortarEspera(lvarServer);
            // A timed-out EjecutarSQL must also end in COMException rather than a retry.
            Assert.Throws<COMException>(() => lvarServer.EjecutarSQL(new object[] { "UPDATE T SET A = A + 1" }, out object lvarOut, out string lvarError));
        }

        static void AcortarEspera(KNmRCoEn pServer)
        {
            // Reaches the client's private channel through the field named "com". If that field is
            // renamed, GetField returns null and the test fails with NullReferenceException.
            object lvarCanal = typeof(KNmRCoEn).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pServer);
            ((IContextChannel)lvarCanal).OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void Dispose_AbortaElCanalFallido()
        {
            using ServidorKactus lvarServidor = new ServidorKactus();
            KNmRCoEn lvarServer = lvarServidor.Conectar("ana");
            lvarServidor.Detener();
            // Two failures in a row against a dead server must both come out as COMException. The
            // Dispose that follows must still complete without throwing.
            Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
            Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
            lvarServer.Dispose();
        }
    }
}
