using System;
using System.Windows.Forms;

namespace QuickBuilder
{
    /// <summary>
    /// A flat button that shows its border only while the mouse is over it.
    /// </summary>
    public class SensitiveButton : Button
    {
        public SensitiveButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            FlatAppearance.BorderSize = 1;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            FlatAppearance.BorderSize = 0;
            base.OnMouseLeave(e);
        }
    }
}
