/*
 * Deletes a decal from, or moves it one place up or down in, the decal list stored in each given
 * object's user data. The command acts only on a request preloaded through SetObjectsToEdit. Each
 * run takes the objects, decal and mode, resets the static fields at once, and fails with a
 * message when the decal or objects are missing. For each object it finds the matching decal,
 * changes a duplicate of the user data and attaches that duplicate again. Deleting an object's
 * only decal removes its decal user data entirely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

using FlamingoNXtSDK;
using ArNxtToolkit;

namespace FlamingoNXtNet.Commands
{
  public class CommandFlamingoNXtDecalModifyList : FlamingoTestCommand
  {
    public CommandFlamingoNXtDecalModifyList() : base(false,true) { } 
    public override Guid CommandUUID()
    {
      return new Guid("{A3170B13-9DD2-4679-9BBF-820489171864}");
    }
    public override string EnglishCommandName() { return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtDecalModifyList"); }

    /// <summary>
    /// The position of a decal in the list is its order. kInvalid is the reset state, and with it a
    /// run attaches nothing.
    /// </summary>
    public enum kEditMode
    {
      kDelete = 0,
      kMoveUp = 1,
      kMoveDown = 2,
      kInvalid = 3
    };

    protected static List<FlamingoNXtEditObject> m_EditObjectList = null;
    protected static FlamingoNXtArDecal m_EditDecal = null;
    protected static kEditMode m_EditMode = kEditMode.kInvalid;

    /// <summary>
    /// A null list or a null decal clears the whole request. Otherwise a new list is built from the
    /// given one, and the decal and mode are stored.
    /// </summary>
    internal static void SetObjectsToEdit(List<FlamingoNXtEditObject> edit_object_list, FlamingoNXtArDecal decal, kEditMode emode)
    {
      if (null == edit_object_list || null == decal)
      {
        m_EditObjectList = null;
        m_EditDecal = null;
        m_EditMode = CommandFlamingoNXtDecalModifyList.kEditMode.kInvalid;
      }
      else
      {
        m_EditObjectList = new List<FlamingoNXtEditObject>(edit_object_list);
        m_EditDecal = decal;
        m_EditMode = emode;
      }
    }

    public override result FlamingoRunCommand(IRhinoCommandContext context)
    {
      // Each static is read and then reset, so one run uses up a request even when it fails.
      FlamingoNXtArDecal decal = m_EditDecal;
      m_EditDecal = null;

      List<FlamingoNXtEditObject> edit_object_list = m_EditObjectList;
      m_EditObjectList = null;

      kEditMode emode = m_EditMode;
      m_EditMode = kEditMode.kInvalid;

      if (null == decal || null == edit_object_list || edit_object_list.Count < 1)
      {
        // This command can only be run from the properties dialog
        RhUtil.RhinoApp().Print(UI.Localization.LocalizeString("Command can only be run from the Flamingo nXt Decals property page\n",28));
        return IRhinoCommand.result.failure;
      }

      bool rc = false;

      if (null != edit_object_list)
      {
        foreach (FlamingoNXtEditObject eobject in edit_object_list)
        {
          IRhinoObject rhino_object = eobject.RhinoObject(context.m_doc);
          if (null == rhino_object)
            continue;

          CFlamingoNXtDecalOnUserData decal_ud = FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.GetAttributeUserData(rhino_object);
          if (null == decal_ud)
            continue;

          // Objects with no decal matching the requested one are skipped; the index found sets the
          // move limits.
          int decal_index = decal_ud.MachingDecalIndex(decal);
          if (decal_index < 0)
            continue;

          bool execute = true;

          switch (emode)
          {
            case kEditMode.kDelete:
              // For example, deleting from a one-decal list removes the user data rather than
              // leaving an empty list.
              if (kEditMode.kDelete == emode && decal_ud.Decals.Count == 1)
              {
                // No point in keeping an CFlamingoNXtDecalOnUserData with deleted all decals
                if (FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.RemoveAttributeUserData(rhino_object))
                  rc = true;
                execute = false;
              }
              break;

            case kEditMode.kMoveUp:
              // Index 0 cannot move up, so the object is left unchanged.
              if (decal_index < 1)
                execute = false;
              break;

            case kEditMode.kMoveDown:
              // The last index cannot move down; for a list of 3, index 2 is left where it is.
              if (decal_index >= decal_ud.Decals.Count - 1)
                execute = false;
              break;
          }

          if (execute)
          {
            CFlamingoNXtDecalOnUserData decal_ud_copy = decal_ud.Duplicate();
            // The moved decal is copied from the original list beforehand. For example, moving
            // index 2 up in a list of 4 removes that entry and inserts the copy at 1, so it trades
            // places with its neighbour.
            FlamingoNXtArDecal decal_being_moved = (kEditMode.kDelete == emode) ? null : new FlamingoNXtArDecal(decal_ud.Decals[decal_index]);

            if (null != decal_ud_copy)
            {
              switch (emode)
              {
                case kEditMode.kDelete:
                  decal_ud_copy.Decals.Remove(decal_ud_copy.Decals[decal_index]);
                  break;

                case kEditMode.kMoveUp:
                  execute = null != decal_being_moved;
                  if (execute)
                  {
                    decal_ud_copy.Decals.Remove(decal_ud_copy.Decals[decal_index]);
                    decal_ud_copy.Decals.Insert(decal_index - 1, decal_being_moved);
                  }
                  break;

                case kEditMode.kMoveDown:
                  execute = null != decal_being_moved;
                  if (execute)
                  {
                    decal_ud_copy.Decals.Remove(decal_ud_copy.Decals[decal_index]);
                    decal_ud_copy.Decals.Insert(decal_index + 1, decal_being_moved);
                  }
                  break;

                default:
                  execute = false;
                  break;
              }

              if (execute)
              {
                if (FlamingoNXtOnUserData<CFlamingoNXtDecalOnUserData>.AttachAttributeUserData(rhino_object, decal_ud_copy))
                  rc = true;
              }
            }
          }
        }

        edit_object_list.Clear();
        edit_object_list = null;
      }

      // The command returns success even when no object changed; only the material flag update
      // depends on a change.
      if (rc)
      {
        CFlamingoNXtArDoc doc = Util.ActiveDoc();
        if (null != doc)
          doc.ModifiedFlags.SetMaterialFlags(true);
      }

      return IRhinoCommand.result.success;
    }



  }
}
