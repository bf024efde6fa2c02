// Does the Delphi program's part, which on Windows creates KNmRCoEnBD.KNmRCoEn through COM.
// dotnet run --project examples/NmRCoEnCliente -- HOST PORT USER COMPANY
using System;
using System.Text;
using KNmRCoEnBD;

// No login or call is made until Set_Appserver has been given the host and port from the first two
// arguments.
KNmRCoEn lvarServer = new KNmRCoEn();
lvarServer.Set_Appserver(args[0], args[1]);
int lvarRet = lvarServer.ProgramLogin(new object[] { args[2] }, out object lvarLogin, out string lvarError);
// ProgramLogin signals refusal with a return of 1 and the reason in lvarError. The client is
// disposed before exiting with code 1.
if (lvarRet == 1)
{
    Console.WriteLine("Login rechazado: " + lvarError);
    lvarServer.Dispose();
    return 1;
}
Console.WriteLine("Login: " + lvarRet + " " + string.Join(",", (object[])lvarLogin));
// The tests show that calls made before a successful login fail with a COMException, so
// AsignaEmpresa and everything after depend on the login above.
lvarServer.AsignaEmpresa(new object[] { args[3] });
Console.WriteLine("Fecha del servidor: " + lvarServer.BuscarFechaServidor());

// lvarOwner and lvarParams are passed by ref and may come back changed. The same lvarOwner is
// shared by both MIDAS calls.
object lvarOwner = "";
object lvarParams = DBNull.Value;
object lvarRespuesta = lvarServer.AS_ApplyUpdates("dspEmpleados", Encoding.ASCII.GetBytes("EMP01"), 0, out int lvarErrores, ref lvarOwner);
// GetType needs a non-null reply. The tests expect DBNull.Value here.
Console.WriteLine("AS_ApplyUpdates: " + lvarRespuesta.GetType().Name + ", " + lvarErrores + " errores");
object lvarDatos = lvarServer.AS_GetRecords("dspEmpleados", -1, out int lvarRegistros, 0, "", ref lvarParams, ref lvarOwner);
// The reply is cast to byte[], so any other reply type throws InvalidCastException.
Console.WriteLine("AS_GetRecords: " + Encoding.ASCII.GetString((byte[])lvarDatos) + " (" + lvarRegistros + " registros)");
lvarServer.Dispose();
return 0;
