/*
 * Attaches an image decal to render-meshable objects, or edits an existing one, and stores each
 * object's decals as a list in its attribute user data. SetObjectsToEdit can preload static fields
 * with objects, a decal and two flags; FlamingoRunCommand reads and resets them, and prompts for
 * objects only when no objects were preloaded. A new decal gets an image file, which is copied to
 * 24-bit RGB when its depth is lower. It then gets its properties from a dialog, an initial
 * placement by point picking and interactive frame editing. Finally each object's user data is
 * duplicated, updated and attached again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

using FlamingoNXtSDK;
using ArNxtToolkit;

namespace FlamingoNXtNet.Commands
{
    public class CommandFlamingoNXtDecal : FlamingoCommand
  {
    public CommandFlamingoNXtDecal() : base(false,true) { }
    public override Guid CommandUUID()
    {
      return new Guid("{915B0D8A-26C5-4c0f-9DCD-3C48BC964507}");
    }
    public override string EnglishCommandName() { return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtDecal"); }

    /// <summary>
    /// When non-null, the run uses these objects instead of prompting and empties the list before
    /// continuing.
    /// </summary>
    protected static List<FlamingoNXtEditObject> m_EditObjectList = null;
    /// <summary>
    /// Read and reset to null at the start of every run, so a preloaded decal applies to one run
    /// only.
    /// </summary>
    protected static FlamingoNXtArDecal m_EditDecal = null;
    /// <summary>
    /// Both flags are put back to true at the start of each run; false skips the property dialog or
    /// the placement editing step for that one run.
    /// </summary>
    protected static bool m_bEditProperties = true;
    protected static bool m_bEditPlacement = true;

    /// <summary>
    /// A null list resets all four fields to their defaults, whatever the other arguments are.
    /// Otherwise a new list is built from the given one, so later adds or removes on the caller's
    /// list don't reach it.
    /// </summary>
    internal static void SetObjectsToEdit(List<FlamingoNXtEditObject> edit_object_list, FlamingoNXtArDecal decal, bool bEditProperties, bool bEditPlacement)
    {
      if (null == edit_object_list)
      {
        m_EditObjectList = null;
        m_EditDecal = null;
        m_bEditProperties = true;
        m_bEditPlacement = true;
      }
      else
      {
        m_EditObjectList = new List<FlamingoNXtEditObject>(edit_object_list);
        m_EditDecal = decal;
        m_bEditProperties = bEditProperties;
        m_bEditPlacement = bEditPlacement;
      }
    }

    // Helper class for defining filters while getting objects
    internal class GetDecalObject : MRhinoGetObject
    {
      /// <summary>
      /// Accepts an object only if the base filter accepts it and it can produce a render mesh.
      /// Objects that fail only the mesh test print a message; objects the base filter rejects
      /// print nothing.
      /// </summary>
      public override bool CustomGeometryFilter(IRhinoObject rh_object, IOnGeometry geometry, OnCOMPONENT_INDEX component_index)
      {
        if (base.CustomGeometryFilter(rh_object, geometry, component_index))
        {
          if (rh_object.IsMeshable(IOn.mesh_type.render_mesh))
            return true;

          RhUtil.RhinoApp().Print(UI.Localization.LocalizeString ("Object is not render meshable\n",29));
        }

        return false;
      }
    };
    public override result FlamingoRunCommand(IRhinoCommandContext context)
    {
      // The request is copied into locals and the statics are reset at once, so a cancelled or
      // failed run does not pass them on to the next invocation.
      bool edit_properties = m_bEditProperties;
      bool edit_placement = m_bEditPlacement;

      FlamingoNXtArDecal edit_decal = m_EditDecal;
      m_bEditProperties = true;
      m_bEditPlacement = true;
      m_EditDecal = null;

      // The user data of the first object that already has decal data; when no decal is preloaded,
      // its first decal seeds the one being edited.
      CFlamingoNXtDecalOnUserData add_decal_ud = null;

      List<IRhinoObject> rhino_objects = new List<IRhinoObject>();

      if (m_EditObjectList != null)
      {
        foreach (FlamingoNXtEditObject eo in m_EditObjectList)
        {
          // Edit objects that no longer resolve to an object in this document are skipped.
          IRhinoObject rhino_object = eo.RhinoObject(context.m_doc);
          if (rhino_object != null)
          {
            rhino_objects.Add(rhino_object);
            if (edit_decal != null && add_decal_ud == null)
              add_decal_ud = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rhino_object);
          }
        }
        m_EditObjectList.Clear();
        m_EditObjectList = null;
      }
      else
      {
        GetDecalObject go = new GetDecalObject();
        go.SetCommandPrompt(UI.Localization.LocalizeString("Select object to attach decal to",30));

        // Requires at least one object; a maximum of 0 leaves the upper count open.
        go.GetObjects(1, 0);
        if (go.CommandResult() != result.success)
          return go.CommandResult();

        for (int i = 0; i < go.ObjectCount(); i++)
        {
          MRhinoObjRef ref_object = go.Object(i);
          if (null == ref_object)
            continue;

          IRhinoObject rhino_object = ref_object.Object();
          if (null == rhino_object)
            continue;

          rhino_objects.Add(rhino_object);

          // Only the first picked object that carries decal user data is remembered.
          if (null == add_decal_ud)
            add_decal_ud = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rhino_object);
        }
      }

      // Fails when no passed or picked object could be resolved.
      if (rhino_objects.Count < 1)
        return result.failure;

      // add_decal means an image file must be chosen; create_decal means the decal is new and
      // needs its initial placement.
      bool add_decal = true;
      bool create_decal = true;

      FlamingoNXtArDecal new_decal = new FlamingoNXtArDecal();
      FlamingoNXtArDecal original_decal = new FlamingoNXtArDecal();

      if (null == new_decal || null == original_decal)
        return result.failure;

      // For example, editing a decal whose Name is set skips both the file dialog and the initial
      // placement. An empty Name still forces choosing an image, but placement is only edited, not
      // created again.
      if (null != edit_decal)
      {
        new_decal.CopyFrom(edit_decal);
        add_decal = string.IsNullOrEmpty(new_decal.Name);
        create_decal = false;
      }
      else if (null != add_decal_ud)
      {
        // Seeding from the object's first decal turns the run into an edit of that decal, so the
        // final step overwrites it wherever it matches.
        if (add_decal_ud.Decals.Count > 0 && null != add_decal_ud.Decals[0])
        {
          new_decal.FlamingoCopyFrom(add_decal_ud.Decals[0]);
          create_decal = false;
          add_decal = string.IsNullOrEmpty(new_decal.Name);
        }
      }

      // A snapshot taken before the dialog and placement change anything; it is later used to find
      // the decal to overwrite in each object's list.
      original_decal.CopyFrom(new_decal);

      // Open Image Edit Dialog
      if (add_decal)
      {
        string name = "";
        // Cancelling the file dialog cancels the whole command.
        if (false == Util.GetBitmapOpenFileDialog(null, ref name, context.IsInteractive()))
        {
          return result.cancel;
        }

        // The decal is first loaded from the chosen file; it is loaded again below if a converted
        // copy takes the file's place.
        if (false == new_decal.Init(name))
        {
          RhUtil.RhinoApp().Print (string.Format (UI.Localization.LocalizeString("Error loading decal file: \"{0}\"\n",31),
                                                 name));
          return result.failure;
        }

        // make sure the texture is at least 24 bit RGB.
        Bitmap bitmap = null;
        try
        {
          // Image.FromFile keeps the file open until the bitmap is disposed, which happens after
          // this try block.
          bitmap = (Image.FromFile(name) as Bitmap);
          if (null != bitmap)
          {
            // convert anything that's not format width 24 and above
            int pixelSize = Image.GetPixelFormatSize(bitmap.PixelFormat);
            // For example, an 8 bpp indexed image gives 8 and is redrawn into a new 24 bpp RGB
            // bitmap, while 24 and 32 bpp images are used unchanged.
            if (pixelSize < 24)
            {
              Bitmap newBitmap = new Bitmap(bitmap.Width, bitmap.Height,PixelFormat.Format24bppRgb);
              if (null != newBitmap)
              {
                Graphics newBitmapGraphics = Graphics.FromImage(newBitmap);
                if (null != newBitmapGraphics)
                {
                  Rectangle imageRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                  newBitmapGraphics.DrawImage(bitmap, imageRectangle, imageRectangle, GraphicsUnit.Pixel);
                  newBitmapGraphics.Dispose();
                  newBitmapGraphics = null;

                  string suffix = UI.Localization.LocalizeString ("_ConvertedByFlamingo",1275);
                  // A GIF holds at most 256 colours, so the copy of a GIF is written as a PNG;
                  // other images keep their format.
                  bool gif = ImageFormat.Gif.Equals(bitmap.RawFormat);
                  ImageFormat format = gif ? ImageFormat.Png : bitmap.RawFormat;
                  string extension = gif ? ".png" : Path.GetExtension(name);
                  // For example, folder/logo.gif becomes folder/logo followed by the localized
                  // suffix and .png in the same folder.
                  string newname = Path.GetDirectoryName(name) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(name) + suffix + extension;
                  // An existing converted copy is reused without being overwritten, so repeated
                  // runs on the same source share one file.
                  if (File.Exists(newname))
                  {
                    name = newname;
                  }
                  else
                  {
                    // attempt to write out converted bitmap
                    try
                    {
                      // If saving next to the source throws, the copy is written to a nested
                      // folder under the common application data folder.
                      newBitmap.Save(newname, format);
                      name = newname;
                    }
                    catch
                    {
                      // we couldn't write out the new bitmap, so lets save it to someplace else.
                      try
                      {
                        // Each folder level is created when missing. Any exception falls into the
                        // empty catch, and name then still points at the original low-depth image,
                        // which is used unchanged.
                        string bitmapFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                        bitmapFolder += Path.DirectorySeparatorChar + "TelteRa";
                        if (false == Directory.Exists(bitmapFolder))
                        {
                          Directory.CreateDirectory(bitmapFolder);
                        }
                        bitmapFolder += Path.DirectorySeparatorChar + "Flamingo nXt";
                        if (false == Directory.Exists(bitmapFolder))
                        {
                          Directory.CreateDirectory(bitmapFolder);
                        }
                        bitmapFolder += Path.DirectorySeparatorChar + "Bitmaps";
                        if (false == Directory.Exists(bitmapFolder))
                        {
                          Directory.CreateDirectory(bitmapFolder);
                        }
                        // name still holds the source path here, so the fallback copy keeps the
                        // source's base name.
                        newname = bitmapFolder + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(name) + suffix + extension;
                        newBitmap.Save(newname, format);
                        name = newname;
                      }
                      catch
                      {
                      }
                    }
                  }
                }
                newBitmap.Dispose();
                newBitmap = null;
              }
            }
          }
        }
        catch
        {
        }

        // Disposing the source bitmap releases the file handle held since FromFile.
        if (null != bitmap)
        {
          bitmap.Dispose();
          bitmap = null;
        }

        // The decal is reloaded from name when its Name differs from it, ignoring case, for
        // example after a converted copy took the source's place.
        if (string.Compare(new_decal.Name, name, true) != 0)
        {
          if (false == new_decal.Init(name))
          {
            RhUtil.RhinoApp().Print(string.Format(UI.Localization.LocalizeString("Error loading decal file: \"{0}\"\n",1276),
                                                 name));
            return result.failure;
          }
        }
      }

      if (edit_properties)
      {
        // The dialog works on the decal through a local MArDecal passed by ref; the result is read
        // back from dlg.Decal.
        MArDecal form_decal = new_decal;
        FlamingoNXtDecalForm dlg = new FlamingoNXtDecalForm(ref form_decal, create_decal);
        // Without interaction, the properties come from the command line instead of the dialog;
        // any result other than OK cancels the command.
        DialogResult dr = context.IsInteractive() ? dlg.ShowDialog(RhUtil.RhinoApp().MainWnd()) : dlg.GetFromCommandLine();
        if (dr != DialogResult.OK)
          return result.cancel;
        new_decal.CopyFrom(dlg.Decal);
      }

      result rc = result.failure;

      // Initial placement by point picking runs only for new decals. A cancel or failure returns
      // before anything is attached.
      if (create_decal)
      {
        switch ((FlamingoNXtArDecal.kMapping)new_decal.Projection)
        {
          case FlamingoNXtArDecal.kMapping.FLM_CYLINDRICAL:
            // Cylindrical mapping uses the shared sphere-or-cylinder placer with the sphere flag
            // off; spherical mapping is refused in both switches.
            rc = PlaceSphereOrCylindrical(ref new_decal,false);
            break;

          case FlamingoNXtArDecal.kMapping.FLM_SPHERICAL:
            RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Spherical mapping is not supported yet\n",
                                    32));
            if (context.IsInteractive())
              MessageBox.Show(RhUtil.RhinoApp().MainWnd(),UI.Localization.LocalizeString("Spherical mapping is not supported yet\n",
                                                                                      33),
                                        UI.Localization.LocalizeString("Place Spherical Decal", 34),
                                        MessageBoxButtons.OK,MessageBoxIcon.Asterisk);

            rc = result.cancel;
            break;

          case FlamingoNXtArDecal.kMapping.FLM_PLANAR:
            rc = PlacePlanar(ref new_decal);
            break;

          case FlamingoNXtArDecal.kMapping.FLM_INVALID_MAPPING:
            // A decal with no valid mapping needs no placement and counts as success.
            rc = result.success;
            break;

          default:
            RhUtil.RhinoApp().Print("Invalid mapping type\n");
            return result.failure;
        }

        if (rc != result.success)
          return rc;
      }

      // Frame editing runs for every new decal and for edits where placement editing is allowed.
      if (create_decal || edit_placement)
      {
        switch ((FlamingoNXtArDecal.kMapping)new_decal.Projection)
        {
          case FlamingoNXtArDecal.kMapping.FLM_CYLINDRICAL:
            rc = EditCylinder(ref new_decal);
            break;

          case FlamingoNXtArDecal.kMapping.FLM_SPHERICAL:
            RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Spherical mapping is not supported yet\n",
                                                                    35));
            if (context.IsInteractive())
              MessageBox.Show(RhUtil.RhinoApp().MainWnd(),UI.Localization.LocalizeString("Spherical mapping is not supported yet\n",
                                                                                      36),
                                        UI.Localization.LocalizeString("Place Spherical Decal",
                                        37),MessageBoxButtons.OK,MessageBoxIcon.Asterisk);

            rc = result.cancel;
            break;

          case FlamingoNXtArDecal.kMapping.FLM_PLANAR:
            rc = EditPlanar(ref new_decal);
            break;

          case FlamingoNXtArDecal.kMapping.FLM_INVALID_MAPPING:
            rc = result.success;
            break;

          default:
            RhUtil.RhinoApp().Print("Invalid mapping type\n");
            return result.failure;
        }

        if (rc != result.success)
          return rc;
      }

      // Holds only the new decal, and becomes the whole decal data for objects that have none yet.
      CFlamingoNXtDecalOnUserData new_ud = new CFlamingoNXtDecalOnUserData();
      if (null == new_ud)
        return result.failure;

      new_ud.Decals.Add(new_decal);

      bool rc_success = false;

      foreach (IRhinoObject rhino_object in rhino_objects)
      {
        if (null == rhino_object)
          continue;

        // Existing data is duplicated before it changes. The decal matching the pre-edit snapshot
        // is overwritten, or, without a match, a separate copy of the new decal is appended.
        CFlamingoNXtDecalOnUserData dud = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rhino_object);
        if (null == dud)
        {
          dud = new_ud.Duplicate();
        }
        else
        {
          dud = dud.Duplicate();
          if (null != dud)
          {
            FlamingoNXtArDecal found_match = dud.FindMachingDecal(original_decal);
            if (null == found_match)
              dud.Decals.Add(new FlamingoNXtArDecal(new_decal));
            else
              found_match.CopyFrom(new_decal);
          }
        }

        if (null == dud)
          continue;

        // The command succeeds if attaching worked on at least one object; objects that fail are
        // skipped without a message.
        if (FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData(rhino_object, dud))
          rc_success = true;
      }

      if (rc_success)
      {
        // The active document's material flags are set only after at least one attach succeeded.
        CFlamingoNXtArDoc doc = Util.ActiveDoc();
        if (null != doc)
          doc.ModifiedFlags.SetMaterialFlags(true);
        return result.success;
      }

      RhUtil.RhinoApp().Print(UI.Localization.LocalizeString ("Unable to attach decal user data to object\n",
                                                              38));
      return result.failure;
    }

    /// <summary>
    /// Asks for a centre, then hands it to a radius helper with the world X, Y and Z axes. The
    /// helper's start vector length becomes the radius, and its start, end and up vectors orient
    /// the projection.
    /// </summary>
    private result PlaceSphereOrCylindrical(ref FlamingoNXtArDecal decal, bool bDrawSphere)
    {
      MRhinoGetPoint sp_center_gp = new MRhinoGetPoint();
      sp_center_gp.SetCommandPrompt(UI.Localization.LocalizeString("Location",39));
      sp_center_gp.GetPoint();
      if (sp_center_gp.CommandResult() != result.success)
        return sp_center_gp.CommandResult();

      On3dPoint sp_center = new On3dPoint(sp_center_gp.Point());
      CPlaceCylinderDecalRadiusGetPoint radius_gp = new CPlaceCylinderDecalRadiusGetPoint();

      result rc = radius_gp.GetRadius(sp_center, OnUtil.On_xaxis, OnUtil.On_yaxis, OnUtil.On_zaxis,ref decal);
      if (rc != result.success)
        return rc;

      if (bDrawSphere)
      {
        decal.SetSpherical(sp_center, radius_gp.vStart, radius_gp.vEnd, radius_gp.vStart.Length(), radius_gp.vUp);
      }
      else
      {
        decal.SetCylinder(sp_center, radius_gp.vStart, radius_gp.vEnd, radius_gp.vStart.Length(), radius_gp.vUp);
      }
      return result.success;
    }

    /// <summary>
    /// Picks an origin and a width point, then asks for a height, suggesting one that keeps the
    /// image's aspect ratio. The planar frame is built from the origin, the width vector and the
    /// height vector.
    /// </summary>
    private result PlacePlanar(ref FlamingoNXtArDecal decal)
    {
      // Get start point
      MRhinoGetPoint start_gp = new MRhinoGetPoint();
      start_gp.SetCommandPrompt(UI.Localization.LocalizeString("Location",40));
      start_gp.GetPoint();

      if (start_gp.CommandResult() != result.success)
        return start_gp.CommandResult();

      // Get width point
      MRhinoGetPoint width_gp = new MRhinoGetPoint();
      width_gp.SetCommandPrompt(UI.Localization.LocalizeString("Width",41));
      width_gp.SetBasePoint(start_gp.Point());
      width_gp.DrawLineFromPoint(start_gp.Point(), true);
      width_gp.GetPoint();

      if (width_gp.CommandResult() != result.success)
        return width_gp.CommandResult();

      On3dPoint start = new On3dPoint(start_gp.Point());
      On3dVector tangent = new On3dVector(width_gp.Point() - start);

      // Coincident points, or a span no longer than the square root of machine epsilon, give no
      // usable width direction.
      if (!tangent.IsValid() || tangent.Length() <= OnUtil.On_SQRT_EPSILON)
      {
        RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Invalid width point\n",42));
        return result.failure;
      }

      double width = tangent.Length();
      // For example, a 400 by 200 image with a picked width of 10 gives 10 * (200 / 400) = 5. The
      // float cast keeps the ratio fractional.
      double pheight = width * ((float)decal.Height / decal.Width); // match it with the original's image proportion

      // Get height point
      FlamingoNXtGetPlanarDecalHeight height_gp = new FlamingoNXtGetPlanarDecalHeight();
      height_gp.GetHeight(start, tangent, pheight, decal.MapName);

      if (height_gp.CommandResult() != result.success)
        return height_gp.CommandResult();

      On3dVector height = new On3dVector(height_gp.Height);
      if (null == height || !height.IsValid())
      {
        RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Error computing height\n",43));
        return result.failure;
      }

      decal.SetPlanarFrame(start, tangent, height);
      return result.success;
    }

    /// <summary>
    /// The planar frame is edited interactively, and the helper's result is returned unchanged.
    /// </summary>
    private result EditPlanar(ref FlamingoNXtArDecal src_decal)
    {
      FlamingoNXtEditPlanarDecalFrame epdf = new FlamingoNXtEditPlanarDecalFrame();
      return epdf.Edit(ref src_decal);
    }

    /// <summary>
    /// The cylinder frame is edited interactively, and the helper's result is returned unchanged.
    /// </summary>
    private result EditCylinder(ref FlamingoNXtArDecal src_decal)
    {
      FlamingoNXtEditCylinderDecalFrame edf = new FlamingoNXtEditCylinderDecalFrame();
      return edf.Edit(ref src_decal);
    }
  }
}
