// Stand-in for the native render engine (001's wrappers): the render farm's job folder. A job is
// a folder under the farm folder holding job.xml, the model and view files, slice files, one
// command file per task under Tasks/, an Output/ folder and, once started, start.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ArNxtToolkit
{
    public class ArFarmState
    {
        public string FarmFolder = Path.Combine(Path.GetTempPath(), "ArFarm");
        public string JobFolder = "";
        public int Task = -1;
        public List<string> Commands = new List<string>();
    }

    public static unsafe partial class NativeMethods
    {
        public static ArFarmState ArFarm(CArObject* p) { return ArHeap.Get<ArFarmState>(p) ?? ArHeap.Put(p, new ArFarmState()); }

        static string Inv(FormattableString s) { return s.ToString(CultureInfo.InvariantCulture); }

        /// <summary>Creates FarmFolder/name (name_2, name_3 ... when taken) with Tasks and Output; 1 on success.</summary>
        public static int ArFarm_CreateJobFolder(CArObject* p, string name)
        {
            ArFarmState f = ArFarm(p);
            try
            {
                string dir = Path.Combine(f.FarmFolder, name);
                for (int n = 2; Directory.Exists(dir); n++) dir = Path.Combine(f.FarmFolder, name + "_" + n);
                Directory.CreateDirectory(Path.Combine(dir, "Tasks"));
                Directory.CreateDirectory(Path.Combine(dir, "Output"));
                File.WriteAllText(Path.Combine(dir, "job.xml"), Inv($"<job name=\"{SecurityElementEscape(name)}\" created=\"{DateTime.Now:s}\"/>"));
                f.JobFolder = dir;
                f.Task = -1;
                return 1;
            }
            catch (Exception) { return 0; }
        }

        static string SecurityElementEscape(string s) { return System.Security.SecurityElement.Escape(s ?? ""); }

        static int WriteJobFile(ArFarmState f, string name, string text)
        {
            if (f.JobFolder.Length == 0) return 0;
            try { File.WriteAllText(Path.Combine(f.JobFolder, name), text); return 1; }
            catch (Exception) { return 0; }
        }

        static string ViewXml(CArView* v)
        {
            if (v == null) return "";
            return Inv($"<view projection=\"{v->m_iProjection}\" eye=\"{v->m_eyeX} {v->m_eyeY} {v->m_eyeZ}\" direction=\"{v->m_dirX} {v->m_dirY} {v->m_dirZ}\" up=\"{v->m_upX} {v->m_upY} {v->m_upZ}\" fov=\"{v->m_fFOV}\" width=\"{v->m_iWidth}\" height=\"{v->m_iHeight}\" depth-of-field=\"{v->m_fDepthOfField}\" focal-distance=\"{v->m_fFocalDistance}\"/>");
        }

        /// <summary>The document's settings and triangles (and the view, when given) as name in the job folder.</summary>
        public static int ArFarm_WriteModelFile(CArObject* p, string name, CArObject* doc, CArView* view)
        {
            ArDocState d = ArDoc(doc);
            if (d == null) return 0;
            var x = new XmlDocument();
            XmlElement model = x.CreateElement("model");
            x.AppendChild(model);
            WriteBag(model, "doc", d.Bag);
            foreach (ArMesh m in Flatten(d))
            {
                XmlElement e = x.CreateElement("mesh");
                e.SetAttribute("color", string.Join(" ", Array.ConvertAll(m.Color, c => c.ToString("R", CultureInfo.InvariantCulture))));
                e.SetAttribute("vertices", string.Join(" ", Array.ConvertAll(m.V, c => c.ToString("R", CultureInfo.InvariantCulture))));
                e.SetAttribute("faces", string.Join(" ", m.F));
                model.AppendChild(e);
            }
            if (view != null) model.InnerXml += ViewXml(view);
            return WriteJobFile(ArFarm(p), name, x.OuterXml);
        }

        public static int ArFarm_WriteViewFile(CArObject* p, string name, CArView* view)
        {
            return view == null ? 0 : WriteJobFile(ArFarm(p), name, ViewXml(view));
        }

        /// <summary>Starts collecting the commands of task i; 1 when a job folder is open.</summary>
        public static int ArFarm_OpenTask(CArObject* p, int i)
        {
            ArFarmState f = ArFarm(p);
            if (f.JobFolder.Length == 0 || i < 0) return 0;
            f.Task = i;
            f.Commands.Clear();
            return 1;
        }

        /// <summary>Adds a command line to the open task; 1 when a task is open.</summary>
        public static int ArFarm_TaskCommand(CArObject* p, string command)
        {
            ArFarmState f = ArFarm(p);
            if (f.Task < 0) return 0;
            f.Commands.Add(command);
            return 1;
        }

        public static int ArFarm_TaskReadDataFile(CArObject* p, string name)
        {
            ArFarmState f = ArFarm(p);
            return f.JobFolder.Length > 0 && File.Exists(Path.Combine(f.JobFolder, name)) ? ArFarm_TaskCommand(p, "read " + name) : 0;
        }

        public static int ArFarm_WriteSliceFile(CArObject* p, int iTop, int iRows)
        {
            ArFarmState f = ArFarm(p);
            return f.Task < 0 ? 0 : WriteJobFile(f, Inv($"slice_{f.Task:00000}.txt"), Inv($"{iTop} {iRows}"));
        }

        public static int ArFarm_WriteNumSlices(CArObject* p, int n) { return WriteJobFile(ArFarm(p), "slices.txt", n.ToString(CultureInfo.InvariantCulture)); }

        /// <summary>Writes the open task's command file; 1 on success.</summary>
        public static int ArFarm_CloseTask(CArObject* p)
        {
            ArFarmState f = ArFarm(p);
            if (f.Task < 0) return 0;
            int r = WriteJobFile(f, Path.Combine("Tasks", Inv($"task_{f.Task:00000}.txt")), string.Join("\n", f.Commands) + "\n");
            f.Task = -1;
            return r;
        }

        /// <summary>Marks the job ready, to start at the given local time (now when none is given).</summary>
        public static int ArFarm_StartJob(CArObject* p, DateTime start) { return WriteJobFile(ArFarm(p), "start.txt", start.ToString("s")); }
    }
}
