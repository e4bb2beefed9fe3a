/*
 * Hosts one control in a drop-down opened just below its owner, and reports on closing whether the
 * user pressed Enter. The KeyDown hook sets the accepted flag before calling Close, so OnClosing
 * and OnClosed both see the flag.
 */
using System.Windows.Forms;

namespace QuickBuilder.Util
{
    /// <summary>
    /// Shows a control in a drop-down under its owner. Enter in the control closes it accepted;
    /// Escape or a click elsewhere closes it aborted. Both events tell which.
    /// </summary>
    public class Popup : ToolStripDropDown
    {
        public delegate void DropDownClosingEventHandler(object sender, PopupClosingEventArgs e);
        public delegate void DropDownClosedEventHandler(object sender, PopupClosedEventArgs e);

        public event DropDownClosingEventHandler DropDownClosing;
        public event DropDownClosedEventHandler DropDownClosed;

        private readonly Control content;
        private readonly Control owner;
        /// <summary>
        /// Set only in content_KeyDown. The closing and closed event arguments receive its
        /// negation.
        /// </summary>
        private bool accepted;

        public Popup(Control content, Control owner)
        {
            this.content = content;
            this.owner = owner;
            Padding = Padding.Empty;
            Items.Add(new ToolStripControlHost(content));
            content.KeyDown += content_KeyDown;
        }

        private void content_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                accepted = true;
                // Marking the key handled keeps the content control from also processing Enter.
                e.Handled = true;
                Close();
            }
        }

        public new void Show()
        {
            // Places the drop-down at the owner's bottom-left corner, then moves focus into the
            // content so that keys reach content_KeyDown.
            Show(owner, 0, owner.Height);
            content.Focus();
        }

        protected override void OnClosing(ToolStripDropDownClosingEventArgs e)
        {
            base.OnClosing(e);
            // Subscribers are called after the base closing logic has run.
            if (DropDownClosing != null)
                DropDownClosing(this, new PopupClosingEventArgs(!accepted));
        }

        protected override void OnClosed(ToolStripDropDownClosedEventArgs e)
        {
            base.OnClosed(e);
            if (DropDownClosed != null)
                DropDownClosed(this, new PopupClosedEventArgs(!accepted));
        }
    }
}
