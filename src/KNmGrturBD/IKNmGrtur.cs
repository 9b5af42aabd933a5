/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients bind to. It
 * covers server setup, login, generic calls, server date lookup and SQL execution, and most of its
 * methods take untyped object arguments that the implementation casts to object arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmGrturBD
{
    [ComVisible(true)]
    [Guid("F71D1039-598C-48C0-81A8-8D587DBA0B1B")]
    public interface IKNmGrtur
    {
        void Set_Appserver(string pServidor, string pPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
