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
    ServiceHost host;

    public ComServiceProxyTests()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = DataService.Open("localhost", port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    ComServiceProxy Connect(string user = "ana")
    {
        ComServiceProxy proxy = new ComServiceProxy();
        proxy.Set_Appserver("localhost", port);
        object data;
        string error;
        if (user != null)
            Assert.Equal(0, proxy.ProgramLogin(new object[] { user }, out data, out error));
        return proxy;
    }

    [Fact]
    public void LoginReturnsUserDataOrRefusesEmptyUser()
    {
        ComServiceProxy proxy = Connect(null);
        object data;
        string error;
        Assert.Equal(1, proxy.ProgramLogin(new object[] { "" }, out data, out error));
        Assert.Equal("Usuario requerido", error);
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", 7 }, out data, out error));
        Assert.Equal(new object[] { "ana", 7 }, data);
        Assert.Equal("", error);
    }
}
