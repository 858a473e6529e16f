using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// The server the tests talk to: an HttpListener on 127.0.0.1 at a free port. Each request goes
/// to the test's answer; the default answer echoes the method, Cookie header, body and
/// Content-Length it received as "method|cookie|body|length".
/// </summary>
sealed class Peer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    public readonly string Url;
    public int Requests;

    public Peer(Action<HttpListenerContext> answer = null)
    {
        Url = "http://127.0.0.1:" + FreePort() + "/";
        listener.Prefixes.Add(Url);
        listener.Start();
        new Thread(() => Serve(answer ?? (c => Send(c, Echo(c))))) { IsBackground = true }.Start();
    }

    /// <summary>An address on this machine where nothing listens, so connecting is refused.</summary>
    public static string ClosedUrl()
    {
        return "http://127.0.0.1:" + FreePort() + "/";
    }

    static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    void Serve(Action<HttpListenerContext> answer)
    {
        while (true)
        {
            HttpListenerContext c;
            try { c = listener.GetContext(); } catch (Exception) { return; }
            Interlocked.Increment(ref Requests);
            try { answer(c); } catch (Exception) { }
            c.Response.Close();
        }
    }

    public static string Echo(HttpListenerContext c)
    {
        string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
        return c.Request.HttpMethod + "|" + c.Request.Headers["Cookie"] + "|" + body + "|" + c.Request.ContentLength64;
    }

    public static void Send(HttpListenerContext c, string text)
    {
        Send(c, Encoding.UTF8.GetBytes(text));
    }

    public static void Send(HttpListenerContext c, byte[] bytes)
    {
        c.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    public void Dispose()
    {
        listener.Close();
    }
}
