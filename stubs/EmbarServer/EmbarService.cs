// Stand-in for the Kactus "Embar" WCF service: every answer is computed from the inputs,
// the providers' records are kept in memory for all sessions, the rest for each session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KNmEmbarBD.ServiceReference;

namespace EmbarServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class EmbarService : IEmbarWcfContract
    {
        /// <summary>
        /// Registros de cada proveedor, comunes a todas las sesiones.
        /// </summary>
        static readonly Dictionary<string, List<string>> g_Registros = new Dictionary<string, List<string>>();

        private bool g_Ingreso;
        private string g_Empresa = "";
        private readonly HashSet<string> g_Salidas = new HashSet<string>();

        static string Primero(object[] pDatos)
        {
            return pDatos != null && pDatos.Length > 0 ? Convert.ToString(pDatos[0]) : "";
        }

        private void Verifica()
        {
            if (!g_Ingreso)
                throw new FaultException("El programa debe ingresar primero con ProgramLogin");
        }

        private List<string> Registros(string ProviderName)
        {
            Verifica();
            List<string> lista;
            if (!g_Registros.TryGetValue(ProviderName ?? "", out lista))
                g_Registros[ProviderName ?? ""] = lista = new List<string>();
            return lista;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (String.IsNullOrWhiteSpace(Primero(pDataIN)))
            {
                pStError = "Falta el usuario";
                return 1;
            }
            g_Ingreso = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (g_Registros)
                Registros(ProviderName).AddRange(Convert.ToString(Delta).Split('\n').Select(r => r.Trim()).Where(r => r != ""));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (g_Registros)
            {
                List<string> lista = Registros(ProviderName);
                List<string> salida = lista.Take(Count == -1 ? lista.Count : Count).ToList();
                RecsOut = salida.Count;
                return String.Join("\n", salida);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verifica();
            return Data == null ? 0 : Data.Length;
        }

        public object AS_GetProviderNames()
        {
            lock (g_Registros)
            {
                Verifica();
                return String.Join("\n", g_Registros.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (g_Registros)
                return Registros(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (g_Registros)
                return Registros(ProviderName).FirstOrDefault(r => r.StartsWith(Convert.ToString(Row)));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (g_Registros)
                Params = Registros(ProviderName).RemoveAll(r => r.StartsWith(CommandText ?? ""));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verifica();
            pDataOUT = pDataIN;
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verifica();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verifica();
            g_Empresa = Primero(pDataIN);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verifica();
            pDataOUT = new object[] { Path.Combine(g_Empresa, Primero(pArrPrograma) + ".exe"), pStParams, pStTipUsua, pStCodUsua };
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verifica();
            g_Salidas.Add(pStCodProg);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verifica();
            return g_Salidas.Contains(Primero(pDataIN)) ? 1 : 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verifica();
            pDataOUT = null;
            pStError = "";
            if (String.IsNullOrWhiteSpace(Primero(pDataIN)))
            {
                pStError = "Falta el texto SQL";
                return 0;
            }
            pDataOUT = pDataIN;
            return 1;
        }

        public int RmtEmba(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Verifica();
            pDataOut = null;
            pStError = "";
            string ruta = Primero(pDataIn);
            if (String.IsNullOrWhiteSpace(ruta))
            {
                pStError = "Falta la ruta base";
                return 0;
            }
            ruta = Path.Combine(ruta, "Embar");
            pDataOut = new object[] { ruta };
            return ruta.Length;
        }
    }
}
