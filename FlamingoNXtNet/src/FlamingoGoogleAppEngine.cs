using System;
using System.Net;
using System.Text;
using FlamingoNXtNet;

namespace FlamingoNXt
{
  /// <summary>
  /// Client of the online material library at the setting MaterialLibraryUrl: GET "materials"
  /// answers the addresses of the library's material XML files, one a line; POST "upload" takes a
  /// material's XML and answers a result text.
  /// </summary>
  public static class FlamingoGoogleAppEngine
  {
    private static string LibraryUrl(string path)
    {
      return Util.AppSettings.MaterialLibraryUrl.TrimEnd('/') + "/" + path;
    }

    public static bool RequestMaterialListString(out string sError, out string[] sMaterialURLs)
    {
      string sList;
      sMaterialURLs = null;
      if (!Request(LibraryUrl("materials"), null, out sList, out sError))
        return false;
      sMaterialURLs = sList.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
      return true;
    }

    public static bool RequestResponseString(string sURL, out string sResponse)
    {
      string sError;
      return Request(sURL, null, out sResponse, out sError);
    }

    /// <summary>sResult: the library's answer, or the error.</summary>
    public static bool UploadMaterial(string sMaterialXML, out string sResult)
    {
      string sError;
      bool bOK = Request(LibraryUrl("upload"), sMaterialXML, out sResult, out sError);
      if (!bOK)
        sResult = sError;
      return bOK;
    }

    /// <summary>GET, or POST of sBody when it is not null.</summary>
    private static bool Request(string sURL, string sBody, out string sResponse, out string sError)
    {
      sResponse = null;
      sError = null;
      try
      {
        using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
          sResponse = null == sBody ? client.DownloadString(sURL) : client.UploadString(sURL, sBody);
        return true;
      }
      catch (WebException e)
      {
        sError = string.Format("{0}: {1}", sURL, e.Message);
        return false;
      }
    }
  }
}
