// Stand-in for the Kactus WCF application server, which can't be had here: a small
// program that answers the contract IKNmGrturWCF from one in-memory SQLite database.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using KNmGrturBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmGrturServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmGrturServicio : IKNmGrturWCF
    {
        static SqliteConnection g_conexion;

        private string g_usuario;
        private string g_empresa;

        static void Main(string[] args)
        {
            ServiceHost xHost = AbrirHost(args[0]);
            Console.WriteLine("Escuchando en " + xHost.Description.Endpoints[0].Address);
            while (Console.ReadLine() != null)
            {
            }
            xHost.Close();
        }

        public static ServiceHost AbrirHost(string pPuerto)
        {
            if (g_conexion == null)
            {
                g_conexion = new SqliteConnection("Data Source=:memory:");
                g_conexion.Open();
                Consultar("CREATE TABLE SALIDAS (PROGRAMA, FECHA)");
            }
            ServiceHost xHost = new ServiceHost(typeof(KNmGrturServicio));
            xHost.AddServiceEndpoint(typeof(IKNmGrturWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pPuerto + "/IKNmGrturWCF");
            xHost.Open();
            return xHost;
        }

        static List<string> Consultar(string pSql, params object[] pValores)
        {
            List<string> xFilas = new List<string>();
            lock (g_conexion)
            {
                using (SqliteCommand xComando = new SqliteCommand(pSql, g_conexion))
                {
                    for (int i = 0; i < pValores.Length; i++)
                    {
                        xComando.Parameters.AddWithValue("@p" + i, pValores[i]);
                    }
                    using (SqliteDataReader xLector = xComando.ExecuteReader())
                    {
                        while (xLector.Read())
                        {
                            string[] xValores = new string[xLector.FieldCount];
                            for (int i = 0; i < xValores.Length; i++)
                            {
                                xValores[i] = Convert.ToString(xLector.GetValue(i));
                            }
                            xFilas.Add(string.Join("\t", xValores));
                        }
                    }
                }
            }
            return xFilas;
        }

        static void Insertar(string pTabla, object[] pValores)
        {
            string[] xNombres = new string[pValores.Length];
            for (int i = 0; i < pValores.Length; i++)
            {
                xNombres[i] = "@p" + i;
            }
            Consultar("INSERT INTO " + pTabla + " VALUES (" + string.Join(", ", xNombres) + ")", pValores);
        }

        static void Registrar(string pOperacion, params object[] pArgumentos)
        {
            string[] xTextos = new string[pArgumentos.Length];
            for (int i = 0; i < pArgumentos.Length; i++)
            {
                object[] xLista = pArgumentos[i] as object[];
                xTextos[i] = xLista == null ? Convert.ToString(pArgumentos[i]) : "{" + string.Join(", ", xLista) + "}";
            }
            Console.WriteLine(pOperacion + "(" + string.Join(", ", xTextos) + ")");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            List<string> xErrores = new List<string>();
            foreach (string xLinea in Convert.ToString(Delta).Split('\n'))
            {
                try
                {
                    Insertar(ProviderName, xLinea.Split('\t'));
                }
                catch (SqliteException E)
                {
                    xErrores.Add(E.Message);
                }
            }
            ErrorCount = xErrores.Count;
            return ErrorCount == 0 ? null : string.Join("\n", xErrores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            List<string> xFilas = Consultar(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText);
            if (Count != -1 && xFilas.Count > Count)
            {
                xFilas.RemoveRange(Count, xFilas.Count - Count);
            }
            RecsOut = xFilas.Count;
            return string.Join("\n", xFilas);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return string.Join("\t", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join("\n", Consultar("SELECT name FROM sqlite_master WHERE type = 'table'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName);
            List<string> xColumnas = new List<string>();
            foreach (string xFila in Consultar("PRAGMA table_info(" + ProviderName + ")"))
            {
                xColumnas.Add(xFila.Split('\t')[1]);
            }
            return string.Join("\t", xColumnas);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType);
            List<string> xFilas = Consultar("SELECT * FROM " + ProviderName);
            xFilas.RemoveAll(xFila => xFila.Split('\t')[0] != Convert.ToString(Row));
            return string.Join("\n", xFilas);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText);
            Consultar(CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            pStError = "Usuario requerido";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
            Insertar("SALIDAS", new object[] { pStCodProg, DateTime.Now });
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = (g_empresa == null ? "" : g_empresa + "/") + pArrPrograma[i] + ".exe";
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            try
            {
                pDataOUT = new List<object>(Consultar(Convert.ToString(pDataIN[0]))).ToArray();
                pStError = "";
                return 0;
            }
            catch (SqliteException E)
            {
                pDataOUT = new object[0];
                pStError = E.Message;
                return 1;
            }
        }
    }
}
