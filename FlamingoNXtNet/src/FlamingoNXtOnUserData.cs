using System;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  /// <summary>
  /// Base of the plug-in's user data kept on an object's attributes (plants, lights, decals,
  /// mappings). The statics find, attach and remove data of type T through AttributeUserData,
  /// keyed by T's class GUID.
  /// </summary>
  public abstract class FlamingoNXtOnUserData<T> : OnUserData where T : OnUserData
  {
    public static T GetAttributeUserData(IRhinoObject obj)
    {
      return AttributeUserData<T>.GetUserData(obj);
    }

    public static T GetAttributeUserData(IRhinoObjRef obj_ref)
    {
      return AttributeUserData<T>.GetUserData(obj_ref);
    }

    public static bool AttachAttributeUserData(IRhinoObject obj, T ud)
    {
      return AttributeUserData<T>.AttachUserData(obj, ud);
    }

    public static bool AttachAttributeUserData(IRhinoObjRef obj_ref, T ud)
    {
      return AttributeUserData<T>.AttachUserData(obj_ref, ud);
    }

    public static bool RemoveAttributeUserData(IRhinoObject obj)
    {
      return AttributeUserData<T>.RemoveUserData(obj);
    }

    public static bool RemoveAttributeUserData(IRhinoObjRef obj_ref)
    {
      return AttributeUserData<T>.RemoveUserData(obj_ref);
    }
  }
}
