/*
 * Static helpers that read, attach and remove one user-data instance of type MyType on a Rhino
 * object's geometry, keyed by MyType's GUID. The IRhinoObject overloads wrap the object in an
 * MRhinoObjRef and defer to the reference versions. Unlike the attribute-based helpers, these
 * change the geometry directly with no document update, though objects without a document are
 * still refused.
 */
using System;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  // Use this base class to attach C# user datas to rhino objects.
  // The user data will attached to the Rhino Object's GEOMETRY
  public abstract class ObjectGeometryUserData<MyType> where MyType : OnUserData
  {
    public static MyType GetUserData(IRhinoObjRef obj_ref)
    {
      if (null == obj_ref)
        return default(MyType);

      IRhinoObject obj = obj_ref.Object();

      return GetUserData(obj);
    }

    /// <summary>
    /// Returns null when the object or its geometry is missing, or when the entry found is not a
    /// MyType.
    /// </summary>
    public static MyType GetUserData(IRhinoObject obj)
    {
      if (null != obj)
      {
        IOnGeometry geometry = obj.Geometry();

        if (null != geometry)
          return geometry.GetUserData(typeof(MyType).GUID) as MyType;
      }

      return default(MyType);
    }

    public static bool RemoveUserData(IRhinoObject obj)
    {
      if (null == obj)
        return false;

      return RemoveUserData(new MRhinoObjRef(obj));
    }

    /// <summary>
    /// Returns true when nothing of this type is attached. Otherwise it returns what DetachUserData
    /// reports, or false if the object has no document or no geometry.
    /// </summary>
    public static bool RemoveUserData(IRhinoObjRef obj_ref)
    {
      bool rc = false;

      MyType existing_user_data = GetUserData(obj_ref);

      if (null == existing_user_data)
      {
        rc = true;
      }
      else
      {
        if (null != obj_ref)
        {
          IRhinoObject obj = obj_ref.Object();

          if (null != obj && null != obj.Document())
          {
            IOnGeometry geometry = obj.Geometry();

            if (null != geometry)
            {
              rc = geometry.DetachUserData(existing_user_data);
            }
          }
        }
      }

      return rc;
    }

    public static bool AttachUserData(IRhinoObject obj, MyType ud)
    {
      if (null == obj)
        return false;

      return AttachUserData(new MRhinoObjRef(obj), ud);
    }

    /// <summary>
    /// Detaches any existing MyType entry so ud replaces it. Returns false for a null ud or
    /// reference, or when the detach or the attach fails.
    /// </summary>
    public static bool AttachUserData(IRhinoObjRef obj_ref, MyType ud)
    {
      bool rc = false;

      if (null != obj_ref && null != ud)
      {
        IRhinoObject obj = obj_ref.Object();

        if (null != obj && null != obj.Document())
        {
          IOnGeometry geometry = obj.Geometry();

          if (null != geometry)
          {
            MyType existing_user_data = geometry.GetUserData(typeof(MyType).GUID) as MyType;

            bool can_attach = true;

            if (null != existing_user_data)
            {
              can_attach = geometry.DetachUserData(existing_user_data);
            }

            existing_user_data = null;

            rc = can_attach && geometry.AttachUserData(ud);
          }
        }
      }

      return rc;
    }
  }
}
