using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using FlamingoNXtNet.Lighting;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// A light of the plug-in: its name, distribution (kSpot = 2 is a spot), full beam angle in
  /// radians, power, colour and whether it is on.
  /// </summary>
  public class CFlamingoNXtArLight
  {
    public const int kIsotropic = 0, kDiffuse = 1, kSpot = 2;

    public string Name { get; set; } = "";
    public int Distribution { get; set; } = kDiffuse;
    public float Beam { get; set; } = (float)(Math.PI / 3.0);
    public float Watts { get; set; } = 100f;
    public Color Color { get; set; } = Color.White;
    public bool On { get; set; } = true;

    public string DefaultLightName()
    {
      return "Light";
    }

    internal void Write(XmlElement e)
    {
      e.SetAttribute("Name", Name);
      e.SetAttribute("Distribution", Distribution.ToString(CultureInfo.InvariantCulture));
      e.SetAttribute("Beam", Beam.ToString("R", CultureInfo.InvariantCulture));
      e.SetAttribute("Watts", Watts.ToString("R", CultureInfo.InvariantCulture));
      e.SetAttribute("Color", ColorTranslator.ToHtml(Color));
      e.SetAttribute("On", On ? "1" : "0");
    }

    internal void Read(XmlElement e)
    {
      Name = e.GetAttribute("Name");
      Distribution = int.Parse(e.GetAttribute("Distribution"), CultureInfo.InvariantCulture);
      Beam = float.Parse(e.GetAttribute("Beam"), CultureInfo.InvariantCulture);
      Watts = float.Parse(e.GetAttribute("Watts"), CultureInfo.InvariantCulture);
      Color = ColorTranslator.FromHtml(e.GetAttribute("Color"));
      On = "1" == e.GetAttribute("On");
    }
  }

  /// <summary>The light of an object tagged as a light.</summary>
  public class CFlamingoNXtArLightOnRhinoObject : CFlamingoNXtArLight
  {
    /// <summary>
    /// The tagged object's light in world coordinates, for the render scene: at the centre of the
    /// object's box, aimed along the direction stored on the object; a spot's cone angle
    /// (m_spot_angle, degrees from the axis) is half its beam; intensity 1 is 100 W. Null when the
    /// object is not tagged or its light is off.
    /// </summary>
    public static OnLight WorldLight(IRhinoObject obj)
    {
      CFlamingoNXtLightUserData ud = Util.GetLightUserData(obj);
      CFlamingoNXtArLight light = null == ud ? null : ud.FlamingoNXtArLight;
      if (null == light || !light.On || !obj.BoundingBox().IsValid())
        return null;
      OnLight l = new OnLight();
      l.m_style = kSpot == light.Distribution ? IOn.light_style.spot_light : IOn.light_style.point_light;
      l.m_location = obj.BoundingBox().Center();
      l.m_direction = CFlamingoNXtLightOnUserData.Direction(FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.GetAttributeUserData(obj));
      l.m_diffuse = light.Color;
      l.m_intensity = light.Watts / 100.0;
      l.m_spot_angle = Util.RadianToDegree(light.Beam) / 2.0;
      return l;
    }
  }

  /// <summary>Where a tagged light points: m_direction, kept on the object's attributes.</summary>
  [Guid("9A0E7C52-4B1D-4F36-8D2A-6C3E1F5B7A90")]
  public class CFlamingoNXtLightOnUserData : FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>
  {
    public On3dVector m_direction = new On3dVector(0, 0, -1);

    public void CopyFrom(CFlamingoNXtLightOnUserData src)
    {
      m_direction = new On3dVector(src.m_direction);
    }

    /// <summary>The unit direction of onud, or straight down without one.</summary>
    public static On3dVector Direction(CFlamingoNXtLightOnUserData onud)
    {
      On3dVector v = null == onud ? new On3dVector(0, 0, -1) : new On3dVector(onud.m_direction);
      return v.Unitize() ? v : new On3dVector(0, 0, -1);
    }
  }
}

namespace FlamingoNXtNet.Lighting
{
  /// <summary>Light user data of a tagged object, kept as an XML user string.</summary>
  public class CFlamingoNXtLightUserData : CFlamingoNXtXMLUserData
  {
    public CFlamingoNXtArLight FlamingoNXtArLight { get; set; }

    public override string XMLTag() { return "FlamingoNXtLight"; }

    protected override void Write(XmlElement e)
    {
      if (null != FlamingoNXtArLight)
        FlamingoNXtArLight.Write(e);
    }

    protected override void Read(XmlElement e)
    {
      FlamingoNXtArLight = new CFlamingoNXtArLightOnRhinoObject();
      FlamingoNXtArLight.Read(e);
    }

    public CFlamingoNXtLightUserData Duplicate()
    {
      CFlamingoNXtLightUserData ud = new CFlamingoNXtLightUserData();
      return ud.FromXMLString(XMLString()) ? ud : null;
    }
  }
}
