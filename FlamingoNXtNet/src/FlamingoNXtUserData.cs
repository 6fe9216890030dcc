using System;
using System.Globalization;
using System.Xml;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Plug-in data kept on an object as an XML user string whose key is XMLTag().
  /// </summary>
  public interface IFlamingoNXtUserData
  {
    string XMLTag();
    string XMLString();
    bool FromXMLString(string sXml);
  }

  /// <summary>User data written as one XML element named XMLTag() with attributes.</summary>
  public abstract class CFlamingoNXtXMLUserData : IFlamingoNXtUserData
  {
    public abstract string XMLTag();
    protected abstract void Write(XmlElement e);
    protected abstract void Read(XmlElement e);

    public string XMLString()
    {
      XmlDocument doc = new XmlDocument();
      XmlElement e = doc.CreateElement(XMLTag());
      Write(e);
      return e.OuterXml;
    }

    /// <summary>False when the string is no XML element named XMLTag() with readable values.</summary>
    public bool FromXMLString(string sXml)
    {
      try
      {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(sXml);
        if (doc.DocumentElement.Name != XMLTag())
          return false;
        Read(doc.DocumentElement);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }

  /// <summary>Reads an object's user string of a user data's tag into that user data.</summary>
  public class CFlamingoNXtParseXMLString
  {
    public bool ParseUserData(IRhinoObjRef obj_ref, IFlamingoNXtUserData ud)
    {
      return null != obj_ref && ParseUserData(obj_ref.Object(), ud);
    }

    public bool ParseUserData(IRhinoObject obj, IFlamingoNXtUserData ud)
    {
      string s = null;
      if (null == obj || null == ud || !obj.Attributes().GetUserString(ud.XMLTag(), ref s) || string.IsNullOrEmpty(s))
        return false;
      return ud.FromXMLString(s);
    }
  }
}

namespace FlamingoNXtNet.Mapping
{
  /// <summary>Object user data: the texture mapping type (MArMapping.kType) the object is rendered with.</summary>
  public class CFlamingoNXtObjectUserData : CFlamingoNXtXMLUserData
  {
    public int MappingType { get; set; }

    public override string XMLTag() { return "FlamingoNXtObject"; }

    protected override void Write(XmlElement e)
    {
      e.SetAttribute("MappingType", MappingType.ToString(CultureInfo.InvariantCulture));
    }

    protected override void Read(XmlElement e)
    {
      MappingType = int.Parse(e.GetAttribute("MappingType"), CultureInfo.InvariantCulture);
    }
  }
}
