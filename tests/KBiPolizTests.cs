using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiPolizBD;
using Xunit;

namespace KBiPolizBD.Tests
{
    // Drives KBiPoliz as a COM client would, against the stand-in server opened in this process.
    public class KBiPolizTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor, so the port is known when the host opens.
        /// </summary>
        readonly int port = FreePort();
        ServiceHost host;
        readonly KBiPoliz kb = new KBiPoliz();

        public KBiPolizTests()
        {
            host = KBiPolizWCF.Program.Open(port);
            kb.Set_Appserver("localhost", port.ToString());
            object dataOut;
            string error;
            // The login sets the session user, which Generic and EjecutarSQL echo back in later
            // assertions.
            Assert.Equal(0, kb.ProgramLogin(new object[] { "ana", "secreto" }, out dataOut, out error));
        }

        public void Dispose()
        {
            // The client is disposed before its host closes.
            kb.Dispose();
            host.Close();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system pick an unused port, which is read and then
        /// released for the host to take.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Slots 0 to 2 hold user, company and last program, and the inputs follow from slot 3.
        /// </summary>
        object[] GenericOut(object pDataIN)
        {
            object dataOut;
            kb.Generic(pDataIN, out dataOut);
            return (object[])dataOut;
        }

        void Write(string provider, string delta)
        {
            int errorCount;
            object ownerData = "";
            Assert.Equal(DBNull.Value, kb.AS_ApplyUpdates(provider, delta, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void ProgramLoginReturnsUserAndSessionOrTheError()
        {
            object dataOut;
            string error;
            Assert.Equal(0, kb.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
            Assert.Equal("luis", ((object[])dataOut)[0]);
            Assert.NotEmpty((string)((object[])dataOut)[1]);
            Assert.Equal(1, kb.ProgramLogin(new object[] { "luis", "" }, out dataOut, out error));
            Assert.Equal("Usuario o clave vacíos", error);
        }

        [Fact]
        public void ApplyUpdatesReturnsDBNullAndNoErrors()
        {
            Write("facturas", "f1\nf2");
        }

        [Fact]
        public void GetRecordsFiltersByParams()
        {
            Write("clientes", "1;Ana;Bogotá\n2;Luis;Cali\n3;Eva;Bogotá");
            int recsOut;
            object param = "Bogotá";
            object ownerData = "";
            // "Bogotá" matches records 1 and 3, and a Count of 1 keeps only the first, so recsOut
            // is 1.
            Assert.Equal("1;Ana;Bogotá", kb.AS_GetRecords("clientes", 1, out recsOut, 0, null, ref param, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", param);
        }

        [Fact]
        public void GetProviderNames()
        {
            Write("pagos", "p1");
            // Other tests may already have written providers to the shared table, so only
            // membership is checked.
            Assert.Contains("pagos", ((string)kb.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void GetParams()
        {
            Write("cargos", "c1\nc2");
            object ownerData = "";
            Assert.Equal(2, kb.AS_GetParams("cargos", ref ownerData));
        }

        [Fact]
        public void RowRequest()
        {
            Write("bancos", "b1\nb2");
            object ownerData = "";
            // The row index is zero-based, so 1 selects "b2".
            Assert.Equal("b2", kb.AS_RowRequest("bancos", 1, 0, ref ownerData));
        }

        [Fact]
        public void DataRequest()
        {
            Assert.Equal("a,b", kb.AS_DataRequest("datos", new object[] { "a", "b" }));
        }

        [Fact]
        public void Execute()
        {
            Write("cuentas", "k1");
            object param = "";
            object ownerData = "";
            kb.AS_Execute("cuentas", "delete k1", ref param, ref ownerData);
            // The command text is appended as a second record after "k1", so the count is 2 and
            // row 1 is the command.
            Assert.Equal(2, param);
            Assert.Equal("delete k1", kb.AS_RowRequest("cuentas", 1, 0, ref ownerData));
        }

        [Fact]
        public void Generic()
        {
            object dataOut;
            Assert.Equal(2, kb.Generic(new object[] { "x", "y" }, out dataOut));
            // Company and last program are null because this session never set them.
            Assert.Equal(new object[] { "ana", null, null, "x", "y" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Assert.InRange(kb.BuscarFechaServidor(), DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1));
        }

        [Fact]
        public void ActualizarSalidas()
        {
            kb.ActualizarSalidas("NOM001");
            Assert.Equal("NOM001", GenericOut(new object[0])[2]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object dataOut;
            kb.BuscarPathProgramaArreglo(new object[] { "nomina", "kardex" }, "-m", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina.exe -m", "kardex.exe -m" }, dataOut);
        }

        [Fact]
        public void GenerarRMT()
        {
            // Of three entries, the empty one is not counted, giving 2.
            Assert.Equal(2, kb.GenerarRMT(new object[] { "r1", "", "r2" }));
        }

        [Fact]
        public void AsignaEmpresa()
        {
            kb.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal("EMP01", GenericOut(new object[0])[1]);
        }

        [Fact]
        public void EjecutarSQL()
        {
            object dataOut;
            string error;
            Assert.Equal(1, kb.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1", "ana", null }, dataOut);
        }

        [Fact]
        public void DBNullGoesOutAsOneEmptyText()
        {
            Write("nulos", "n1\nn2");
            int recsOut;
            object param = DBNull.Value;
            object ownerData = "";
            // Count -1 means no limit. DBNull as the only param is expected to reach the server as
            // one empty text, which the filter drops, so both records come back.
            Assert.Equal("n1\nn2", kb.AS_GetRecords("nulos", -1, out recsOut, 0, "", ref param, ref ownerData));
            Assert.Equal("", kb.AS_DataRequest("nulos", DBNull.Value));
            Assert.Equal("", GenericOut(DBNull.Value)[3]);
        }

        [Fact]
        public void FaultsBecomeCOMExceptions()
        {
            Assert.Equal("Código de programa vacío", Assert.Throws<COMException>(() => kb.ActualizarSalidas("")).Message);
            object ownerData = "";
            // "vacio" has no records, so any index is out of range.
            Assert.Contains("fuera de rango", Assert.Throws<COMException>(() => kb.AS_RowRequest("vacio", 5, 0, ref ownerData)).Message);
            object dataOut;
            string error;
            // A plain string where an array is expected surfaces as a cast error inside the
            // COMException.
            Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => kb.EjecutarSQL("select 1", out dataOut, out error)).Message);
        }

        /// <summary>
        /// The host reopens on the same port, which ends the client's session but keeps the static
        /// records.
        /// </summary>
        void RestartServer()
        {
            host.Close();
            host = KBiPolizWCF.Program.Open(port);
        }

        // Under Mono a lost session raises TimeoutException, as a call whose answer never came does.
        [Fact]
        public void LostSessionReconnectsAndReplaysLogin()
        {
            Write("sesion", "s1");
            RestartServer();
            object dataOut;
            string error;
            int errorCount;
            object ownerData = "";
            // The first call after a restart fails.
            Assert.Throws<COMException>(() => kb.AS_ApplyUpdates("sesion", "s2", 0, out errorCount, ref ownerData));
            RestartServer();
            // After the next restart, one call fails and the next one succeeds. The user "ana" in
            // the result shows that the login ran again on the new session.
            Assert.Throws<COMException>(() => kb.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(1, kb.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1", "ana", null }, dataOut);
            RestartServer();
            int recsOut;
            object param = "";
            // Only "s1" comes back, so "s2" from the failed call was never stored.
            Assert.Equal("s1", kb.AS_GetRecords("sesion", -1, out recsOut, 0, "", ref param, ref ownerData));
            Assert.Equal("ana", GenericOut(new object[0])[0]);
        }

        [Fact]
        public void CallsAfterDisposeAreRefused()
        {
            kb.Dispose();
            // After Dispose the client refuses calls; the class's own Dispose then calls Dispose a
            // second time.
            Assert.Throws<COMException>(() => kb.BuscarFechaServidor());
        }
    }
}
