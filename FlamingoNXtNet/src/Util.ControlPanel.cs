using System;
using ArNxtToolkit;
using MIROZO.WinForms;

namespace FlamingoNXtNet
{
  public static partial class Util
  {
    /// <summary>The render engine's toolkit object.</summary>
    public static MArToolkit Toolkit()
    {
      return FlamingoNXt().Toolkit;
    }

    /// <summary>A value for a numeric control: NaN gives 0, values beyond decimal's range its limits.</summary>
    public static decimal ClampDecimal(float f)
    {
      return RMAUI_Util.ClampDecimal(f);
    }

    public static decimal ClampDecimal(double d)
    {
      return RMAUI_Util.ClampDecimal(d);
    }
  }
}
