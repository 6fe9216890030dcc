/*
 * Lets the user re-aim a light object chosen elsewhere and, for spot lights, set its beam angle by
 * picking a point or typing a value. The target comes from the static serial number, which must be
 * set before the command runs and is cleared at the end of every run. RunCommand checks the object
 * and its user data, then runs CGetSpotOrDiffuseDirection to get a direction. For spot lights that
 * have a default circle, it then runs CGetSpotCircle to get a beam angle in radians. On success it
 * writes the direction into a copy of the attribute user data and the beam into a duplicate of the
 * light user data, then regenerates the document.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using MIROZO.Rhino;
using MIROZO.OpenNURBS;

namespace FlamingoNXtNet
{
  public class CCommandFlamingoNXtPointTaggedLights: MRhinoCommand
  {
    /// <summary>
    /// Runtime serial number of the light object to act on, set from outside before the command
    /// runs. Zero means none. RunCommand resets it to zero whatever the outcome, so each value
    /// serves one run only.
    /// </summary>
    internal static uint m_object_serial_number;

    public CCommandFlamingoNXtPointTaggedLights(): base(false, true)
    {
    }

    public override Guid CommandUUID()
    {
      return new Guid("{939F88EE-A510-4e0d-BA9E-F439954D4C23}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtPointTaggedLights";
    }
    public override string LocalCommandName()
    {
        return Rhino.UI.Localize.RMACOMMANDNAME("FlamingoNXtPointTaggedLights");
    }

    /// <summary>
    /// rc starts at cancel, so each failed check below prints a message and returns cancel. After
    /// the direction step, rc takes that getter's result, and the beam step may replace it with its
    /// own result or with failure.
    /// </summary>
    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      IRhinoCommand.result rc = IRhinoCommand.result.cancel;
      MRhinoDoc doc = context.m_doc;
      if (null != doc)
      {
        MRhinoObject parent = null;
        // With zero the lookup is skipped, so parent stays null and the first check below prints
        // the light-browser message.
        if (0 < m_object_serial_number) parent = doc.LookupObjectByRuntimeSerialNumber(m_object_serial_number);

        // Each lookup depends on the one before it, and a null at any stage makes the later ones
        // null. The chain of checks below therefore reports the first missing piece.
        CFlamingoNXtLightUserData ud = null == parent ? null : Util.GetLightUserData(parent);
        CFlamingoNXtArLight FlamingoNXtArLight = null == ud ? null : ud.FlamingoNXtArLight;
        // The attribute user data is optional. A null here does not stop the command: without a
        // default circle the direction getter starts from (0, 0, -1), and no old values are
        // copied.
        CFlamingoNXtLightOnUserData onud = null == parent ? null : CFlamingoNXtLightOnUserData.GetAttributeUserData(parent);
        if (null == parent || parent.IsDeleted())
        {
            RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("This command can only be run by the light browser\n", 86));
        }
        else if (null == ud)
        {
            RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Selected light is missing required user data\n", 87));
        }
        else if (null == FlamingoNXtArLight)
        {
            RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Selected light user data is missing light definition\n", 88));
        }
        else if (null != parent && parent.IsReference())
        {
            RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Can not modify reference objects\n", 89));
        }
        else
        {
          OnBoundingBox bbox = new OnBoundingBox();
          // The box center becomes the base point that the direction is measured from, so a failed
          // box ends the command with cancel.
          if (!parent.GetTightBoundingBox(ref bbox))
          {
              RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Error computing light object centroid\n", 90));
          }
          else
          {
            // Compute default direction vector and initial points
            On3dPointArray DefaultPoints = null;
            OnCircle DefaultCircle = null;
            // The circle may come back null. That switches the direction getter to a plain line
            // preview and skips the beam step below.
            FlamingoNXtLightTaggedObjectDisplayConduit.GetLightPoints(parent, FlamingoNXtArLight, onud, out DefaultPoints, out DefaultCircle);

            CGetSpotOrDiffuseDirection gp = new CGetSpotOrDiffuseDirection(onud, bbox, DefaultPoints, DefaultCircle);
            if (null != gp)
            {
              // The return value is not used here; the result is read back through CommandResult
              // on the next lines.
              gp.GetDirection();
              double dDegree = 0.0;

              rc = gp.CommandResult();
              if (gp.CommandResult() == IRhinoCommand.result.success)
              {
                // Only a spot light with a circle from GetLightPoints goes on to the
                // beam-angle step. Every other light changes direction only.
                if (null != DefaultCircle && CFlamingoNXtArLight.kSpot == FlamingoNXtArLight.Distribution)
                {
                  // Align circle to light direction
                  DefaultCircle = new OnCircle(new OnPlane(DefaultPoints[0] + gp.Direction, gp.Direction), DefaultCircle.radius);

                  // Enable Cone angle point selection in a spot light
                  dDegree = FlamingoNXtArLight.Beam;

                  // Default center of spot cone
                  On3dPoint center_point = gp.BasePoint();
                  // gp.BasePoint() is the bounding-box center, so the cone apex sits there while
                  // the re-aimed circle lies at DefaultPoints[0] plus the direction. Picking is
                  // then held to that circle's plane.
                  CGetSpotCircle gpSpot = new CGetSpotCircle(center_point, DefaultCircle, ud, onud);
                  if (null == gpSpot)
                      rc = IRhinoCommand.result.cancel;
                  else
                  {
                    // Any result other than success, such as a cancel, is passed straight through
                    // as rc and nothing is written.
                    rc = gpSpot.GetBeamAngle();
                    if (rc == IRhinoCommand.result.success)
                    {
                      dDegree = gpSpot.BeamAngle;
                      // Angles outside the open range (0, 180) degrees, held in radians, fail the
                      // whole command, and nothing is written back.
                      if (dDegree <= 0 || dDegree >= Util.DegreeToRadian(180))
                          rc = IRhinoCommand.result.failure;
                    }
                  }
                }
                // For a light that is not a spot, rc is still the direction result, so success
                // goes straight to writing. dDegree stays 0 there, so the beam is left unchanged.
                if (IRhinoCommand.result.success == rc)
                {
                  MRhinoObjectAttributes pAttrib = new MRhinoObjectAttributes(parent.Attributes());
                  if (null != pAttrib)
                  {
                    // The new attribute data first receives the old values so that only the
                    // direction changes. When the object had none, the other fields keep their
                    // defaults.
                    CFlamingoNXtLightOnUserData attrib = new CFlamingoNXtLightOnUserData();
                    if (null != attrib)
                    {
                      // Copy old attributes
                      if (null != onud)
                      {
                        attrib.CopyFrom(onud);
                      }

                      // Set new direction
                      attrib.m_direction = gp.Direction;

                      // Attach user data
                      CFlamingoNXtLightOnUserData.AttachAttributeUserData(parent, attrib);

                      // Modify beam
                      if (0 < dDegree)
                      {
                        // The change goes into a duplicate, which is then attached, rather than
                        // into ud itself. Beam is a float, so the radian value is narrowed by the
                        // cast.
                        CFlamingoNXtLightUserData FlamingoNXtLightUserData = ud.Duplicate();
                        if (null != FlamingoNXtLightUserData)
                        {
                          FlamingoNXtLightUserData.FlamingoNXtArLight.Beam = (float)dDegree;
                          Util.AttachUserData(new MRhinoObjRef(parent), FlamingoNXtLightUserData);
                        }
                      }
                      context.m_doc.Regen();
                    }
                  }
                }
              }
            }
          }
        }
      }
      // Cleared on every path, including failures and a null document, so the next run needs a
      // fresh serial number.
      m_object_serial_number = 0;
      return rc;
    }

    /// <summary>
    /// Object getter filter that accepts only objects for which Util.GetLightUserData finds light
    /// user data.
    /// </summary>
    private class CFlamingonXtRhinoGetLightObject : MIROZO.Rhino.MRhinoGetObject
    {
        public override bool CustomGeometryFilter(IRhinoObject rh_object, MIROZO.OpenNURBS.IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
        {
            return (null != rh_object && FlamingoNXtNet.Util.GetLightUserData(rh_object) != null);
        }
    }


    /// <summary>
    /// Point getter for the light's aim. The base point is the bounding-box center, and the picked
    /// or default point is stored in m_ptDirection, so Direction is the vector from the center to
    /// that point.
    /// </summary>
    class CGetSpotOrDiffuseDirection : MIROZO.Rhino.MRhinoGetPoint
    {
      CFlamingoNXtLightOnUserData m_onud;
      On3dPoint m_ptDefaultDirection;
      On3dPoint m_ptDirection;
      OnCircle m_OnDefaultCircle;
      On3dPointArray m_DefaultPoints;
      /// <summary>
      /// Length that a picked direction is scaled to. It is the distance from the box center to the
      /// default circle's center or, without a circle or when that distance is zero, the length of
      /// the default vector.
      /// </summary>
      double m_nVLen;

      /// <summary>
      /// Recomputed on each read from the current base point, so it reflects the last GetDirection
      /// result.
      /// </summary>
      public On3dVector Direction
      {
        get
        {
          IOn3dPoint pt = BasePoint();
          return (m_ptDirection - pt);
        }
      }

      public CGetSpotOrDiffuseDirection(CFlamingoNXtLightOnUserData onud, OnBoundingBox bbox, On3dPointArray default_points, OnCircle default_circle)
      {
        m_onud = onud;
        m_OnDefaultCircle = default_circle;
        m_DefaultPoints = default_points;

        SetBasePoint(bbox.Center());

        if (null!=m_OnDefaultCircle)
			{
				m_nVLen = (new On3dPoint(m_OnDefaultCircle.Center()) - BasePoint()).Length();
			}

        On3dVector v = null;
        if (null!=m_OnDefaultCircle)
        {
          v = new On3dPoint(m_OnDefaultCircle.Center()) - bbox.Center();
        }
        else
        {
      	  // Without a circle, the default aim is the stored direction, or straight down when there
      	  // is no attribute data, scaled to the box diagonal. Example: a 2 by 2 by 1 box has
      	  // diagonal 3, so the default point is 3 units below the center.
      	  if (null == onud)
		    v = new On3dVector(0, 0, -1);
	      else
			v = new On3dVector(onud.m_direction);

			v.Unitize();
			v *= (bbox.Diagonal().Length());
        }

	    // Without a circle, m_nVLen is still its default of 0 and takes v's length. If a circle is
	    // centered on the box center, v is zero too and m_nVLen stays 0, so GetDirection keeps
	    // picked points unscaled.
	    if (m_nVLen <= 0)
			m_nVLen = v.Length();
	      
		m_ptDefaultDirection = bbox.Center() + v;
		m_ptDirection = new On3dPoint(m_ptDefaultDirection);

        // Enter is accepted and leads to the default aim in GetDirection.
        AcceptNothing(true);
        DrawLineFromPoint(bbox.Center(), false);
      }

      public IRhinoCommand.result GetDirection()
      {
        SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Light direction", 91));
        GetPoint();
        if (CommandResult() == IRhinoCommand.result.success) 
        {
            // A picked point only supplies a direction; its distance is replaced by m_nVLen.
            // Example: base (0,0,0), m_nVLen 5, pick (0,6,8) gives unit (0,0.6,0.8) and stored
            // point (0,3,4).
            switch (GetResult())
            {
            case IRhinoGet.result.nothing:
            case IRhinoGet.result.@string:
                m_ptDirection = new On3dPoint(m_ptDefaultDirection);
                break;
            case IRhinoGet.result.point:
                {
                    if (m_nVLen > 0)
                    {
                        On3dVector v = Point() - BasePoint();
                        v.Unitize();
                        m_ptDirection = BasePoint() + v * m_nVLen;
                    }
                    else
                        m_ptDirection = new On3dPoint(Point());
                }
                break;
            }
        }

        return CommandResult();
      }

      /// <summary>
      /// Draws the fixed default preview in the tracking color. With a circle it also draws a
      /// circle that follows the cursor, centered m_nVLen from the base point toward the cursor and
      /// facing that way, joined to the base point by four lines at quarter turns.
      /// </summary>
      public override void DynamicDraw(IntPtr hdc, MRhinoViewport viewport, IOn3dPoint pt)
      {
        base.DynamicDraw(hdc, viewport, pt);
        MRhinoDisplayPipeline displayPipeline = viewport.DisplayPipeline();
        if (null!=displayPipeline)
        {
            displayPipeline.PushObjectColor((uint)(RhUtil.RhinoApp().AppSettings().TrackingColor()));
        }

        if (null==m_OnDefaultCircle)
          viewport.DrawLine(BasePoint(), m_ptDefaultDirection);
        else
        {
          // Draw circle 
          viewport.DrawCircle(m_OnDefaultCircle);

          // Lines run from the first default point to each of the others, so the loop starts at
          // index 1.
          if (null!=m_DefaultPoints)
			  for (int i = 1 ; i < m_DefaultPoints.Count(); i++)
				viewport.DrawLine(m_DefaultPoints[0], m_DefaultPoints[i]);
        }

        // Push and pop use the same null check, so they stay paired.
        if (null != displayPipeline)
        {
          displayPipeline.PopObjectColor();
        }

        if (null!=m_OnDefaultCircle)
        {
          // Angle from light to dynamic cursor position
          On3dVector v = new On3dPoint(pt) - BasePoint();
          v.Unitize();
          On3dPoint ptDynamicCenter = BasePoint() + v * m_nVLen;
          OnPlane DynamicPlane = new OnPlane(ptDynamicCenter, v);
          viewport.DrawCircle(new OnCircle(DynamicPlane, m_OnDefaultCircle.radius));

          // Draw lines
          v = DynamicPlane.xaxis; v.Unitize(); v  *= m_OnDefaultCircle.radius;
          for (int i = 0; i < 4; i++, v.Rotate(OnUtil.On_PI * 0.5, DynamicPlane.Normal()))
             viewport.DrawLine(BasePoint(), ptDynamicCenter + v);
        }
      }
    }

    /// <summary>
    /// Point getter for the spot beam angle, with picking held to the default circle's plane. The
    /// angle can be typed in degrees or picked, and BeamAngle holds radians in both cases.
    /// </summary>
    class CGetSpotCircle : MIROZO.Rhino.MRhinoGetPoint
    {
      /// <summary>
      /// Starts at the light's Beam, or at 90 degrees in radians, so Enter returns that value.
      /// </summary>
      double m_BeamAngle;
      OnCircle m_DefaultCircle;
      CFlamingoNXtLightOnUserData m_onud;
      CFlamingoNXtLightUserData m_ud;

      public double BeamAngle
      {
        get { return m_BeamAngle; }
      }

      public IRhinoCommand.result GetBeamAngle()
      {
        bool bRepeat = true;
        while (bRepeat)
        {
          double dAngle;
          GetPoint();
          if (CommandResult() != IRhinoCommand.result.success)
              return CommandResult();

          switch (GetResult())
          {
          case IRhinoGet.result.nothing:
          case IRhinoGet.result.@string:
              // The constructor always leaves m_BeamAngle above zero, so Enter or text ends the
              // loop and keeps that start value.
              bRepeat = (BeamAngle <= 0);
              break;
          case IRhinoGet.result.number:
              // Typed values are checked in degrees and then converted. Out-of-range input prints
              // a message, and continue prompts again. Example: typing 30 stores about 0.5236
              // radians.
              if (Number() <= 0.0)
              {
                  RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Beam angle must be greater than 0.0\n", 92));
                  continue;
              }
              else if (Number() >= 180)
              {
                  RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Beam angle must be less than 180.0\n", 93));
                  continue;
              }

              m_BeamAngle = Util.DegreeToRadian(Number());
              bRepeat = false;
              break;
          case IRhinoGet.result.point:
              // The angle between the axis and the line to the point is a half-angle, so it is
              // doubled to give the full cone angle. It is already in radians, so it is compared
              // with 180 degrees in radians and stored without conversion, unlike the typed number.
              dAngle = Util.ON_3dVectorAngle(m_DefaultCircle.Normal(), Point() - BasePoint()) * 2.0;
              // Example: a point 20 degrees off the circle's normal, seen from the base point,
              // gives a 40 degree beam, about 0.698 radians.
              if (dAngle <= 0.0)
              {
                  RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Beam angle must be greater than 0.0\n", 94));
                  continue;
              }
              else if (dAngle >= Util.DegreeToRadian(180.0))
              {
                  RhUtil.RhinoApp().Print(Rhino.UI.Localize.MIROZOLocalizeString("Beam angle must be less than 180.0\n", 95));
                  continue;
              }

              m_BeamAngle = dAngle;
              bRepeat = false;
              break;
          }
        }
        return CommandResult();
      }

      public CGetSpotCircle(On3dPoint ptFrom, OnCircle default_circle, CFlamingoNXtLightUserData ud, CFlamingoNXtLightOnUserData onud)
      {
        m_DefaultCircle = default_circle;
        m_ud = ud;
        m_onud = onud;

        SetCommandPrompt(Rhino.UI.Localize.MIROZOLocalizeString("Beam angle", 96));

        SetBasePoint(ptFrom);
        DrawLineFromPoint(ptFrom, true);

        CFlamingoNXtArLight FlamingoNXtArLight = null == ud ? null : ud.FlamingoNXtArLight;
        if (null != FlamingoNXtArLight)
        {
          // The default number and string both show the beam in degrees, while m_BeamAngle keeps
          // radians.
          SetDefaultNumber(Util.RadianToDegree(FlamingoNXtArLight.Beam));
          this.m_BeamAngle = FlamingoNXtArLight.Beam;

          //Command line may not always update default = change to standard string
          SetDefaultString(Util.RadianToDegree(FlamingoNXtArLight.Beam).ToString());
        }

        // With no usable beam, 90 degrees, in radians like the light's Beam, is used as the start
        // value, so Enter alone does not repeat.
        if (m_BeamAngle <= 0.0)
            m_BeamAngle = Util.DegreeToRadian(90.0);

        // Constrain point to the plane of the default circle
        Constrain(m_DefaultCircle.plane);
        // Enter is accepted only when the light has a definition; without one the user must type
        // or pick a value.
        AcceptNothing(null != FlamingoNXtArLight);
        AcceptNumber(true);
      }

      /// <summary>
      /// Draws the default circle with four lines from the base point. It then cuts the line from
      /// the base point through the cursor with the circle's plane and uses the distance from that
      /// cut to the circle center as the radius of a second circle in the same plane, with its own
      /// four lines.
      /// </summary>
      public override void DynamicDraw(IntPtr hdc, MRhinoViewport viewport, IOn3dPoint pt)
      {
        base.DynamicDraw(hdc, viewport, pt);

        // Display solved circle
        if (null!=m_DefaultCircle)
        {
            MRhinoDisplayPipeline displayPipeline = viewport.DisplayPipeline();
            if (null!=displayPipeline)
            {
                displayPipeline.PushObjectColor((uint)(RhUtil.RhinoApp().AppSettings().TrackingColor()));
            }

            viewport.DrawCircle(m_DefaultCircle);
            On3dVector v = m_DefaultCircle.plane.xaxis * m_DefaultCircle.radius;
            On3dPoint pt_center = new On3dPoint(m_DefaultCircle.Center());
            for (int i = 0; i < 4; i++)
            {
              viewport.DrawLine(BasePoint(), pt_center + v);
              v.Rotate(OnUtil.On_PI * 0.5, m_DefaultCircle.Normal());
            }

            if (null != displayPipeline)
            {
                displayPipeline.PopObjectColor();
            }

            OnLine cutter = new OnLine(BasePoint(), pt);
            double dPara = 0.0;
            // When there is no intersection, such as a line parallel to the plane, no second
            // circle is drawn. A zero radius is skipped as well.
            if (OnUtil.ON_Intersect(cutter, m_DefaultCircle.plane, ref dPara))
            {
                On3dPoint pt_view = m_DefaultCircle.plane.ClosestPointTo(cutter.PointAt(dPara));
                v = pt_center - pt_view;
                if (v.Length() > 0)
                {
                    OnCircle circle = new OnCircle(m_DefaultCircle.plane, v.Length());
                    viewport.DrawCircle(circle);
                    v = circle.plane.xaxis;
                    v.Unitize();
                    v *= circle.radius;
                    for (int i = 0; i < 4; i++)
                    {
                        viewport.DrawLine(BasePoint(), pt_center + v);
                        v.Rotate(OnUtil.On_PI * 0.5, m_DefaultCircle.Normal());
                    }
                }
            }
        }
      }
    }
  }
}
