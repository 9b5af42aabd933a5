/*
 * Runs the KNmGrtur client against the stub server on port 18090 and checks each call's results
 * and errors. xUnit builds a new instance for every test, so the field initializers give each test
 * its own host and client, and Dispose closes both, freeing the port for the next test. The
 * server's SQLite connection is static and created on the first AbrirHost call in the process, so
 * tables and SALIDAS rows stay from test to test; the tests create differently named tables.
 * Private helpers log in, read rows, run SQL and restart the host.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmGrturServer;
using Xunit;

namespace KNmGrturBD.Tests
{
    public class KNmGrturTests : IDisposable
    {
        const string Puerto = "18090";
        ServiceHost g_host = KNmGrturServicio.AbrirHost(Puerto);
        KNmGrtur g_servidor = new KNmGrtur();

        public void Dispose()
        {
            g_servidor.Dispose();
            // The host must be closed here, because the next test instance opens the same port
            // again.
            g_host.Close();
        }

        int Conectar(string pUsuario, out object pDataOUT, out string pStError)
        {
            g_servidor.Set_Appserver("localhost", Puerto);
            return g_servidor.ProgramLogin(new object[] { pUsuario, "" }, out pDataOUT, out pStError);
        }

        void Conectar()
        {
            object xDatos;
            string xError;
            Assert.Equal(0, Conectar("ana", out xDatos, out xError));
        }

        void ReiniciarHost()
        {
            g_host.Close();
            g_host = KNmGrturServicio.AbrirHost(Puerto);
        }

        object Registros(string pProveedor, int pCantidad, string pComando, object pParams, out int pRecsOut)
        {
            object xParams = pParams;
            object xOwnerData = null;
            object xFilas = g_servidor.AS_GetRecords(pProveedor, pCantidad, out pRecsOut, 0, pComando, ref xParams, ref xOwnerData);
            // Whatever is passed as Params, DBNull.Value or an array, the tests expect it to come
            // back as an empty string.
            Assert.Equal("", xParams);
            return xFilas;
        }

        object[] EjecutarSQL(string pSql)
        {
            object xDatos;
            string xError;
            Assert.Equal(0, g_servidor.EjecutarSQL(new object[] { pSql }, out xDatos, out xError));
            return (object[])xDatos;
        }

        void Ejecutar(string pSql)
        {
            object xParams = null;
            object xOwnerData = null;
            // The provider name is left empty because the stub's AS_Execute runs CommandText as
            // given and ignores the provider.
            g_servidor.AS_Execute("", pSql, ref xParams, ref xOwnerData);
        }

        [Fact]
        public void ProgramLogin_DevuelveLosDatosOElErrorDelServidor()
        {
            object xDatos;
            string xError;
            Assert.Equal(0, Conectar("ana", out xDatos, out xError));
            Assert.Equal(new object[] { "ana" }, xDatos);
            Assert.Equal("", xError);

            Assert.Equal(1, Conectar("", out xDatos, out xError));
            Assert.Equal("Usuario requerido", xError);
        }

        [Fact]
        public void LecturaPorProveedor()
        {
            Conectar();
            Ejecutar("CREATE TABLE LECTURA (CODIGO, NOMBRE); INSERT INTO LECTURA VALUES (1, 'Ana'), (2, 'Luis')");
            Assert.Contains("LECTURA", ((string)g_servidor.AS_GetProviderNames()).Split('\n'));

            int xRecsOut;
            // With two rows and Count 1, the stub removes range (1, 1) and leaves "1\tAna", so
            // RecsOut is 1.
            Assert.Equal("1\tAna", Registros("LECTURA", 1, "", DBNull.Value, out xRecsOut));
            Assert.Equal(1, xRecsOut);
            // A non-empty CommandText replaces the SELECT on the provider, and the Params content
            // has no effect on the query.
            Assert.Equal("Luis", Registros("LECTURA", -1, "SELECT NOMBRE FROM LECTURA WHERE CODIGO = 2", new object[] { "x" }, out xRecsOut));

            object xOwnerData = null;
            Assert.Equal("CODIGO\tNOMBRE", g_servidor.AS_GetParams("LECTURA", ref xOwnerData));
            // The stub keeps rows whose first field, as text, equals Row, so "2" matches the
            // stored 2.
            Assert.Equal("2\tLuis", g_servidor.AS_RowRequest("LECTURA", "2", 0, ref xOwnerData));
            Assert.Equal("", g_servidor.AS_DataRequest("LECTURA", DBNull.Value));
        }

        [Fact]
        public void EscrituraPorProveedor()
        {
            Conectar();
            Ejecutar("CREATE TABLE ESCRITURA (CODIGO, NOMBRE)");
            int xErrores;
            object xOwnerData = null;
            // The stub returns null when no line fails; the test expects that result to arrive
            // here as DBNull.Value. Each Delta line is split on tabs into one inserted row: (1,
            // Ana) and (2, Luis).
            Assert.Equal(DBNull.Value, g_servidor.AS_ApplyUpdates("ESCRITURA", "1\tAna\n2\tLuis", 0, out xErrores, ref xOwnerData));
            Assert.Equal(0, xErrores);

            // ApplyUpdates stored the values as split strings in untyped columns, so CODIGO holds
            // the text '1' and the comparison uses a quoted '1'.
            Ejecutar("DELETE FROM ESCRITURA WHERE CODIGO = '1'");
            int xRecsOut;
            Assert.Equal("2\tLuis", Registros("ESCRITURA", -1, "", DBNull.Value, out xRecsOut));
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            Conectar();
            // The stub's AS_Execute does not catch SqliteException, so the failure leaves the
            // server as a fault; the test expects a COMException carrying the SQLite message.
            COMException xError = Assert.Throws<COMException>(() => Ejecutar("DELETE FROM NINGUNA"));
            Assert.Equal("SQLite error\nno such table: NINGUNA", xError.Message);
        }

        [Fact]
        public void EjecutarSQL_DevuelveFilasOElError()
        {
            Conectar();
            // The stub joins each row's values with a tab, so the single row becomes "1\tuno".
            Assert.Equal(new object[] { "1\tuno" }, EjecutarSQL("SELECT 1, 'uno'"));

            object xDatos;
            string xError;
            // Unlike AS_Execute, EjecutarSQL catches the SQL error on the server and reports it as
            // return value 1 with the message, not as an exception.
            Assert.Equal(1, g_servidor.EjecutarSQL(new object[] { "SELECT * FROM NINGUNA" }, out xDatos, out xError));
            Assert.Contains("no such table: NINGUNA", xError);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Conectar();
            // The stub returns its own DateTime.Now, so allowing one minute covers the round trip.
            Assert.True(Math.Abs((g_servidor.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_SigueLaEmpresaAsignada()
        {
            Conectar();
            object xRutas;
            g_servidor.BuscarPathProgramaArreglo(new object[] { "NM01" }, "", "", "ana", out xRutas);
            // No company has been assigned in this session, so the stub adds no prefix; after
            // AsignaEmpresa("EMP1") the same name gives "EMP1/NM01.exe".
            Assert.Equal(new object[] { "NM01.exe" }, xRutas);

            g_servidor.AsignaEmpresa(new object[] { "EMP1" });
            g_servidor.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "", "", "ana", out xRutas);
            Assert.Equal(new object[] { "EMP1/NM01.exe", "EMP1/NM02.exe" }, xRutas);
        }

        [Fact]
        public void ActualizarSalidas_RegistraLaSalida()
        {
            Conectar();
            g_servidor.ActualizarSalidas("NM77");
            // The stub inserts the program code and the current time into SALIDAS, which AbrirHost
            // creates.
            Assert.Equal(new object[] { "NM77" }, EjecutarSQL("SELECT PROGRAMA FROM SALIDAS WHERE PROGRAMA = 'NM77'"));
        }

        [Fact]
        public void Generic_DevuelveLaRespuestaYSuCantidad()
        {
            Conectar();
            object xDatos;
            Assert.Equal(2, g_servidor.Generic(new object[] { "a", "b" }, out xDatos));
            Assert.Equal(new object[] { "a", "b" }, xDatos);
            // The test expects DBNull.Value to reach the server as a one-element array holding "",
            // so the stub returns a length of 1.
            Assert.Equal(1, g_servidor.Generic(DBNull.Value, out xDatos));
            Assert.Equal(new object[] { "" }, xDatos);
        }

        [Fact]
        public void GenerarRMT()
        {
            Conectar();
            Assert.Equal(3, g_servidor.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void SesionPerdida_IngresaDeNuevoYRepiteLaLlamada()
        {
            Conectar();
            // Restarting the host ends the server session and its stored user; the test expects
            // the call to succeed anyway through a new login.
            ReiniciarHost();
            Assert.Equal(new object[] { "1" }, EjecutarSQL("SELECT 1"));
            ReiniciarHost();
            int xRecsOut;
            Assert.Equal("2", Registros("", -1, "SELECT 2", DBNull.Value, out xRecsOut));

            object xDatos;
            string xError;
            Assert.Equal(1, Conectar("", out xDatos, out xError));
            ReiniciarHost();
            // The last login here sent an empty user, and the expected COMException carries
            // "Usuario requerido", the text ProgramLogin returns for that case.
            COMException xExcepcion = Assert.Throws<COMException>(() => g_servidor.EjecutarSQL(new object[] { "SELECT 1" }, out xDatos, out xError));
            Assert.Equal("Usuario requerido", xExcepcion.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Conectar();
            g_servidor.Dispose();
            Assert.Throws<COMException>(() => g_servidor.BuscarFechaServidor());
        }
    }
}
