using System;
using FlamingoNXtNet.Lighting;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// A tagged light's widget: Points[0] is the light (the object's box centre), lines go from it to
  /// the other points; a spot also has the circle closing its cone.
  /// </summary>
  public class FlamingoNXTaggedLightObjectDrawing
  {
    public On3dPointArray Points { get; } = new On3dPointArray();
    public OnCircle Circle { get; set; }
  }

  /// <summary>
  /// Draws the light widget of each object tagged as a light while the setting
  /// DrawLightsOnTaggedLightObject is on. The plug-in enables Instance when it loads.
  /// </summary>
  public class FlamingoNXtLightTaggedObjectDisplayConduit : MRhinoDisplayConduit
  {
    public static readonly FlamingoNXtLightTaggedObjectDisplayConduit Instance = new FlamingoNXtLightTaggedObjectDisplayConduit();

    public FlamingoNXtLightTaggedObjectDisplayConduit() : base(new MSupportChannels(MSupportChannels.SC_DRAWOVERLAY), false)
    {
    }

    /// <summary>
    /// The widget of a tagged object's light: a line as long as the object's box diagonal along
    /// the stored direction (straight down without one); for a spot, the cone of its beam angle
    /// with that length, drawn as the circle and four lines. False when the object has no box.
    /// </summary>
    public static bool GetLightPoints(IRhinoObject obj, CFlamingoNXtArLight light, CFlamingoNXtLightOnUserData onud, out FlamingoNXTaggedLightObjectDrawing drawing)
    {
      drawing = null;
      OnBoundingBox bb = null == obj ? null : obj.BoundingBox();
      if (null == bb || !bb.IsValid() || null == light)
        return false;
      drawing = new FlamingoNXTaggedLightObjectDrawing();
      On3dPoint center = bb.Center();
      double len = bb.Diagonal().Length();
      if (len <= 0.0)
        len = 1.0;
      On3dVector dir = CFlamingoNXtLightOnUserData.Direction(onud) * len;
      drawing.Points.Append(center);
      if (CFlamingoNXtArLight.kSpot != light.Distribution)
      {
        drawing.Points.Append(center + dir);
        return true;
      }
      drawing.Circle = new OnCircle(new OnPlane(center + dir, dir), len * Math.Tan(light.Beam / 2.0));
      On3dVector x = drawing.Circle.plane.xaxis * drawing.Circle.radius;
      for (int i = 0; i < 4; i++)
      {
        drawing.Points.Append(drawing.Circle.Center() + x);
        x.Rotate(Math.PI / 2.0, dir);
      }
      return true;
    }

    public override bool ExecConduit(ref MRhinoDisplayPipeline dp, uint channel, ref bool terminate)
    {
      if (MSupportChannels.SC_DRAWOVERLAY != channel || !CFlamingoNXtNetApp.App.AppSettings.DrawLightsOnTaggedLightObject)
        return true;
      MRhinoViewport vp = dp.GetRhinoVP();
      foreach (MRhinoObject obj in new MRhinoObjectIterator(RhUtil.RhinoApp().ActiveDoc(), IRhinoObjectIterator.object_state.normal_objects))
      {
        CFlamingoNXtLightUserData ud = Util.GetLightUserData(obj);
        FlamingoNXTaggedLightObjectDrawing drawing;
        if (null == ud || !GetLightPoints(obj, ud.FlamingoNXtArLight, FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.GetAttributeUserData(obj), out drawing))
          continue;
        if (null != drawing.Circle)
          vp.DrawCircle(drawing.Circle);
        for (int i = 1; i < drawing.Points.Count(); i++)
          vp.DrawLine(drawing.Points[0], drawing.Points[i]);
      }
      return true;
    }
  }
}
