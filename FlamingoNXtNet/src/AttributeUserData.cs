/*
 * Static helpers that read, attach and remove one user-data instance of type MyType on a Rhino
 * object's attributes, keyed by MyType's GUID. The IRhinoObject overloads wrap the object in an
 * MRhinoObjRef and defer to the object-reference versions. Changes are made on a new attributes
 * object and take effect only when the document's ModifyObjectAttributes accepts it, so objects
 * without a document are refused.
 */
using System;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  // Use this base class to attach C# user datas to rhino objects.
  // The user data will attached to the Rhino Object's ATTRIBUTES
  public abstract class AttributeUserData<MyType> where MyType : OnUserData
  {
    public static MyType GetUserData(IRhinoObjRef obj_ref)
    {
      if (null == obj_ref)
        return default(MyType);

      IRhinoObject obj = obj_ref.Object();

      return GetUserData(obj);
    }

    /// <summary>
    /// Returns null when no entry exists for MyType's GUID or when the entry found is not a MyType.
    /// </summary>
    public static MyType GetUserData(IRhinoObject obj)
    {
      if (null == obj)
        return default(MyType);

      IOn3dmObjectAttributes attributes = obj.Attributes();

      return attributes.GetUserData(typeof(MyType).GUID) as MyType;
    }

    public static bool RemoveUserData(IRhinoObject obj)
    {
      if (null == obj)
        return false;

      return RemoveUserData(new MRhinoObjRef(obj));
    }

    /// <summary>
    /// Returns true when nothing of this type is attached, so a second removal still succeeds;
    /// otherwise the result needs both the detach and the document update to succeed.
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
            MRhinoObjectAttributes attrs = new MRhinoObjectAttributes(obj.Attributes());

            if (null != attrs)
            {
              existing_user_data = attrs.GetUserData(typeof(MyType).GUID) as MyType;

              if (null != existing_user_data)
              {
                rc = attrs.DetachUserData(existing_user_data) &&
                      obj.Document().ModifyObjectAttributes(obj_ref, attrs);
              }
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
    /// Any existing MyType entry is detached first so the new one replaces it. A null ud or
    /// reference returns false, and success is reported only once the document update succeeds.
    /// </summary>
    public static bool AttachUserData(IRhinoObjRef obj_ref, MyType ud)
    {
      bool rc = false;

      if (null != obj_ref && null != ud)
      {
        IRhinoObject obj = obj_ref.Object();

        if (null != obj && null != obj.Document())
        {
          MRhinoObjectAttributes attrs = new MRhinoObjectAttributes(obj.Attributes());

          if (null != attrs)
          {
            MyType existing_user_data = attrs.GetUserData(typeof(MyType).GUID) as MyType;

            bool can_attach = true;

            if (null != existing_user_data)
            {
              can_attach = attrs.DetachUserData(existing_user_data);
            }

            existing_user_data = null;

            if (can_attach && attrs.AttachUserData(ud))
            {
              rc = obj.Document().ModifyObjectAttributes(obj_ref, attrs);
            }
          }
        }
      }

      return rc;
    }

    protected AttributeUserData()
    {
    }
  }
}
