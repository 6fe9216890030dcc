/*
 * Two thin command classes pass their arguments on to CFlamingoNXtRhinoSdkRender. The window
 * variant forwards every argument unchanged. The plain render command either renders with no view,
 * an empty rectangle and in-window off, or takes a view and a rectangle.
 */
using System.Drawing;
using MIROZO.OpenNURBS;
using MIROZO.Rhino;

namespace FlamingoNXtNet
{
    public class CFlamingonXtRhinoSdkRenderWindowCommand : CFlamingoNXtRhinoSdkRender
    {
        public CFlamingonXtRhinoSdkRenderWindowCommand(MRhinoDoc doc, MRhinoRenderPlugIn plugin, bool bRenderQuick, MRhinoView render_window_view, Rectangle rect, bool bInWindow, bool inScriptMode)
            : base(doc, plugin, bRenderQuick, render_window_view, rect, bInWindow, inScriptMode)
        {
        }
    }

    public class CFlamingonXtRhinoSdkRenderCommand : CFlamingoNXtRhinoSdkRender
    {
        public CFlamingonXtRhinoSdkRenderCommand(MRhinoDoc doc, MRhinoRenderPlugIn plugin, bool bRenderQuick, bool inScriptMode)
            : base(doc, plugin, bRenderQuick, null, Rectangle.Empty, false, inScriptMode)
        {
        }
        /// <summary>
        /// In-window rendering is on only when a view is given and the rectangle is non-empty, so a
        /// null view or Rectangle.Empty gives false.
        /// </summary>
        public CFlamingonXtRhinoSdkRenderCommand(MRhinoDoc doc, MRhinoRenderPlugIn plugin, bool bRenderQuick, bool inScriptMode, MRhinoView view_to_render, Rectangle r)
            : base(doc, plugin, bRenderQuick, view_to_render, r, (null != view_to_render && !r.IsEmpty), inScriptMode)
        {
        }
    }
}
