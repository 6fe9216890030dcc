/*
 * Drives the plug-in's batch render, render farm, automated render and farm monitor commands
 * through the test host and checks the files they leave behind. A local batch should leave
 * rendered images, and a farm job should leave a job folder with a model, one text file per task
 * and a start marker. Most tests build a scene with a command-line input, fill the document's
 * batch list through TwoItems, run a command and inspect the output folder. FarmFolder swaps the
 * farm location in the current user's registry while a test runs and restores it afterwards. Tests
 * that change static form or automation state set it back at the end, because that state outlives
 * each test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FlamingoNXtNet;
using FlamingoNXtNet.Commands;
using Microsoft.Win32;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;
using Xunit;

public class BatchFarmTests
{
  /// <summary>
  /// The colour the assertions expect at the centre of each rendered image.
  /// </summary>
  static readonly Color Red = Color.FromArgb(255, 0, 0);

  /// <summary>
  /// input is the command-line text the command reads: LocalRhino renders on this machine, and
  /// RenderFarm Batch1 sends a farm job named Batch1, as the tests below use them.
  /// </summary>
  static MRhinoCommandContext Scene(string input) { return RenderTests.Scene(input: input); }

  /// <summary>
  /// Deletes any folder left from an earlier run, so that existence checks and file counts see only
  /// this run's output.
  /// </summary>
  static string TempFolder(string name)
  {
    string dir = Path.Combine(Path.GetTempPath(), "BatchFarmTests", name);
    if (Directory.Exists(dir))
      Directory.Delete(dir, true);
    Directory.CreateDirectory(dir);
    return dir;
  }

  /// <summary>Points the farm's registry value at folder (null: removes it) and puts the old value back on Dispose.</summary>
  sealed class FarmFolder : IDisposable
  {
    /// <summary>
    /// This is the registry path the farm reads its settings from. It comes from the non-public
    /// RegistryKey property of a throwaway FlamingoRenderFarm, so the test uses the same path as
    /// the plug-in.
    /// </summary>
    readonly string m_key;
    /// <summary>
    /// The Farm value from before the test, or null when it was absent. Dispose writes it back, or
    /// deletes the value when it was null.
    /// </summary>
    readonly object m_old;

    public FarmFolder(string folder)
    {
      using (FlamingoRenderFarm farm = new FlamingoRenderFarm())
        m_key = (string)typeof(FlamingoRenderFarm).GetProperty("RegistryKey", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(farm);
      using (RegistryKey k = Registry.CurrentUser.CreateSubKey(m_key))
        m_old = k.GetValue("Farm");
      Set(folder);
    }

    /// <summary>
    /// CreateSubKey opens the key or creates it when missing. DeleteValue with false does not throw
    /// when the value is already absent.
    /// </summary>
    void Set(object folder)
    {
      using (RegistryKey k = Registry.CurrentUser.CreateSubKey(m_key))
        if (folder == null) k.DeleteValue("Farm", false); else k.SetValue("Farm", folder);
    }

    public void Dispose() { Set(m_old); }
  }

  /// <summary>Two items: a view from the side at 40 x 30 into b.png (with alpha), then the view at the document's size into a.png.</summary>
  static void TwoItems(string dir)
  {
    FlamingoNXtBatchRender batch = Util.ActiveDoc().BatchRender;
    On3dmView side = new On3dmView { m_name = "Side", m_camera_location = new On3dPoint(10, 0, 0) };
    batch.Items.Add(new FlamingoNXtBatchRenderItem(side) { FileName = Path.Combine(dir, "b.png"), UseDocumentRenderSize = false, RenderResolutionSettings = new Size(40, 30), SaveAlpha = true });
    // The assertions expect this second item at 64 x 48: as the a.png size, and as the height of
    // 48 in its farm view file.
    batch.Items.Add(new FlamingoNXtBatchRenderItem(TestHost.App.ActiveView().ActiveViewport().View()) { FileName = Path.Combine(dir, "a.png") });
  }

  /// <summary>
  /// Reads a farm task file by index, with the number zero-padded to five digits: index 3 reads
  /// Tasks/task_00003.txt.
  /// </summary>
  static string Task(string job, int i) { return File.ReadAllText(Path.Combine(job, "Tasks", string.Format("task_{0:00000}.txt", i))); }

  [Fact]
  public void LocalBatchSavesAnImageOfTheRightSizePerItem()
  {
    string dir = TempFolder("Local");
    MRhinoCommandContext context = Scene("LocalRhino");
    TwoItems(dir);
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(context));
    using (Bitmap a = new Bitmap(Path.Combine(dir, "a.png")))
    using (Bitmap b = new Bitmap(Path.Combine(dir, "b.png")))
    {
      // a.png has the document's size of 64 x 48, so its centre is (32, 24); b.png at 40 x 30 has
      // its centre at (20, 15).
      Assert.Equal(new Size(64, 48), a.Size);
      Assert.Equal(Red.ToArgb(), a.GetPixel(32, 24).ToArgb());
      Assert.Equal(new Size(40, 30), b.Size);
      Assert.Equal(Red.ToArgb(), b.GetPixel(20, 15).ToArgb());
      // SaveAlpha keeps an alpha channel, so this PNG loads as 32-bit ARGB.
      Assert.Equal(System.Drawing.Imaging.PixelFormat.Format32bppArgb, b.PixelFormat);
    }
    // The command must leave batch mode once the batch is done.
    Assert.False(CFlamingoNXtNetApp.App.InBatchMode);
  }

  [Fact]
  public void BatchFormAddsTheActiveViewAndRendersTheList()
  {
    string dir = TempFolder("Form");
    Scene("");
    using (FlamingoNXtBatchRenderForm form = new FlamingoNXtBatchRenderForm())
    {
      form.AddView(TestHost.App.ActiveView());
      // AddView must add exactly one item to the document's batch list; Single throws if there are
      // none or more than one.
      FlamingoNXtBatchRenderItem item = Util.ActiveDoc().BatchRender.Items.Single();
      item.FileName = Path.Combine(dir, "view.png");
      form.RenderBatch();
      // RenderBatch is expected to render the list and close the form with OK.
      Assert.Equal(DialogResult.OK, form.DialogResult);
    }
    Assert.True(File.Exists(Path.Combine(dir, "view.png")));
  }

  [Fact]
  public void BatchFarmJobSendsOneTaskPerItem()
  {
    string farm = TempFolder("BatchFarm");
    using (new FarmFolder(farm))
    {
      MRhinoCommandContext context = Scene("RenderFarm Batch1");
      TwoItems(farm);
      Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(context));
    }
    // The job folder takes the name given after RenderFarm on the command line.
    string job = Path.Combine(farm, "Batch1");
    Assert.True(File.Exists(Path.Combine(job, "0.nXtModel")));
    Assert.Equal(2, Directory.GetFiles(Path.Combine(job, "Tasks")).Length);
    Assert.Contains("render 10", Task(job, 1));
    // Tasks follow item order: task 0 is the side view saved as a PNG with alpha, and task 1 is
    // the active view.
    Assert.Contains("save-png-alpha b.png", Task(job, 0));
    // Each item's view file name starts with its index. The side item keeps its 30 rows, and its
    // size must not carry over to the second item.
    Assert.Contains("height=\"30\"", File.ReadAllText(Directory.GetFiles(job, "0*.nXtView").Single()));
    Assert.Contains("height=\"48\"", File.ReadAllText(Directory.GetFiles(job, "1*.nXtView").Single()));  // back to the document's size
    // start.txt marks the job as released to the farm.
    Assert.True(File.Exists(Path.Combine(job, "start.txt")));
  }

  [Fact]
  public void BatchFarmJobWithAFailedItemIsNotStarted()
  {
    string farm = TempFolder("BatchFarmFailed");
    using (new FarmFolder(farm))
    {
      MRhinoCommandContext context = Scene("RenderFarm Batch1");
      TwoItems(farm);
      // A zero width makes item 0 fail. Then the whole job stays unstarted and the command reports
      // failure, even though item 1 is valid.
      Util.ActiveDoc().BatchRender.Items[0].RenderResolutionSettings = new Size(0, 30);  // no view can be made
      Assert.Equal(IRhinoCommand.result.failure, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(context));
    }
    Assert.False(File.Exists(Path.Combine(farm, "Batch1", "start.txt")));
  }

  [Fact]
  public void FarmJobIsCutIntoPassGroupsOrSlices()
  {
    string farm = TempFolder("Farm");
    using (new FarmFolder(farm))
    {
      // Engine 1 cuts the job into pass groups and starts it at once; engine 0 cuts it into image
      // slices and waits to be started manually.
      foreach (int engine in new[] { 1, 0 })
      {
        MRhinoCommandContext context = Scene("");
        Util.ActiveDoc().Engine = engine;
        TestHost.Drive<FarmJobForm>(f =>
        {
          f.JobNameBox.Text = "Job" + engine;
          f.PassesBox.Value = 25;
          (engine == 1 ? f.StartNow : f.StartManually).Checked = true;
          f.Accept();
        });
        Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtRenderFarm().FlamingoRunCommand(context));
      }
    }
    string job = Path.Combine(farm, "Job1");
    Assert.Contains("<view", File.ReadAllText(Path.Combine(job, "0.nXtModel")));
    Assert.Equal(3, Directory.GetFiles(Path.Combine(job, "Tasks")).Length);  // 25 passes: 8 + 8 + 9
    // Each task reads the model, renders its group's passes and saves a native image named after
    // the task's index.
    Assert.Equal("read 0.nXtModel\nrender 8\nsave-native 00000.nXtImage\n", Task(job, 0));
    Assert.Contains("render 9", Task(job, 2));
    Assert.True(File.Exists(Path.Combine(job, "start.txt")));
    job = Path.Combine(farm, "Job0");
    Assert.Equal(2, Directory.GetFiles(Path.Combine(job, "Tasks")).Length);  // 48 rows in slices of 32
    // Slice 1 starts at row 32 and covers the remaining 16 of the 48 rows; slices.txt holds the
    // slice count.
    Assert.Equal("32 16", File.ReadAllText(Path.Combine(job, "slice_00001.txt")));
    Assert.Equal("2", File.ReadAllText(Path.Combine(job, "slices.txt")));
    // Start manually leaves start.txt out, so the job waits.
    Assert.False(File.Exists(Path.Combine(job, "start.txt")));
    // FarmJobForm.StartMode is static and keeps the last choice, so it is set back to StartNow for
    // later tests.
    Assert.Equal(FlamingoRenderFarm.StartModeFlag.StartManually, FarmJobForm.StartMode);
    FarmJobForm.StartMode = FlamingoRenderFarm.StartModeFlag.StartNow;
  }

  [Fact]
  public void FarmJobStartChoicesAreOneGroup()
  {
    using (FarmJobForm f = new FarmJobForm())
    {
      f.StartTimer.Checked = true;
      // Checking StartManually after StartTimer must uncheck the timer, as one radio group does,
      // so the saved mode is StartManually.
      f.StartManually.Checked = true;
      f.Accept();
    }
    Assert.Equal(FlamingoRenderFarm.StartModeFlag.StartManually, FarmJobForm.StartMode);
    FarmJobForm.StartMode = FlamingoRenderFarm.StartModeFlag.StartNow;
  }

  [Fact]
  public void InFarmModeBatchesSendNoAutomatedRenderJob()
  {
    string farm = TempFolder("FarmMode");
    using (new FarmFolder(farm))
    {
      MRhinoCommandContext context = Scene("LocalRhino");
      // Farm mode for automated renders must not make a local batch send a farm job; only the
      // explicit RenderFarm run below creates one.
      Util.ActiveDoc().AutomateRender.Mode = FlamingoNXtAutomateRender.RenderMode.Farm;
      TwoItems(farm);
      Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(context));
      Assert.True(File.Exists(Path.Combine(farm, "a.png")));
      TestHost.App.CommandLine.Enqueue("RenderFarm Batch1");
      Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(context));
    }
    // Only Batch1 exists, so the local batch created no job folder of its own.
    Assert.Equal(new[] { "Batch1" }, Directory.GetDirectories(farm).Select(Path.GetFileName));
  }

  [Fact]
  public void AutomatedRenderInFarmModeGoesToTheFarm()
  {
    string farm = TempFolder("Automate");
    MRhinoCommandContext context = Scene("");
    TestHost.Drive<FlamingoNXtAutomateRenderForm>(f =>
    {
      f.AutomateRenders.Checked = f.Farm.Checked = true;
      f.JobName.Text = "Auto";
      f.Accept();
    });
    Assert.Equal(IRhinoCommand.result.success, new CCommandFlamingoNXtAutomateRender().FlamingoRunCommand(new MRhinoCommandContext(context.m_doc, true)));
    FlamingoNXtAutomateRender automate = Util.ActiveDoc().AutomateRender;
    Assert.True(automate.Enabled);
    using (new FarmFolder(farm))
      Assert.Equal(IRhinoCommand.result.success, CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn, context, false));
    Assert.Single(Directory.GetFiles(Path.Combine(farm, "Auto", "Tasks")));
    // The in-automation flag must be off again once the render has been handed to the farm.
    Assert.False(FlamingoNXtAutomateRenderInAutomation.On);
    using (new FarmFolder(null))
      Assert.Equal(IRhinoCommand.result.failure, CFlamingoNXtRhinoSdkRender.FlamingoNXtRender(CFlamingoNXtNetApp.PlugIn, context, false));
    // The automation settings live on the active document and would carry into later tests, so
    // they are reset here.
    automate.Enabled = false;
    automate.Mode = FlamingoNXtAutomateRender.RenderMode.Local;
  }

  [Fact]
  public void BatchFailsWithoutItemsAndDoesNothingWithoutAFarmFolder()
  {
    // An empty batch list fails. A farm folder that does not exist makes a farm run return nothing
    // rather than failure.
    Assert.Equal(IRhinoCommand.result.failure, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(Scene("LocalRhino")));
    using (new FarmFolder(Path.Combine(Path.GetTempPath(), "BatchFarmTests", "missing")))
      Assert.Equal(IRhinoCommand.result.nothing, new CCommandFlamingoNXtBatchRender().FlamingoRunCommand(Scene("RenderFarm Job")));
  }

  [Fact]
  public void FarmMonitorListsTheJobsAndTheirState()
  {
    string farm = TempFolder("Monitor");
    // MArFarm writes the jobs straight into the folder. Waiting gets one empty task and is never
    // started; Running is started with no tasks.
    using (ArNxtToolkit.MArFarm job = new ArNxtToolkit.MArFarm { FarmFolder = farm })
    {
      job.CreateJobFolder("Waiting");
      job.OpenTask(0);
      job.CloseTask();
      job.CreateJobFolder("Running");
      job.StartJob();
    }
    string output;
    using (new FarmFolder(farm))
      output = TestHost.Output(() => Assert.Equal(IRhinoCommand.result.success, new CommandFlamingoNXtFarmMonitor().FlamingoRunCommand(TestHost.NewContext())));
    Assert.Contains("2 job(s)", output);
    Assert.Contains("Running: 0 task(s), 0 done, started", output);
    Assert.Contains("Waiting: 1 task(s), 0 done, waiting to be started", output);
  }

  [Fact]
  public void MenuItemsReachTheBatchFarmAndAutomateCommands()
  {
    MRhinoPlugInMenu menu = TestHost.App.PlugInMenus.Single(m => m.Title == "Flamingo nXt");
    // Collects the top-level items plus one level of submenu items.
    MRhinoMenuItem[] items = menu.Items.Concat(menu.Items.Where(i => i.SubMenu != null).SelectMany(i => i.SubMenu.Items)).ToArray();
    string output = TestHost.Output(() =>
    {
      foreach (string text in new[] { "Render &Batch", "Render &Farm", "Render Script Constraints...", "Farm Monitor..." })
        items.Single(i => i.Text == text).Click();
    });
    // Splitting on the message gives one more piece than it has occurrences, so this checks that
    // all four clicks reached a command.
    Assert.Equal(4, output.Split(new[] { "No licence" }, StringSplitOptions.None).Length - 1);
  }
}
