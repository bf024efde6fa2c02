using System;
using System.Runtime.InteropServices;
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
            lvarServidor.Iniciar();
            object lvarParams = DBNull.Value;
            object lvarOwner = "";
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
            COMException lvarEx = Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", lvarEx.Message);
        }

        [Fact]
        public void Dispose_AbortaElCanalFallido()
        {
            using ServidorKactus lvarServidor = new ServidorKactus();
            KNmRCoEn lvarServer = lvarServidor.Conectar("ana");
            lvarServidor.Detener();
            Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
            Assert.Throws<COMException>(() => lvarServer.BuscarFechaServidor());
            lvarServer.Dispose();
        }
    }
}
