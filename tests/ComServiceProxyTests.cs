using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using ServiceGateway;
using Xunit;

// Each test hosts the application-server stand-in on a free localhost port and calls it through
// ComServiceProxy as the desktop client does: Set_Appserver first, then ProgramLogin.
public class ComServiceProxyTests : IDisposable
{
    readonly string port;
    /// <summary>
    /// Each instance gets its own name, because records from other tests and earlier hosts stay in
    /// the shared static store and would otherwise show up in counts and filters.
    /// </summary>
    readonly string provider = "P" + Guid.NewGuid().ToString("N");
    ServiceHost host;
    /// <summary>
    /// Passed by ref to each provider call and never inspected.
    /// </summary>
    object owner = null;

    public ComServiceProxyTests()
    {
        // Binding port 0 makes the OS choose an unused loopback port. The listener is then stopped
        // so that DataService.Open can bind the same number.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = DataService.Open("localhost", port);
    }

    public void Dispose()
    {
        // Abort ends the host at once, without waiting for open sessions.
        host.Abort();
    }

    ComServiceProxy Connect(string user = "ana")
    {
        ComServiceProxy proxy = new ComServiceProxy();
        proxy.Set_Appserver("localhost", port);
        object data;
        string error;
        // A null user leaves the proxy connected but not logged in, which the login test and the
        // not-logged-in fault test need.
        if (user != null)
            Assert.Equal(0, proxy.ProgramLogin(new object[] { user }, out data, out error));
        return proxy;
    }

    void Restart()
    {
        // The new host listens on the same address, but the sessions opened before are gone. A
        // proxy connected earlier has to reconnect and log in again before the server accepts its
        // calls.
        host.Close();
        host = DataService.Open("localhost", port);
    }

    void Apply(ComServiceProxy proxy, params string[] records)
    {
        foreach (string record in records)
        {
            int errors;
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates(provider, record, 0, out errors, ref owner));
            Assert.Equal(0, errors);
        }
    }

    object GetRecords(ComServiceProxy proxy, object param, out int count)
    {
        object result = proxy.AS_GetRecords(provider, -1, out count, 0, null, ref param, ref owner);
        // Whatever is passed in param, whether DBNull.Value, a number or an array, it must come
        // back as an empty string.
        Assert.Equal("", param);
        return result;
    }

    [Fact]
    public void LoginReturnsUserDataOrRefusesEmptyUser()
    {
        ComServiceProxy proxy = Connect(null);
        object data;
        string error;
        // An empty user name is refused with result 1 and the server's message.
        Assert.Equal(1, proxy.ProgramLogin(new object[] { "" }, out data, out error));
        Assert.Equal("Usuario requerido", error);
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", 7 }, out data, out error));
        // The second element, 7, comes back unchanged, so pDataOUT echoes the whole input array
        // and not only the user name.
        Assert.Equal(new object[] { "ana", 7 }, data);
        Assert.Equal("", error);
    }

    [Fact]
    public void AppliedRecordsComeBackFilteredByParams()
    {
        ComServiceProxy proxy = Connect();
        Apply(proxy, "Ana 1", "Luis 2");
        int count;
        // With DBNull.Value there is no filter: both records come back joined by a newline, and
        // count is 2.
        Assert.Equal("Ana 1\nLuis 2", GetRecords(proxy, DBNull.Value, out count));
        Assert.Equal(2, count);
        // The scalar 2 reaches the server as the first element of Params. Only "Luis 2" contains
        // "2", so one record matches and count is 1.
        Assert.Equal("Luis 2", GetRecords(proxy, 2, out count));
        Assert.Equal(1, count);
        Assert.Equal("Ana 1", GetRecords(proxy, new object[] { "Ana" }, out count));
    }

    [Fact]
    public void ProviderCallsReachTheServer()
    {
        ComServiceProxy proxy = Connect();
        Apply(proxy, "uno");
        // Names come back joined by commas. The list includes this instance's provider because it
        // now holds a record.
        Assert.Contains(provider, ((string)proxy.AS_GetProviderNames()).Split(','));
        // AS_GetParams gives the provider's record count, which is 1 after one Apply.
        Assert.Equal(1, proxy.AS_GetParams(provider, ref owner));
        Assert.Equal("fila", proxy.AS_RowRequest(provider, "fila", 0, ref owner));
        Assert.Equal("a,b", proxy.AS_DataRequest(provider, new object[] { "a", "b" }));
        Assert.Equal("", proxy.AS_DataRequest(provider, DBNull.Value));
        // Unlike the params of AS_GetRecords, a scalar 5 isn't accepted as Data: the
        // InvalidCastException surfaces inside a COMException.
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => proxy.AS_DataRequest(provider, 5)).Message);
        object param = null;
        proxy.AS_Execute(provider, "dos", ref param, ref owner);
        // AS_Execute stores "dos" as a second record, and the record count, 2, comes back through
        // param.
        Assert.Equal(2, param);
    }

    [Fact]
    public void ProgramCallsReachTheServer()
    {
        ComServiceProxy proxy = Connect();
        object data;
        Assert.Equal(1, proxy.Generic(DBNull.Value, out data));
        // DBNull.Value is sent as a one-element array holding an empty string, so Generic echoes
        // that array and returns its length, 1.
        Assert.Equal(new object[] { "" }, data);
        Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Equal(3, proxy.GenerarRMT(new object[] { 1, 2, 3 }));
        proxy.BuscarPathProgramaArreglo(new object[] { "a.exe", "b.exe" }, "-x", "U", "ana", out data);
        Assert.Equal(new object[] { "a.exe -x", "b.exe -x" }, data);
        // A plain string where an array is expected fails the same way as the scalar Data above.
        Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => proxy.BuscarPathProgramaArreglo("a.exe", "", "", "", out data)).Message);
        proxy.AsignaEmpresa(new object[] { "01" });
        // The server's fault text is carried in the COMException message.
        Assert.Contains("Empresa requerida", Assert.Throws<COMException>(() => proxy.AsignaEmpresa(new object[] { "" })).Message);
        proxy.ActualizarSalidas("PRG01");
    }

    [Fact]
    public void EjecutarSqlReturnsDataOrRefusesEmptyStatement()
    {
        ComServiceProxy proxy = Connect();
        object data;
        string error;
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "SELECT 1" }, data);
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out data, out error));
        Assert.Equal("Sentencia vacia", error);
    }

    [Fact]
    public void ServerFaultsBecomeComExceptions()
    {
        // Without ProgramLogin every other server call faults, and that message reaches the
        // caller.
        Assert.Contains("Sesion no iniciada", Assert.Throws<COMException>(() => Connect(null).BuscarFechaServidor()).Message);
        Assert.Contains("Programa requerido", Assert.Throws<COMException>(() => Connect().ActualizarSalidas("")).Message);
    }

    [Fact]
    public void LostConnectionReconnectsAndReplaysLogin()
    {
        // Under Mono the first call after a restart times out. A timed-out write may have reached the
        // server, so it is reported and not sent again; the login is replayed and the next call goes through.
        ComServiceProxy proxy = Connect();
        Restart();
        // This is the timeout text the proxy reports. The retry on the next line succeeds because
        // the proxy has by then reconnected and logged in again.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => Apply(proxy, "tras reconexion")).Message);
        Apply(proxy, "tras reconexion");

        proxy = Connect();
        Restart();
        int count;
        // This read goes through on its first call after the restart. It finds the record written
        // in the first part, because the store outlives the host.
        Assert.Equal("tras reconexion", GetRecords(proxy, DBNull.Value, out count));

        proxy = Connect();
        Restart();
        object data;
        string error;
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error)).Message);
        // EjecutarSQL is handled like the write above: one timeout, then the repeated call
        // succeeds and echoes the statement.
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out data, out error));
        Assert.Equal(new object[] { "SELECT 1" }, data);

        proxy = Connect();
        Restart();
        // AS_GetProviderNames also reports the timeout on its first call after a restart.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => proxy.AS_GetProviderNames()).Message);

        proxy = Connect();
        host.Close();
        // With the host closed and not reopened, ProgramLogin doesn't throw. It returns 1, with
        // data 0 and a non-empty error text.
        Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana" }, out data, out error));
        Assert.Equal(0, data);
        Assert.NotEqual("", error);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        ComServiceProxy proxy = Connect();
        proxy.Dispose();
        // After Dispose, a server call raises a COMException.
        Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
    }
}
