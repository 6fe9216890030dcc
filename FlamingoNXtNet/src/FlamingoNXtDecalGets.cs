using System;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Gets a planar decal's height vector, at right angles to its width: from a picked point, a
  /// typed number, or Enter for the suggested height (the image's proportions).
  /// </summary>
  public class FlamingoNXtGetPlanarDecalHeight : MRhinoGetPoint
  {
    public On3dVector Height { get; private set; }

    public IRhinoGet.result GetHeight(On3dPoint origin, On3dVector width, double suggested_height, string map_name)
    {
      // Without a pick the height lies in the construction plane (or along x for an upright width).
      On3dVector direction = On3dVector.Cross(OnUtil.On_zaxis, width);
      if (!direction.Unitize())
        direction = OnUtil.On_xaxis;

      SetCommandPrompt(string.Format(UI.Localization.LocalizeString("Height of {0}", 1290), map_name));
      SetDefaultString(suggested_height.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
      SetBasePoint(origin);
      AcceptNothing(true);
      AcceptNumber(true);
      IRhinoGet.result rc = GetPoint();

      if (IRhinoGet.result.nothing == rc)
        Height = direction * suggested_height;
      else if (IRhinoGet.result.number == rc)
        Height = direction * Number();
      else if (IRhinoGet.result.point == rc)
      {
        On3dVector unit_width = new On3dVector(width);
        unit_width.Unitize();
        On3dVector v = Point() - origin;
        Height = v - unit_width * On3dVector.Dot(v, unit_width);
        // A point on the width line gives no height.
        if (Height.Length() <= OnUtil.On_SQRT_EPSILON)
          Height = new On3dVector(double.NaN, double.NaN, double.NaN);
      }
      return rc;
    }
  }

  /// <summary>
  /// Gets the radius of a cylindrical or spherical decal around a centre: vStart points to the
  /// picked point (or along x at a typed radius), vEnd is vStart turned a quarter turn about the
  /// axis, and vUp the axis as long as the image's proportions make it for that arc.
  /// </summary>
  public class CPlaceCylinderDecalRadiusGetPoint : MRhinoGetPoint
  {
    public On3dVector vStart = new On3dVector();
    public On3dVector vEnd = new On3dVector();
    public On3dVector vUp = new On3dVector();

    public IRhinoCommand.result GetRadius(On3dPoint center, On3dVector xaxis, On3dVector yaxis, On3dVector zaxis, ref FlamingoNXtArDecal decal)
    {
      SetCommandPrompt(UI.Localization.LocalizeString("Radius", 1291));
      SetBasePoint(center);
      DrawLineFromPoint(center, true);
      AcceptNumber(true);
      IRhinoGet.result rc = GetPoint();
      if (IRhinoCommand.result.success != CommandResult())
        return CommandResult();

      On3dVector axis = new On3dVector(zaxis);
      axis.Unitize();
      On3dVector v = IRhinoGet.result.number == rc ? new On3dVector(xaxis) * Number() : Point() - center;
      vStart = v - axis * On3dVector.Dot(v, axis);
      double radius = vStart.Length();
      if (radius <= OnUtil.On_SQRT_EPSILON)
      {
        RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Invalid radius\n", 1292));
        return IRhinoCommand.result.failure;
      }

      double sweep = 0.5 * Math.PI;
      vEnd = new On3dVector(vStart);
      vEnd.Rotate(sweep, axis);
      double height = decal.Width > 0 ? radius * sweep * decal.Height / decal.Width : radius;
      vUp = axis * height;
      return IRhinoCommand.result.success;
    }
  }

  /// <summary>
  /// Edits a placed planar decal's frame: each picked point moves the frame's corner there, Enter
  /// keeps the frame, Escape cancels.
  /// </summary>
  public class FlamingoNXtEditPlanarDecalFrame : MRhinoGetPoint
  {
    protected string m_prompt = UI.Localization.LocalizeString("New location of the decal's corner. Press Enter when done", 1293);

    public IRhinoCommand.result Edit(ref FlamingoNXtArDecal decal)
    {
      SetCommandPrompt(m_prompt);
      AcceptNothing(true);
      for (;;)
      {
        IRhinoGet.result rc = GetPoint();
        if (IRhinoGet.result.point != rc)
          return IRhinoGet.result.nothing == rc ? IRhinoCommand.result.success : CommandResult();
        On3dPoint p = Point();
        decal.Location = new ArNxtToolkit.ArNxt3fPoint((float)p.x, (float)p.y, (float)p.z);
      }
    }
  }

  /// <summary>Edits a placed cylindrical decal's frame: picked points move its centre.</summary>
  public class FlamingoNXtEditCylinderDecalFrame : FlamingoNXtEditPlanarDecalFrame
  {
    public FlamingoNXtEditCylinderDecalFrame()
    {
      m_prompt = UI.Localization.LocalizeString("New centre of the decal's cylinder. Press Enter when done", 1294);
    }
  }
}
