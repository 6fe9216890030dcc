using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MIROZO.WinForms
{
    /// <summary>
    /// Component kept in a control's container that remembers the control it sets up, so it is
    /// disposed together with that control's components.
    /// </summary>
    public class InitializeControlsComponent : Component
    {
        private Control m_Control;

        public InitializeControlsComponent()
        {
        }

        public InitializeControlsComponent(IContainer container)
        {
            if (container != null)
                container.Add(this);
        }

        public Control AttachedToControl
        {
            get { return m_Control; }
            set { m_Control = value; }
        }
    }
}
