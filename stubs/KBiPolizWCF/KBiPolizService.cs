// Stand-in for the remote application server: each operation answers from what it received, the
// session's login data and the provider records kept in memory for the whole process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KBiPolizBD.ServiceReference;

namespace KBiPolizWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBiPolizService : IKBiPolizWCF
    {
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();

        string user;
        string company;
        string lastProgram;

        static List<string> Records(string providerName)
        {
            List<string> records;
            if (!Providers.TryGetValue(providerName, out records))
                Providers[providerName] = records = new List<string>();
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string delta = Delta as string;
            if (delta == null)
                throw new FaultException("Delta no es texto");
            lock (Providers)
                Records(ProviderName).AddRange(delta.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string[] filters = Params.OfType<string>().Where(p => p != "").ToArray();
            string[] found;
            lock (Providers)
                found = Records(ProviderName).Where(r => filters.All(r.Contains)).Take(Count == -1 ? int.MaxValue : Count).ToArray();
            RecsOut = found.Length;
            return string.Join("\n", found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            lock (Providers)
                return string.Join(",", Providers.Where(p => p.Value.Count > 0).Select(p => p.Key).OrderBy(n => n, StringComparer.Ordinal));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers)
                return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            int index = Convert.ToInt32(Row);
            lock (Providers)
            {
                List<string> records = Records(ProviderName);
                if (index < 0 || index >= records.Count)
                    throw new FaultException("Registro fuera de rango: " + index);
                return records[index];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers)
            {
                Records(ProviderName).Add(CommandText);
                Params = Records(ProviderName).Count;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string password = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { user, company, lastProgram }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Código de programa vacío");
            lastProgram = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Count(p => !string.IsNullOrEmpty(Convert.ToString(p)));
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = Convert.ToString(pDataIN[0]);
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacía";
                return 0;
            }
            pDataOUT = new object[] { statement, user, company };
            pStError = "";
            return 1;
        }
    }
}
