using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ArNxtToolkit;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    /// <summary>True when the host material links to a render material of the active document.</summary>
    public static bool IsFlamingoMaterial(IRhinoMaterial rhmat)
    {
      CFlamingoNXtArDoc doc = ActiveDoc();
      return null != doc && null != doc.Materials.Material(doc.Materials.MaterialGuidFromOnMaterial(rhmat));
    }

    /// <summary>
    /// Fills mat (a new one when null) from the host material: its name, made unique in the
    /// document, and its diffuse colour.
    /// </summary>
    public static void ArMaterialFromIOnMaterial(ref CFlamingoNXtArMaterials.CArMaterial mat, IRhinoMaterial rhmat, CFlamingoNXtArDoc doc)
    {
      if (null == mat)
        mat = new CFlamingoNXtArMaterials.CArMaterial();
      if (null == rhmat)
        return;
      mat.Name = null == doc ? rhmat.m_material_name : doc.Materials.NewMaterialName(rhmat.m_material_name);
      Color c = rhmat.Diffuse();
      mat.Color = new ArNxtColor(c.R / 255f, c.G / 255f, c.B / 255f, 1f);
    }

    /// <summary>The material's first texture of the type; bWithFile skips textures naming no file.</summary>
    public static IOnTexture GetTexture(IOnMaterial mat, IOnTexture.TYPE type, bool bWithFile)
    {
      if (null == mat)
        return null;
      return mat.m_textures.FirstOrDefault(t => t.m_type == type && (!bWithFile || !string.IsNullOrEmpty(t.m_filename)));
    }

    public static void GarbageCollect(bool bWaitForFinalizers)
    {
      GC.Collect();
      if (bWaitForFinalizers)
        GC.WaitForPendingFinalizers();
    }

    /// <summary>
    /// Shows the folder dialog when the command is interactive; otherwise reads the folder from the
    /// command line (Enter keeps SelectedPath, Escape cancels, a missing folder cancels).
    /// </summary>
    public static DialogResult ShowFolderDialog(IRhinoCommandContext context, FolderBrowserDialog dialog)
    {
      if (context.IsInteractive())
        return dialog.ShowDialog(RhUtil.RhinoApp().MainWnd());
      MRhinoGetString gs = new MRhinoGetString();
      gs.SetCommandPrompt(dialog.Description);
      gs.SetDefaultString(dialog.SelectedPath);
      gs.AcceptNothing(true);
      IRhinoGet.result r = gs.GetString();
      if (IRhinoGet.result.cancel == r)
        return DialogResult.Cancel;
      string folder = IRhinoGet.result.@string == r ? gs.String() : dialog.SelectedPath;
      if (!Directory.Exists(folder))
      {
        RhUtil.RhinoApp().Print(string.Format(UI.Localization.LocalizeString("Folder not found: {0}\n", 1160), folder));
        return DialogResult.Cancel;
      }
      dialog.SelectedPath = folder;
      return DialogResult.OK;
    }

    /// <summary>
    /// Shows the message box when the command is interactive; otherwise prints the text and reads
    /// the answer (one of the buttons) from the command line: Enter gives the first button.
    /// </summary>
    public static DialogResult ShowMessageBox(IRhinoCommandContext context, IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      if (context.IsInteractive())
        return MessageBox.Show(owner, text, caption, buttons, icon);
      DialogResult[] answers = Regex.Matches(buttons.ToString(), "OK|[A-Z][a-z]+").Cast<Match>()
        .Select(m => (DialogResult)Enum.Parse(typeof(DialogResult), m.Value)).ToArray();
      RhUtil.RhinoApp().Print(text + "\n");
      MRhinoGetOption go = new MRhinoGetOption();
      go.SetCommandPrompt(caption);
      go.AcceptNothing(true);
      foreach (DialogResult a in answers)
        go.AddCommandOption(a.ToString());
      switch (go.GetOption())
      {
        case IRhinoGet.result.option:
          return answers[go.Option().m_option_index - 1];
        case IRhinoGet.result.nothing:
          return answers[0];
      }
      return answers.Contains(DialogResult.Cancel) ? DialogResult.Cancel : answers[answers.Length - 1];
    }
  }
}
