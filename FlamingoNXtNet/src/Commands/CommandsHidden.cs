/*
 * Defines a set of test and utility commands: an event-log probe, a test dialog with an XML
 * round-trip helper for binary files, an About box, a toolkit crash trigger, a debug-options
 * dialog, a yes/no toggle for saving render images with alpha, and a dump of an object's user
 * strings and Flamingo user data. Each class supplies a fixed GUID and a name and does its work in
 * FlamingoRunCommand. The alpha command reads the static
 * CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha flag for its prompt default and writes
 * it from the chosen option.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using ArNxtToolkit;

using FlamingoNXtNet.UI;

using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet.Commands
{
   public class FlamingoNXtNetTestEventLogCommand : FlamingoTestCommand
   {
      public override Guid CommandUUID()
      {
         return new Guid("{5449203F-DDC2-4DD4-9DC7-C5D3C7694DB2}");
      }

      public override string EnglishCommandName()
      {
         return "FlamingoNXtNetTestEventLog";
      }

      private static string EventLogSource
      {
         get { return "Flamingo nXt Source"; }
      }
      private static string EventLogName
      {
         get { return "nxt Log Name"; }
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // On a run where the source is not registered yet, this branch only registers it under
         // EventLogName and writes nothing. Entries are written from the next run on, once
         // SourceExists reports the source.
         if (!EventLog.SourceExists(EventLogSource))
         {
            EventLog.CreateEventSource(EventLogSource, EventLogName);
         }
         else
         {
            // With only Source set, WriteEntry writes to the log that source is registered with,
            // here EventLogName.
            EventLog newEventLog = new EventLog();
            newEventLog.Source = EventLogSource;
            newEventLog.WriteEntry("Writing to event log.");
         }

         return IRhinoCommand.result.success;
      }
   }

   public class FlamingoNXtNetTestCommand : FlamingoTestCommand
   {
      public override Guid CommandUUID()
      {
         return new Guid("{663C49CB-4381-43cc-B4C2-886C32E22CA8}");
      }

      public override string EnglishCommandName()
      {
         return "FlamingoNXtTest";
      }

      /// <summary>
      /// Round-trips a bitmap through XML. It streams the image file into a base64 "image" element
      /// whose "size" attribute holds the byte length, then reads the XML back and decodes that
      /// element into a second image file. All three paths sit in one fixed folder, and the
      /// read-back runs only if writing set bWritten.
      /// </summary>
      public void WriteBitmapToXMLFile()
      {
         XmlWriter xmlWrite = null;
         BinaryReader readerFile = null;
         bool bWritten = false;

         string sDesktop = "C:\\Users\\zenrorex\\Desktop\\";
         string xmlFilePath = sDesktop + @"test.xml";
         string bitmapFilePath = sDesktop + @"2001-07-02 022.jpg";
         string outFilePath = sDesktop + @"BitmapFromXML.jpg";

         // The old output is deleted first because the read-back opens it with OpenOrCreate, which
         // does not truncate. Without this, bytes of an older, longer file would remain after the
         // new data.
         if (File.Exists(outFilePath))
         {
            File.Delete(outFilePath);
         }

         try
         {
            byte[] fileBuffer = new byte[100];
            int bytesRead = 0;

            XmlWriterSettings xmlFileSettings = new XmlWriterSettings();
            xmlFileSettings.Encoding = Encoding.UTF8;
            xmlFileSettings.Indent = true;
            xmlFileSettings.OmitXmlDeclaration = false;
            xmlFileSettings.NewLineOnAttributes = true;
            xmlFileSettings.CloseOutput = false;

            if (File.Exists(xmlFilePath))
            {
               File.Delete(xmlFilePath);
            }

            xmlWrite = XmlWriter.Create(xmlFilePath, xmlFileSettings);
            xmlWrite.WriteStartDocument();

            // These are the separators between base64 chunks. A write of chars.Length - 1 emits
            // only "\r\n", and the final write after the loop emits all three characters.
            char[] chars = { '\r', '\n', '\t' };
            FileStream bitmap = new FileStream(bitmapFilePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read);

            xmlWrite.WriteStartElement("images");
            xmlWrite.WriteStartElement("image");

            readerFile = new BinaryReader(bitmap);

            // The size is the whole source length, written before any data. The read-back decodes
            // only when it parses as a positive integer.
            xmlWrite.WriteAttributeString("size", readerFile.BaseStream.Length.ToString());

            // Each pass base64-encodes exactly the bytes that came back, then adds a line break.
            // The loop continues only after a full 100-byte read: a 250-byte file goes 100, 100,
            // 50 and stops. A 200-byte file needs a third pass that reads 0 bytes and adds only
            // the line break.
            do
            {
               bytesRead = readerFile.Read(fileBuffer, 0, 100);

               xmlWrite.WriteBase64(fileBuffer, 0, bytesRead);

               xmlWrite.WriteChars(chars, 0, chars.Length - 1);
            } while (100 <= bytesRead);

            xmlWrite.WriteChars(chars, 0, chars.Length);

            readerFile.Close();
            // These close "image" and then "images". The document itself is ended in the cleanup
            // below, which runs even after an exception.
            xmlWrite.WriteEndElement();
            xmlWrite.WriteEndElement();
            bWritten = true;
         }
         catch (Exception e)
         {
            // An exception leaves bWritten false, which skips the read-back entirely.
            Util.PrintExceptionMessage(e);
         }

         if (readerFile != null)
         {
            readerFile.Close();
         }

         if (xmlWrite != null)
         {
            // WriteEndDocument closes any elements still open, so an interrupted write still ends
            // its elements; Flush and Close then commit the file.
            xmlWrite.WriteEndDocument();
            xmlWrite.Flush();
            xmlWrite.Close();
         }


         XmlReader xmlRead = null;
         if (bWritten && File.Exists(xmlFilePath))
         {
            try
            {
               xmlRead = XmlReader.Create(xmlFilePath);

               if (xmlRead != null)
               {
                  bool bRead = false;
                  XmlNodeType type;

                  // MoveToContent positions the reader on the root "images" element, so the first
                  // Read moves past it and the switch never sees the root.
                  xmlRead.MoveToContent();
                  while (xmlRead.Read())
                  {
                     type = xmlRead.NodeType;
                     switch (type)
                     {
                        case XmlNodeType.Element:
                           // The name test ignores case. bRead is cleared again on every end
                           // element.
                           bRead = 0 == String.Compare(xmlRead.Name, "image", true);
                           if (bRead == true && xmlRead.AttributeCount > 0)
                           {
                              string sSize = xmlRead["size"];
                              int iParseSize = 0;

                              // A missing or non-numeric size makes TryParse fail, and 0 is
                              // rejected too. Such elements are skipped without creating the
                              // output file.
                              if (Int32.TryParse(sSize, out iParseSize) == true && iParseSize > 0)
                              {
                                 FileStream fileOutBinary = new FileStream(outFilePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Write);
                                 BinaryWriter readerOutFile = new BinaryWriter(fileOutBinary);

                                 byte[] fileBuffer = new byte[100];

                                 int bytesRead = 0;

                                 // Each call decodes up to 100 bytes of the element's content. It
                                 // returns 0 once the content is used up, which ends the copy.
                                 while ((bytesRead = xmlRead.ReadElementContentAsBase64(fileBuffer, 0, 100)) > 0)
                                 {
                                    readerOutFile.Write(fileBuffer, 0, bytesRead);
                                 }

                                 fileOutBinary.Close();
                              }
                           }
                           break;
                        case XmlNodeType.EndElement:
                           bRead = false;
                           break;
                        default:
                           break;
                     }
                  }

                  xmlRead.Close();
               }
            }
            catch
            {
            }
         }
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         // Shows the form modally, owned by the Rhino main window. The using block disposes it
         // when the dialog closes.
         using (TestNewTabForm frm = new TestNewTabForm())
         {
            frm.ShowDialog(RhUtil.RhinoApp().MainWnd());
         }
         return IRhinoCommand.result.success;
      }
   } 

   public class FlamingoNXtAboutCommand : FlamingoCommand
   {
      public FlamingoNXtAboutCommand()
      {
         // Clears the base-class flag MustBeCurrentRenderPlugIn for this command; the run only
         // calls About on the object from Util.FlamingoNXt().
         MustBeCurrentRenderPlugIn = false;
      }

      public override Guid CommandUUID()
      {
         return new Guid("{9D5C2907-D9A9-465d-93F6-46F3CEE59A67}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtAbout");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         Util.FlamingoNXt().About();

         return IRhinoCommand.result.success;
      }
   }

   public class FlamingoNXtNetTestCrashCommand : FlamingoTestCommand
   {
      public FlamingoNXtNetTestCrashCommand()
      {
         // Set in the constructor so the flag is already false before the base class runs
         // FlamingoRunCommand.
         this.UseExceptionHandling = false;
      }

      public override Guid CommandUUID()
      {
         return new Guid("{4EE250E1-D9A4-47cf-95C3-BFE82B1F03D0}");
      }

      public override string EnglishCommandName()
      {
         return "FlamingoNXtNetTestCrash";
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         ArNxtUtil.TEST_CRASH_AR_TOOLKIT();
         return IRhinoCommand.result.success;
      }
   }

   public class CCommandFlamingoNXtDebugOptions : FlamingoTestCommand
   {
      public override System.Guid CommandUUID()
      {
         return new Guid("{4EA1C1BA-73CA-459a-A046-5073519CAD12}");
      }

      public override string EnglishCommandName()
      {
         return "FlamingoNXtDebugOptions";
      }

      public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         FlamingoNXtDebugOptionsForm frm = new FlamingoNXtDebugOptionsForm();

         // OK maps to success; any other dialog result maps to cancel.
         if (frm.ShowDialog(RhUtil.RhinoApp().MainWnd()) == DialogResult.OK)
         {
            return IRhinoCommand.result.success;
         }

         return IRhinoCommand.result.cancel;
      }
   }

   public class CCommandFlamingoNXtSaveRenderWindowAsIncludeAlpha : FlamingoCommand
   {
      public override Guid CommandUUID()
      {
         return new Guid("{8C72AE64-FE22-44d3-AF04-A0C89FAA80C5}");
      }

      public override string EnglishCommandName()
      {
         return LOC.COMMANDNAME("FlamingoNXtSaveRenderWindowAsIncludeAlpha");
      }

      public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         MRhinoGetOption go = new MRhinoGetOption();
         if (go == null)
         {
            return IRhinoCommand.result.failure;
         }

         // The default shown at the prompt mirrors the current value of the static flag.
         go.SetCommandPrompt(Localization.LocalizeString("Include alpha channel when saving render bitmap", 1268));
         if (CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha == true)
         {
            go.SetDefaultString(Localization.LocalizeString("Yes", 1269));
         }
         else
         {
            go.SetDefaultString(Localization.LocalizeString("No", 1270));
         }

         // AddCommandOption returns the index each option gets. The branch below compares those
         // indexes, not option text, so localized option names do not affect which one matches.
         int iYes = go.AddCommandOption(Localization.LocalizeCommandOptionName("Yes", 1271));
         int iNo = go.AddCommandOption(Localization.LocalizeCommandOptionName("No", 1272));

         go.GetOption();

         IRhinoCommand.result rhResult = go.CommandResult();
         // The flag changes only when one of the two options is picked. Any other outcome, such as
         // a cancel, leaves it unchanged and is passed back as the command result.
         if (rhResult == IRhinoCommand.result.success && go.GetResult() == IRhinoGet.result.option && go.Option() != null){
            if(go.Option().m_option_index == iYes){
               CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha = true;
            } else if (go.Option().m_option_index == iNo){
               CFlamingoNXtRenderFrame.m_bSaveRenderImageAsIncludeAlpha = false;
            }
         }

         go.Dispose();
         go = null;

         return rhResult;
      }
   }

   public class FlamingoNXtNetGetUserData : FlamingoTestCommand
   {
      public override System.Guid CommandUUID()
      {
         return new Guid("{787df601-b812-41a7-be69-00e28e05bcb2}");
      }

      public override string EnglishCommandName()
      {
         return "FlamingoNXtGetUserData";
      }

      public override MIROZO.Rhino.IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
      {
         MRhinoGetObject go = new MRhinoGetObject();
         go.SetCommandPrompt("Select object to test");
         // GetObjects(1, 1) asks for exactly one object. Any result other than success ends the
         // command with that same result.
         go.GetObjects(1, 1);

         if (go.CommandResult() != IRhinoCommand.result.success)
         {
            return go.CommandResult();
         }

         bool gotdata = false;

         if (go.GetResult() == IRhinoGet.result.object_select)
         {
            if (null != go.Object(0) && null != go.Object(0).Object())
            {
               string[] keys = null;
               IRhinoObjectAttributes attrs = go.Object(0).Object().Attributes();
               // Keys arrive through the ref parameter. Each value is then fetched, and a null
               // value is printed as an empty string.
               attrs.GetUserStringKeys(ref keys);

               string userString = null;
               foreach (string key in keys)
               {
                  userString = "";
                  attrs.GetUserString(key, ref userString);
                  if (userString == null)
                  {
                     userString = "";
                  }

                  RhUtil.RhinoApp().Print(string.Format("User key:{0}\n\t\"{1}\"\n", key, userString));
               }
            }

            // Each user-data type is tried in turn, object data then light data. Every one that
            // parses is printed in full with its XML tag and XML string, so an object holding both
            // prints two blocks.
            CFlamingoNXtParseXMLString parseString = new CFlamingoNXtParseXMLString();
            if (parseString != null)
            {
               IFlamingoNXtUserData[] RhNXtUserDataObjects = new IFlamingoNXtUserData[]{
               new FlamingoNXtNet.Mapping.CFlamingoNXtObjectUserData(),
               new FlamingoNXtNet.Lighting.CFlamingoNXtLightUserData()};

               foreach (IFlamingoNXtUserData userData in RhNXtUserDataObjects)
               {
                  if (parseString.ParseUserData(go.Object(0), userData))
                  {
                     RhUtil.RhinoApp().Print("==================================================================================================================\n");
                     RhUtil.RhinoApp().Print(">>>>>> VALID Flamingo nXt user string:\n");
                     RhUtil.RhinoApp().Print(String.Format(">>>>>>\t\tUdata tag: \"{0}\"\n", userData.XMLTag()));
                     RhUtil.RhinoApp().Print("==================================================================================================================\n");
                     RhUtil.RhinoApp().Print(">>>>>User data XMLString:\n");
                     RhUtil.RhinoApp().Print("------------------------------------------------------------------------------------------------------------------\n");
                     RhUtil.RhinoApp().Print(String.Format("{0}\n", userData.XMLString()));
                     gotdata = true;
                  }
               }
            }
         }

         // gotdata is set only by a successful user-data parse. This message therefore still
         // appears after user strings were listed if neither type parsed.
         if (!gotdata)
         {
            RhUtil.RhinoApp().Print(">>>>> Object not selected or does not contain Flamingo nXt user data <<<<<<\n");
         }

         return IRhinoCommand.result.success;
      }
   };
}
