// Stand-in for the plug-in's update server: answers every GET with the latest version on the
// first line and a download address on the second. Listens on this machine only.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace UpdateServer
{
  public class UpdateServer : IDisposable
  {
    private readonly HttpListener m_listener = new HttpListener();

    /// <summary>prefix: e.g. http://127.0.0.1:8766/ ; version: what the server calls latest.</summary>
    public UpdateServer(string prefix, string version, string downloadUrl)
    {
      m_listener.Prefixes.Add(prefix);
      m_listener.Start();
      new Thread(() => Serve(Encoding.UTF8.GetBytes(version + "\n" + downloadUrl + "\n"))) { IsBackground = true }.Start();
    }

    private void Serve(byte[] answer)
    {
      while (m_listener.IsListening)
      {
        HttpListenerContext ctx;
        try { ctx = m_listener.GetContext(); }
        catch (Exception) { return; }
        ctx.Response.ContentType = "text/plain";
        ctx.Response.OutputStream.Write(answer, 0, answer.Length);
        ctx.Response.Close();
      }
    }

    public void Dispose()
    {
      m_listener.Close();
    }

    /// <summary>UpdateServer.exe [prefix] [version] [download url]</summary>
    public static void Main(string[] args)
    {
      string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8766/";
      using (new UpdateServer(prefix, args.Length > 1 ? args[1] : "1.0.0.0", args.Length > 2 ? args[2] : prefix + "download"))
      {
        Console.WriteLine("Update server on " + prefix + "; Enter stops it.");
        Console.ReadLine();
      }
    }
  }
}
