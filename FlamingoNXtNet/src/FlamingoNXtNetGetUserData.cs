/*
 * A Rhino test command prompts for exactly one object and prints every user string key and value
 * on its attributes. It then tries to parse that object as Flamingo nXt object user data and as
 * light user data, printing the XML tag and XML string for each that parses. If the pick is
 * cancelled or fails, the get's result is returned; otherwise the command reports success whether
 * or not any data was found.
 */
using System;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;


namespace FlamingoNXtNet
{
  /// <summary>
  /// This command tests the Flamingo nXt user data embedding for objects.
  /// Pick an object with Flamingo nXt user data to see what the information 
  /// would look like in Flamingo.
  /// </summary>
  public class FlamingoNXtNetGetUserData : MIROZO.Rhino.MRhinoTestCommand
  {
    public override Guid CommandUUID()
    {
      return new Guid("{787df601-b812-41a7-be69-00e28e05bcb2}");
    }

    public override string EnglishCommandName()
    {
      return "FlamingoNXtGetUserData";
    }

    public override IRhinoCommand.result RunCommand(IRhinoCommandContext context)
    {
      MRhinoGetObject go = new MRhinoGetObject();
      go.SetCommandPrompt("Select object to test");
      // Minimum and maximum are both 1, so exactly one object is picked.
      go.GetObjects(1, 1);
      if (go.CommandResult() != IRhinoCommand.result.success)
        return go.CommandResult();
      // Set only by a successful parse below, so an object that has user strings but no valid nXt
      // data still gets the not-found message.
      bool bfound = false;
      if (go.GetResult() == IRhinoGet.result.Object)
      {
        if (null != go.Object(0) &&
             go.Object(0).Object() != null)
        {
          string[] userStringKeys = null;
          IRhinoObjectAttributes attrib = go.Object(0).Object().Attributes();
          attrib.GetUserStringKeys(ref userStringKeys);
          string value = null;
          foreach (string userStringKey in userStringKeys)
          {
            // Reset before each lookup so a key never shows the previous key's value, and a null
            // result is printed as an empty quoted string.
            value = "";
            attrib.GetUserString(userStringKey, ref value);
            if (value == null)
              value = "";
            RhUtil.RhinoApp().Print(String.Format("User key:{0}\n\t\"{1}\"\n", userStringKey, value));
          }
        }

        {
          CFlamingoNXtParseXMLString parse = new CFlamingoNXtParseXMLString();
          // Both user data kinds are tried in turn, and every one that parses is printed, so one
          // object can produce two reports.
          foreach (IFlamingoNXtUserData ud in new IFlamingoNXtUserData[] { new CFlamingoNXtObjectUserData(), new CFlamingoNXtLightUserData() })
          {
            if (parse.ParseUserData(go.Object(0), ud))
            {
              RhUtil.RhinoApp().Print("==================================================================================================================\n");
              RhUtil.RhinoApp().Print(">>>>>> VALID Flamingo nXt user string:\n");
              RhUtil.RhinoApp().Print(string.Format(">>>>>>\t\tUdata tag: \"{0}\"\n", ud.XMLTag()));
              RhUtil.RhinoApp().Print("==================================================================================================================\n");
              RhUtil.RhinoApp().Print(">>>>>User data XMLString:\n");
              RhUtil.RhinoApp().Print("------------------------------------------------------------------------------------------------------------------\n");
              RhUtil.RhinoApp().Print(string.Format("{0}\n", ud.XMLString()));
              bfound = true;
            }
          }
        }
      }

      if (!bfound)
      {
        RhUtil.RhinoApp().Print(">>>>> Object not selected or does not contain Flamingo nXt user data <<<<<<\n");
      }

      return IRhinoCommand.result.success;
    }
  }
}
