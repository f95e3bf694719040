/*
 * Declares the non-provider operations that COM clients call on ComAppServer: channel setup, login
 * and business calls. Arguments are typed object so COM variants can be passed, and the
 * implementation casts arrays to object[] before sending them to the WCF contract.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [ComVisible(true)]
    [Guid("F99C0DBF-C37D-420F-A71D-B70FC2EE5AA6")]
    public interface IComAppServer
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        /// <summary>
        /// Versión Generica de todas la llamadas WCF
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);        
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// Ejecuta el SQL
        /// </summary>
        /// <param name="pDataOUT">Salida del comando</param>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
