// Stand-in for the online material library the plug-in downloads materials from and uploads them
// to. Serves the *.xml files of a folder on this machine: GET <prefix>materials lists their
// addresses, one a line; GET <prefix>materials/<file> answers a file; POST <prefix>upload stores the
// body as a new file and answers its address.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace MaterialLibrary
{
  public class MaterialLibraryServer : IDisposable
  {
    private readonly HttpListener m_listener = new HttpListener();
    private readonly string m_prefix, m_folder;

    /// <summary>prefix: e.g. http://127.0.0.1:8767/ ; folder: where the material XML files are.</summary>
    public MaterialLibraryServer(string prefix, string folder)
    {
      m_prefix = prefix;
      m_folder = folder;
      Directory.CreateDirectory(folder);
      m_listener.Prefixes.Add(prefix);
      m_listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    private string Answer(HttpListenerRequest request, out int status)
    {
      status = 200;
      string path = request.Url.AbsolutePath.Trim('/');
      if ("POST" == request.HttpMethod && "upload" == path)
      {
        string file = "upload-" + Guid.NewGuid().ToString("N") + ".xml";
        using (StreamReader r = new StreamReader(request.InputStream, Encoding.UTF8))
          File.WriteAllText(Path.Combine(m_folder, file), r.ReadToEnd(), Encoding.UTF8);
        return "Stored as " + m_prefix + "materials/" + file;
      }
      if ("materials" == path)
        return string.Concat(Directory.GetFiles(m_folder, "*.xml").OrderBy(f => f).Select(f => m_prefix + "materials/" + Path.GetFileName(f) + "\n"));
      string name = path.StartsWith("materials/") ? Path.GetFileName(path.Substring(10)) : "";
      if (name.EndsWith(".xml") && File.Exists(Path.Combine(m_folder, name)))
        return File.ReadAllText(Path.Combine(m_folder, name), Encoding.UTF8);
      status = 404;
      return "Not found";
    }

    private void Serve()
    {
      while (m_listener.IsListening)
      {
        HttpListenerContext ctx;
        try { ctx = m_listener.GetContext(); }
        catch (Exception) { return; }
        int status;
        byte[] answer = Encoding.UTF8.GetBytes(Answer(ctx.Request, out status));
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        ctx.Response.OutputStream.Write(answer, 0, answer.Length);
        ctx.Response.Close();
      }
    }

    public void Dispose()
    {
      m_listener.Close();
    }

    /// <summary>MaterialLibrary.exe [prefix] [folder]</summary>
    public static void Main(string[] args)
    {
      string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8767/";
      string folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "MaterialLibrary");
      using (new MaterialLibraryServer(prefix, folder))
      {
        Console.WriteLine("Material library on " + prefix + " serving " + folder + "; Enter stops it.");
        Console.ReadLine();
      }
    }
  }
}
