using System;
using System.Windows.Forms;

namespace QuickBuilder.Project
{
    public partial class DebugBoolean
    {
        /// <summary>
        /// Runs action on control on the control's thread; from another thread it is queued there.
        /// </summary>
        private static void InvokeControlAction<T>(T control, Action<T> action) where T : Control
        {
            if (control.InvokeRequired)
                control.BeginInvoke(action, control);
            else
                action(control);
        }
    }
}
