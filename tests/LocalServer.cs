/*
 * Serves files from the stubs/server folder over HTTP on a free loopback port and publishes its
 * base URL in the WWW_SERVER environment variable, so a test that opens it in a using block has a
 * reachable server and loses it on Dispose. The constructor picks the port, starts the listener
 * and starts a background thread running Serve, which answers one request at a time until the
 * listener is closed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>The static file server of the README, for tests: serves stubs/server on loopback and
/// points WWW_SERVER at it.</summary>
public sealed class LocalServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();
    readonly string m_root;
    readonly string m_adSettings;

    /// <summary>adSettings, when given, is served in place of the ad-switch file.</summary>
    public LocalServer(string adSettings = null)
    {
        m_adSettings = adSettings;
        // The root is two folders above streamingAssetsPath, then stubs/server.
        m_root = Path.GetFullPath(Path.Combine(UnityEngine.Application.streamingAssetsPath, "..", "..", "stubs", "server"));
        // Binding to port 0 lets the OS choose a free port; the probe is stopped at once so
        // HttpListener can take that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string url = "http://127.0.0.1:" + port + "/";
        m_listener.Prefixes.Add(url);
        m_listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("WWW_SERVER", url);
    }

    void Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext ctx;
            // GetContext throws once Dispose closes the listener, which ends the thread.
            try { ctx = m_listener.GetContext(); } catch (Exception) { return; }
            string path = Path.Combine(m_root, ctx.Request.Url.AbsolutePath.TrimStart('/'));
            if (Directory.Exists(path)) path = Path.Combine(path, "index.html");
            // The "r" format writes RFC 1123 with the invariant culture, so this header does not
            // change with the device culture a test sets.
            ctx.Response.Headers["Date"] = DateTime.UtcNow.ToString("r");
            // Any request path ending in this file name gets the constructor's text, whether or
            // not the file exists.
            if (m_adSettings != null && path.EndsWith("KarateSelsatiaAdSetting.txt"))
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes(m_adSettings);
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            else if (File.Exists(path))
            {
                byte[] body = File.ReadAllBytes(path);
                ctx.Response.OutputStream.Write(body, 0, body.Length);
            }
            else ctx.Response.StatusCode = 404;
            ctx.Response.Close();
        }
    }

    public void Dispose()
    {
        m_listener.Close();
        // Clearing the variable makes later tests run with no server.
        Environment.SetEnvironmentVariable("WWW_SERVER", null);
    }
}
