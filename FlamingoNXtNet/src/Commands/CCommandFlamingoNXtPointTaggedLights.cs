/*
 * Lets the user re-aim a Flamingo nXt light object chosen beforehand through the static serial
 * number and, for spot lights, pick a new beam angle. FlamingoRunCommand looks the object up and
 * checks it in a fixed order. It then uses the centre of the object's tight bounding box as the
 * base point for CGetSpotOrDiffuseDirection. For a spot light with a drawn circle, CGetSpotCircle
 * next asks for the beam angle on that circle after it has been moved to the new direction. On
 * success, new copies of the user data are attached and the document is regenerated. The serial
 * number is cleared whenever the method returns, so each run needs it set again.
 */
using System;
using FlamingoNXtNet;
using FlamingoNXtNet.Dev;
using FlamingoNXtNet.Lighting;
using FlamingoNXtNet.UI;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet.Commands
{
  public class CCommandFlamingoNXtPointTaggedLights:
    FlamingoTestCommand
  {
    public CCommandFlamingoNXtPointTaggedLights() : base(false, true)
    {
    }

    /// <summary>
    /// Returns the command Unique Identifier [GUID].
    /// </summary>
    /// <returns>Unique Identifier [GUID] of this command.</returns>
    public override Guid CommandUUID()
    {
      return new Guid("{939F88EE-A510-4e0d-BA9E-F439954D4C23}");
    }

    /// <summary>
    /// Return the name of the command (in English).
    /// </summary>
    /// <returns>English command name.</returns>
    public override string EnglishCommandName()
    {
      return LOC.COMMANDNAME("FlamingoNXtPointTaggedLights");
    }

    /// <summary>
    /// Returns cancel on every message branch and on a bounding-box failure. Otherwise the result
    /// comes from the getters, or failure when the beam angle is out of range; nothing is changed
    /// unless it ends as success.
    /// </summary>
    public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.cancel;

      MRhinoDoc doc = context.m_doc;
      if(null != doc)
      {
        MRhinoObject obj = null;

        // Zero means no light was chosen, so obj stays null and the first branch prints its
        // message.
        if(0 < m_object_serial_number)
        {
          obj = doc.LookupObjectByRuntimeSerialNumber(m_object_serial_number);
        }

        // Each lookup depends on the previous one, so a missing object gives null light user data
        // and a null light definition instead of throwing.
        CFlamingoNXtLightUserData nxt_ud
          = (null == obj) ? null : Util.GetLightUserData(obj);
        CFlamingoNXtArLight nxt_light = (null == nxt_ud)
                                       ? null : nxt_ud.FlamingoNXtArLight;

        // The attribute user data may be null even when the light user data exists; the direction
        // getter then falls back to a straight-down default and the copy at the end is skipped.
        CFlamingoNXtLightOnUserData onud
          = (null == obj) ? null : FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.GetAttributeUserData(obj);

        // The checks run in order and only the first failing one prints, so a missing object is
        // reported before missing user data or a reference object.
        if(null == obj || obj.IsDeleted())
        {
          RhUtil.RhinoApp().Print
            (Localization.LocalizeString("This command can only be run by the light browser\n", 86));
        }
        else if(null == nxt_ud)
        {
          RhUtil.RhinoApp().Print
            (Localization.LocalizeString("Selected light is missing required user data\n", 87));
        }
        else if(null == nxt_light)
        {
          RhUtil.RhinoApp().Print
            (Localization.LocalizeString("Selected light user data is missing light definition\n", 88));
        }
        else if(null != obj && obj.IsReference())
        {
          RhUtil.RhinoApp().Print
            (Localization.LocalizeString("Can not modify reference objects\n", 89));
        }
        else
        {
          OnBoundingBox bb = new OnBoundingBox();
          if(!obj.GetTightBoundingBox(ref bb))
          {
            RhUtil.RhinoApp().Print
              (Localization.LocalizeString("Error computing light object centroid\n", 90));
          }
          else
          {
            FlamingoNXTaggedLightObjectDrawing drawing;
            // drawing can come back null; the null checks below pass null points and circle, which
            // makes the direction getter draw a plain line instead of a cone.
            FlamingoNXtLightTaggedObjectDisplayConduit.GetLightPoints(obj, nxt_light, onud, out drawing);
            
            CGetSpotOrDiffuseDirection gp
              = new CGetSpotOrDiffuseDirection(onud, bb,
                                               (null == drawing) ? null : drawing.Points,
                                               (null == drawing) ? null : drawing.Circle);

            if(null != gp)
            {
              gp.GetDirection();
              
              // Stays zero for non-spot lights, which later keeps the light user data from being
              // replaced.
              double beam_angle = 0.0;

              rc = gp.CommandResult();

              if(IRhinoCommand.result.success == gp.CommandResult())
              {
                // Only spot lights with a circle get the beam-angle step; other lights go straight
                // to storing the direction.
                if(null != drawing && null != drawing.Circle && CFlamingoNXtArLight.kSpot == nxt_light.Distribution)
                {
                  // Re-centres the circle at the first light point plus the new direction, with
                  // the direction as its normal and the radius kept. Direction is measured from
                  // the bounding-box centre, so the circle follows the picked aim.
                  drawing.Circle = new OnCircle(new OnPlane(drawing.Points[0] + gp.Direction,
                    gp.Direction), drawing.Circle.radius);
                
                  beam_angle = nxt_light.Beam;
                  // The base point is still the bounding-box centre set by the direction getter,
                  // so the beam cone is measured from there.
                  On3dPoint base_point = gp.BasePoint();
                
                  CGetSpotCircle get_spotcircle
                    = new CGetSpotCircle(base_point, drawing.Circle, nxt_ud, onud);

                  if (null == get_spotcircle) { rc = IRhinoCommand.result.cancel; }
                  else
                  {
                    rc = get_spotcircle.GetBeamAngle();

                    if (rc == IRhinoCommand.result.success)
                    {
                      beam_angle = get_spotcircle.BeamAngle;

                      // The angle is in radians, so a value at or past 180 degrees makes the run
                      // fail and nothing is written.
                      if (beam_angle <= 0.0 || beam_angle >= Util.DegreeToRadian(180.0))
                      {
                        rc = IRhinoCommand.result.failure;
                      }
                    }
                  }
                }

                if (rc == IRhinoCommand.result.success)
                {
                  MRhinoObjectAttributes obj_atts = new MRhinoObjectAttributes(obj.Attributes());

                  // A new attribute user data object copies the old values and replaces only the
                  // direction, so the rest of the stored data is kept.
                  CFlamingoNXtLightOnUserData new_ouser = new CFlamingoNXtLightOnUserData();
                  if (null != obj_atts && null != new_ouser)
                  {
                    if (null != onud)
                    {
                      new_ouser.CopyFrom(onud);
                    }

                    new_ouser.m_direction = gp.Direction;
                    FlamingoNXtOnUserData<CFlamingoNXtLightOnUserData>.AttachAttributeUserData(obj, new_ouser);

                    // A positive angle here means the spot path succeeded, because beam_angle was
                    // set from the light before that step ran.
                    if (beam_angle > 0.0)
                    {
                      // The light user data is duplicated, not edited in place; the new beam is
                      // stored as a float and the copy is attached in place of the old one.
                      CFlamingoNXtLightUserData new_ud = nxt_ud.Duplicate();
                      if (null != new_ud)
                      {
                        new_ud.FlamingoNXtArLight.Beam
                          = (float) beam_angle;

                        Util.AttachUserData
                          (new MRhinoObjRef(obj), new_ud);
                      }
                    }

                    // Regenerating the views makes the new direction and beam visible.
                    context.m_doc.Regen();
                  }
                }
              }
            }
          }
        }
      }

      m_object_serial_number = 0;

      return rc;
    }
    
    /// <summary>
    /// Set before the command runs and reset to zero at its end; zero means no light is selected.
    /// </summary>
    internal static uint m_object_serial_number;

    /// <summary>
    /// Object getter that accepts only objects carrying Flamingo nXt light user data.
    /// </summary>
    class CFlamingonXtRhinoGetLightObject : MRhinoGetObject
    {
      public override bool CustomGeometryFilter(IRhinoObject rh_object,
        IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
      {
        if(null != rh_object && null != Util.GetLightUserData(rh_object))
        {
          return true;
        }

        return false;
      }
    }

    /// <summary>
    /// Point getter that asks for a light direction from the bounding-box centre and keeps a
    /// default for when the user presses Enter.
    /// </summary>
    class CGetSpotOrDiffuseDirection : MRhinoGetPoint
    {
      private CFlamingoNXtLightOnUserData m_onud;

      private On3dPoint m_ptDefaultDirection;
      private On3dPoint m_ptDirection;
      private OnCircle m_OnDefaultCircle;
      private On3dPointArray m_DefaultPoints;

      /// <summary>
      /// Distance from the base point at which a picked direction point is placed, so the aim point
      /// and the preview circle stay at a fixed reach.
      /// </summary>
      private double m_nVLen;
      
      /// <summary>
      /// The vector from the base point to the chosen point; after a pick with a positive reach,
      /// its length equals that reach.
      /// </summary>
      public On3dVector Direction
      {
        get { return m_ptDirection - BasePoint(); }
      }

      public CGetSpotOrDiffuseDirection(CFlamingoNXtLightOnUserData onud, OnBoundingBox bbox, 
        On3dPointArray default_points, OnCircle default_circle)
      {
        m_onud = onud;
        m_OnDefaultCircle = default_circle;
        m_DefaultPoints = default_points;

        SetBasePoint(bbox.Center());

        // With a circle, the reach is the distance from the bounding-box centre to the circle
        // centre.
        if(null != m_OnDefaultCircle)
        {
          m_nVLen = (new On3dPoint(m_OnDefaultCircle.Center()) - BasePoint()).Length();
        }

        On3dVector v = null;

        if(null != m_OnDefaultCircle)
        {
          v = new On3dPoint(m_OnDefaultCircle.Center()) - bbox.Center();
        }
        else
        {
          // Without a circle, the default aim is the stored direction, or straight down when there
          // is no user data, scaled to the bounding-box diagonal. For example, a diagonal of 10
          // with no user data gives a default point 10 units below the centre.
          if (null == onud)
          { 
            v = new On3dVector(0.0,0.0,-1.0);
          }
          else
          {
            v = new On3dVector(onud.m_direction);
          }
          v.Unitize();
          v *= bbox.Diagonal().Length();
        }

        // When there is no circle, or its centre sits on the base point, the reach falls back to
        // the length of the default vector.
        if (m_nVLen <= 0.0)
        {
          m_nVLen = v.Length();
        }

        m_ptDefaultDirection = bbox.Center() + v;

        m_ptDirection = new On3dPoint(m_ptDefaultDirection);
        
        // Lets Enter be accepted, which GetDirection treats as keeping the default direction.
        AcceptNothing(true);
        DrawLineFromPoint(bbox.Center(), false);
      }
      
      public IRhinoCommand.result GetDirection()
      {
        SetCommandPrompt(Localization.LocalizeString("Light direction", 91));
        GetPoint();
        if(IRhinoCommand.result.success == CommandResult())
        {

          switch (GetResult())
          {
            // Enter or typed text keeps the default aim point.
            case IRhinoGet.result.nothing:
            case IRhinoGet.result.@string:
              m_ptDirection = new On3dPoint(m_ptDefaultDirection);
              break;
            case IRhinoGet.result.point:
            {
              // A picked point is moved along its ray to the fixed reach. For example, with the
              // base at the origin and a reach of 5, picking (0,0,2) gives (0,0,5).
              if(m_nVLen > 0.0)
              {
                //Move point out to m_nVLen distance
                On3dVector v = Point() - BasePoint();
                v.Unitize();
                m_ptDirection = BasePoint() + v * m_nVLen;
              }
              else
              {
                m_ptDirection = new On3dPoint(Point()); 
              }
            }
              break;
          }
        }

        return CommandResult();
      }
        
      /// <summary>
      /// Draws the current default in the tracking colour, then previews the cone that would follow
      /// the cursor.
      /// </summary>
      public override void DynamicDraw(IntPtr hdc,
        MRhinoViewport viewport, IOn3dPoint pt)
      {
        base.DynamicDraw(hdc, viewport, pt);

        MRhinoDisplayPipeline dp = viewport.DisplayPipeline();
        
        if (null != dp)
        {
          // The colour is pushed only when a pipeline exists and popped under the same check, so
          // the push and pop stay paired.
          dp.PushObjectColor((uint)RhUtil.RhinoApp().AppSettings().TrackingColor());
        }

        if(null == m_OnDefaultCircle)
        {
          viewport.DrawLine(BasePoint(), m_ptDefaultDirection);
        }
        else
        {
          viewport.DrawCircle(m_OnDefaultCircle);
          
          if(null != m_DefaultPoints)
          {
            // Starts at 1 because the first point is the light origin, and every other point is
            // joined to it.
            for(int i = 1; i < m_DefaultPoints.Count(); ++i)
            {
              viewport.DrawLine(m_DefaultPoints[0], m_DefaultPoints[i]);
            }
          }
        }

        if (null != dp)
        {
          dp.PopObjectColor();
        }

        // The preview circle sits at the reach along the cursor ray and is perpendicular to it.
        // Four spokes, a quarter turn apart, run from the base point to the circle.
        if (null != m_OnDefaultCircle)
        {
          On3dVector new_v = new On3dPoint(pt) - BasePoint(); 
          new_v.Unitize();
          On3dPoint new_center = BasePoint() + new_v*m_nVLen;
          OnPlane new_p = new OnPlane(new_center, new_v);
          
          viewport.DrawCircle(new OnCircle(new_p, m_OnDefaultCircle.radius));
          new_v = new_p.xaxis;
          new_v.Unitize();
          new_v *= m_OnDefaultCircle.radius;

          for(int i = 0; i < 4; ++i)
          {
            viewport.DrawLine(BasePoint(), new_center + new_v);
            new_v.Rotate(OnUtil.On_PI / 2.0, new_p.Normal());
          }
        }
      
      }
    }

    /// <summary>
    /// Point getter for a spot beam angle, either typed in degrees or picked as a point on the spot
    /// circle's plane.
    /// </summary>
    class CGetSpotCircle : MRhinoGetPoint
    {
      /// <summary>
      /// Held in radians, like the light's Beam value.
      /// </summary>
      private double m_BeamAngle;
      private OnCircle m_DefaultCircle;
      private CFlamingoNXtLightOnUserData m_onud;
      private CFlamingoNXtLightUserData m_ud;

      public double BeamAngle
      {
        get { return m_BeamAngle; }
      }
      
      /// <summary>
      /// Keeps asking until it gets a valid angle or the getter is cancelled. It returns the
      /// getter's last command result, so a cancel leaves BeamAngle unchanged.
      /// </summary>
      public IRhinoCommand.result GetBeamAngle()
      {
        bool repeat_loop = true;
        while (repeat_loop)
        {
          GetPoint();
          if (IRhinoCommand.result.success != CommandResult())
          {
            break;
          }

          switch (GetResult())
          {
            case IRhinoGet.result.nothing:
            case IRhinoGet.result.@string:
              {
                // The constructor always sets a positive angle, so Enter ends the loop and keeps
                // the current beam.
                repeat_loop = (BeamAngle <= 0.0);
                break;
              }
            case IRhinoGet.result.number:
              {
                // Typed values are checked in degrees and converted only once they are accepted.
                if(0.0 >= Number())
                {
                  RhUtil.RhinoApp().Print(Localization.LocalizeString("Beam angle must be greater than 0.0\n", 92));
                }
                else if(180.0 <= Number())
                {
                  RhUtil.RhinoApp().Print(Localization.LocalizeString("Beam angle must be less than 180.0\n", 93));
                }
                else
                {
                  m_BeamAngle = Util.DegreeToRadian(Number());
                  repeat_loop = false;
                }
                break;
              }
            case IRhinoGet.result.point:
              {
                // The angle between the circle normal and the ray to the picked point is half the
                // cone, so it is doubled. A point 30 degrees off the axis gives a 60-degree beam.
                double nBeamAngle = Util.ON_3dVectorAngle(m_DefaultCircle.Normal(), Point() - BasePoint()) * 2.0;

                // Picked angles come from Util.ON_3dVectorAngle in radians, so they are compared
                // with 180 degrees in radians; typed ones are checked in degrees.
                if (nBeamAngle <= 0.0)
                {
                  RhUtil.RhinoApp().Print(Localization.LocalizeString("Beam angle must be greater than 0.0\n", 94));
                }
                else if (nBeamAngle >= Util.DegreeToRadian(180.0))
                {
                  RhUtil.RhinoApp().Print(Localization.LocalizeString("Beam angle must be less than 180.0\n", 95));
                }
                else
                {
                  m_BeamAngle = nBeamAngle;
                  repeat_loop = false;
                }
                break;
              }
          }
        }

        return CommandResult();
      }

      /// <summary>
      /// Sets the prompt, base point and defaults from the light's current beam, shown to the user
      /// in degrees.
      /// </summary>
      public CGetSpotCircle(On3dPoint ptFrom, OnCircle default_circle, CFlamingoNXtLightUserData ud, CFlamingoNXtLightOnUserData onud)
      {
        m_DefaultCircle = default_circle;
        m_ud = ud;
        m_onud = onud;
        
        SetCommandPrompt(Localization.LocalizeString("Beam angle", 96));
        SetBasePoint(ptFrom);
        DrawLineFromPoint(ptFrom, true);

        CFlamingoNXtArLight light = (null == ud) ? null : ud.FlamingoNXtArLight;
        if(null != light)
        {
          SetDefaultNumber(Util.RadianToDegree(light.Beam)); 
          m_BeamAngle = light.Beam;
          SetDefaultString(Util.RadianToDegree(light.Beam).ToString());
        }

        // Without a beam the default is 90 degrees, in radians like light.Beam.
        if (m_BeamAngle <= 0.0)
        {
          m_BeamAngle = Util.DegreeToRadian(90.0);
        }

        // Picked points are held to the circle's plane, which the angle computation and the
        // preview rely on.
        Constrain(m_DefaultCircle.plane);
        // Enter is accepted only when a light definition exists to supply the default.
        AcceptNothing(null != light);
        AcceptNumber(true);
      }
      
      /// <summary>
      /// Draws the current circle and its four spokes in the tracking colour. It then draws a
      /// second circle on the same plane whose radius is the distance from the centre to where the
      /// cursor ray meets the plane.
      /// </summary>
      public override void DynamicDraw(IntPtr hdc, MRhinoViewport viewport, IOn3dPoint pt)
      {
        base.DynamicDraw(hdc, viewport, pt);

        if (null != m_DefaultCircle)
        {
          MRhinoDisplayPipeline dp = viewport.DisplayPipeline();
          if (null != dp)
          {
            dp.PushObjectColor((uint)RhUtil.RhinoApp().AppSettings().TrackingColor());
          }

          viewport.DrawCircle(m_DefaultCircle);
          On3dVector v = m_DefaultCircle.plane.xaxis * m_DefaultCircle.radius;
          On3dPoint p1 = new On3dPoint(m_DefaultCircle.Center());

          for (int i = 0; i < 4; ++i)
          {
            viewport.DrawLine(BasePoint(), p1 + v);
            v.Rotate(OnUtil.On_PI / 2.0, m_DefaultCircle.Normal());
          }

          if (null != dp)
          {
            dp.PopObjectColor();
          }

          OnLine line = new OnLine(BasePoint(), pt);
          double line_parameter = 0.0;
          if (OnUtil.ON_Intersect(line, m_DefaultCircle.plane, ref line_parameter))
          {
            On3dPoint pt_x = m_DefaultCircle.plane.ClosestPointTo(line.PointAt(line_parameter));
            On3dVector v1 = p1 - pt_x;

            // A cursor ray through the circle centre gives zero radius, so nothing is drawn for
            // it.
            if (v1.Length() > 0.0)
            {
              OnCircle circle = new OnCircle(m_DefaultCircle.plane, v1.Length());
              viewport.DrawCircle(circle);
              v1 = circle.plane.xaxis;
              v1.Unitize();
              v1 *= circle.radius;

              for (int i = 0; i < 4; ++i)
              {
                viewport.DrawLine(BasePoint(), p1 + v1);
                v1.Rotate(OnUtil.On_PI / 2.0, m_DefaultCircle.Normal());
              }
            }         
          }
        }
      }
    }    
  }
}
