// Stand-in for the render farm monitor program that the plug-in starts: it lists the jobs in the
// farm folder it is given (a job is a sub folder, see stubs/ArEngine/Farm.cs) and their state.
// With -noui it prints them, else it shows them in a window.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

static class FarmMonitor
{
  /// <summary>FarmMonitor.exe [-noui] [farm folder]</summary>
  [STAThread]
  static int Main(string[] args)
  {
    string folder = args.FirstOrDefault(a => a != "-noui");
    if (args.Contains("-noui"))
    {
      if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
      {
        Console.WriteLine("No render farm folder");
        return 1;
      }
      string[][] jobs = Jobs(folder);
      Console.WriteLine("{0} job(s) in {1}", jobs.Length, folder);
      foreach (string[] job in jobs)
        Console.WriteLine("{0}: {1} task(s), {2} done, {3}", job[0], job[1], job[2], job[3]);
      return 0;
    }
    Form form = new Form { Text = "Farm Monitor - " + (folder ?? "no farm folder"), Width = 640, Height = 320 };
    ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
    foreach (string column in new[] { "Job", "Tasks", "Done", "State" })
      list.Columns.Add(column, column == "State" ? 300 : 90);
    Button refresh = new Button { Text = "Refresh", Dock = DockStyle.Bottom };
    Action fill = () =>
    {
      list.Items.Clear();
      if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
        foreach (string[] job in Jobs(folder))
          list.Items.Add(new ListViewItem(job));
    };
    refresh.Click += (s, e) => fill();
    form.Controls.Add(list);
    form.Controls.Add(refresh);
    fill();
    Application.Run(form);
    return 0;
  }

  /// <summary>Each job: name, task count, outputs written, state.</summary>
  static string[][] Jobs(string folder)
  {
    return Directory.GetDirectories(folder).OrderBy(d => d).Where(d => File.Exists(Path.Combine(d, "job.xml"))).Select(d =>
    {
      XmlDocument xml = new XmlDocument();
      xml.Load(Path.Combine(d, "job.xml"));
      string name = xml.DocumentElement.GetAttribute("name");
      int tasks = Directory.Exists(Path.Combine(d, "Tasks")) ? Directory.GetFiles(Path.Combine(d, "Tasks"), "task_*.txt").Length : 0;
      int done = Directory.Exists(Path.Combine(d, "Output")) ? Directory.GetFiles(Path.Combine(d, "Output")).Length : 0;
      string start = Path.Combine(d, "start.txt"), state;
      DateTime at;
      if (!File.Exists(start))
        state = "waiting to be started";
      else if (DateTime.TryParse(File.ReadAllText(start).Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out at) && at > DateTime.Now)
        state = "starts at " + at.ToString("g", CultureInfo.InvariantCulture);
      else
        state = tasks > 0 && done >= tasks ? "done" : "started";
      return new[] { Path.GetFileName(d) + (name == Path.GetFileName(d) ? "" : " (" + name + ")"), tasks.ToString(), done.ToString(), state };
    }).ToArray();
  }
}
