using System;
using System.ServiceModel;
using Midas;

using System.Runtime.InteropServices;

using System.ServiceModel.Security;

namespace KNmEmbarBD
{
    /// <summary>
    /// COM clients bind to this interface by its GUID and member order, so changing either, or
    /// inserting a member, breaks compiled callers. The class is AutoDual, so its public members
    /// are exposed the same way.
    /// </summary>
    [ComVisible(true)]
    [Guid("9A20B578-417D-4E6D-9B5B-F1D35BF179B1")]
    public interface IKNmEmbar
    {

        void Set_Appserver(string pStServidor, string pStServicio);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        // Ejecuta Procedimiento Generico
        int Generic(object pDataIN, out object pDataOUT);

        // Busca fecha del servidor
        DateTime BuscarFechaServidor();

        // Actualiza Salidas
        void ActualizarSalidas(string pStCodProg);

        // Buscar el Path del Programa a Ejecutar
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        // Obtenér el RMT del programa
        int GenerarRMT(object pDataIN);

        // Metodo para detectar la empresa
        void AsignaEmpresa(object pDataIN);

        // Hacer conexiones de BD con la base de datos remotamente desde el server
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        // Metodo para obtener la ruta correcta que te lleva al reporte
        int RmtEmba(object pDataIn, out object pDataOut, out string pStError);
    }
}
