using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace KNmRCoEnBD.Tests
{
    public class LlamadasTests : IClassFixture<ServidorKactus>
    {
        readonly ServidorKactus g_servidor;

        /// <summary>
        /// xunit builds the ServidorKactus fixture once and hands the same instance to every test
        /// constructor of this class.
        /// </summary>
        public LlamadasTests(ServidorKactus pServidor)
        {
            g_servidor = pServidor;
        }

        [Fact]
        public void ProgramLogin_AceptaUsuarioYRechazaVacio()
        {
            KNmRCoEn lvarServer = new KNmRCoEn();
            lvarServer.Set_Appserver("localhost", g_servidor.Puerto.ToString());
            // An empty user is refused with return code 1 and the server's error text.
            Assert.Equal(1, lvarServer.ProgramLogin(new object[] { "" }, out object lvarOut, out string lvarError));
            Assert.Equal("Usuario no valido", lvarError);
            // The same client may log in again after a refusal. On success the server echoes the
            // user back as the only element of the output array.
            Assert.Equal(0, lvarServer.ProgramLogin(new object[] { "ana" }, out lvarOut, out lvarError));
            Assert.Equal(new object[] { "ana" }, (object[])lvarOut);
            lvarServer.Dispose();
        }

        [Fact]
        public void MidasEscrituraYLectura()
        {
            KNmRCoEn lvarServer = g_servidor.Conectar("ana");
            object lvarOwner = "";
            // The server returns nothing from AS_ApplyUpdates, and the client must hand that back
            // as DBNull.Value.
            Assert.Equal(DBNull.Value, lvarServer.AS_ApplyUpdates("dspNomina", Encoding.ASCII.GetBytes("R1"), 0, out int lvarErrores, ref lvarOwner));
            lvarServer.AS_ApplyUpdates("dspNomina", Encoding.ASCII.GetBytes("R2"), 0, out lvarErrores, ref lvarOwner);
            Assert.Equal(0, lvarErrores);

            object lvarParams = DBNull.Value;
            // The server appends each delta in arrival order and concatenates them on read, so
            // "R1" then "R2" give the bytes of "R1R2" and a count of 2. A null CommandText is
            // accepted.
            object lvarDatos = lvarServer.AS_GetRecords("dspNomina", -1, out int lvarRegistros, 0, null, ref lvarParams, ref lvarOwner);
            Assert.Equal("R1R2", Encoding.ASCII.GetString((byte[])lvarDatos));
            Assert.Equal(2, lvarRegistros);
            // A DBNull.Value Params must come back as an empty string.
            Assert.Equal("", lvarParams);
            // A non-array Params value must also be accepted. Reading does not consume the stored
            // deltas, so the count stays 2.
            lvarParams = 7;
            lvarServer.AS_GetRecords("dspNomina", -1, out lvarRegistros, 0, "", ref lvarParams, ref lvarOwner);
            Assert.Equal(2, lvarRegistros);
            // The provider names arrive as one comma-separated string that merges written
            // providers and providers given a command.
            Assert.Contains("dspNomina", ((string)lvarServer.AS_GetProviderNames()).Split(','));

            object lvarExecParams = "";
            // AS_Execute keeps the last command text per provider, and AS_GetParams returns it. A
            // provider with no command would give an empty string.
            lvarServer.AS_Execute("dspNomina", "SELECT * FROM NOMINA", ref lvarExecParams, ref lvarOwner);
            Assert.Equal("SELECT * FROM NOMINA", lvarServer.AS_GetParams("dspNomina", ref lvarOwner));
            Assert.Equal(new byte[] { 1, 2 }, lvarServer.AS_RowRequest("dspNomina", new byte[] { 1, 2 }, 0, ref lvarOwner));
            // DBNull.Value data joins to an empty string, and an array is joined with commas, so
            // "a" and "b" give "a,b".
            Assert.Equal("", lvarServer.AS_DataRequest("dspNomina", DBNull.Value));
            Assert.Equal("a,b", lvarServer.AS_DataRequest("dspNomina", new object[] { "a", "b" }));
            lvarServer.Dispose();
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            KNmRCoEn lvarServer = g_servidor.Conectar("ana");
            // The server runs on this machine, so its clock should fall within one minute either
            // side of the local time.
            Assert.InRange(lvarServer.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            lvarServer.Dispose();
        }

        [Fact]
        public void EmpresaProgramasYTrabajoDelServidor()
        {
            KNmRCoEn lvarServer = g_servidor.Conectar("ana");
            lvarServer.AsignaEmpresa(new object[] { "EMP1" });
            // Each path is the company set by AsignaEmpresa, then "/", the program code and
            // ".exe", so EMP1 and NM001 give "EMP1/NM001.exe".
            lvarServer.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "", "A", "ana", out object lvarRutas);
            Assert.Equal(new object[] { "EMP1/NM001.exe", "EMP1/NM002.exe" }, (object[])lvarRutas);
            lvarServer.ActualizarSalidas("NM001");
            // ActualizarSalidas returns nothing, so the only evidence that it reached the server
            // is the line the server prints.
            Assert.True(g_servidor.Imprimio("ActualizarSalidas NM001"));
            // GenerarRMT answers with the number of elements it received: three here.
            Assert.Equal(3, lvarServer.GenerarRMT(new object[] { 1, 2, 3 }));

            Assert.Equal(0, lvarServer.EjecutarSQL(new object[] { "UPDATE NOMINA SET A = 1" }, out object lvarOut, out string lvarError));
            Assert.Equal(new object[] { "UPDATE NOMINA SET A = 1" }, (object[])lvarOut);
            // An empty statement is refused with code 1 and its error text. A non-empty statement
            // is echoed back in the output array.
            Assert.Equal(1, lvarServer.EjecutarSQL(new object[] { "" }, out lvarOut, out lvarError));
            Assert.Equal("Sentencia SQL vacia", lvarError);
            lvarServer.Dispose();
        }

        [Fact]
        public void LlamadasGenericas()
        {
            KNmRCoEn lvarServer = g_servidor.Conectar("ana");
            // DBNull.Value reaches the server as a one-element array holding an empty string, so
            // the count is 1.
            Assert.Equal(1, lvarServer.Generic(DBNull.Value, out object lvarOut));
            Assert.Equal(new object[] { "" }, (object[])lvarOut);
            Assert.Equal(2, lvarServer.GenericMethod(new object[] { "x", 5 }, out lvarOut, out string lvarError));
            Assert.Equal(new object[] { "x", 5 }, (object[])lvarOut);
            Assert.Equal("", lvarError);
            lvarServer.Dispose();
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            KNmRCoEn lvarServer = new KNmRCoEn();
            lvarServer.Set_Appserver("localhost", g_servidor.Puerto.ToString());
            // Without a login the server raises a fault. The client must turn it into a
            // COMException that carries the fault's text unchanged.
            COMException lvarEx = Assert.Throws<COMException>(() => lvarServer.AS_GetProviderNames());
            Assert.Equal("La sesion no ha sido iniciada", lvarEx.Message);
            lvarServer.Dispose();
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            KNmRCoEn lvarServer = g_servidor.Conectar("ana");
            lvarServer.Dispose();
            // After Dispose the channel is closed, so any later call must fail with COMException.
            Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
        }
    }
}
