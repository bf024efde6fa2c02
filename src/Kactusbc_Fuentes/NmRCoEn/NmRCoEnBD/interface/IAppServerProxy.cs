/*
 * Declares the COM-visible operations that KNmRCoEn exposes alongside IAppServer: setting the
 * server endpoint, logging in, and the service-specific calls, all exchanging untyped Object
 * values with COM callers.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRCoEnBD
{
    [ComVisible(true)]
    [Guid("41C5E854-1043-4D01-89B1-1B41E5DADD8C")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// In KNmRCoEn this creates the channel that every other member uses, so it has to be
        /// called first.
        /// </summary>
        void Set_Appserver(String pStServidor, String pStPuerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
        int GenericMethod(Object pDataIn, out Object pDataOut, out string pStError);
    }
}
