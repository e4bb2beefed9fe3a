/*
 * Defines a checkable toolbar tool whose caption is the given text. The constructor overloads
 * chain together to add the checked state, then the tooltip and tag.
 */
using System;
using System.Windows.Forms;


using Infragistics.Win.UltraWinToolbars;
using Infragistics.Shared;

namespace QuickBuilder.Util
{
    public class SmartCMI : StateButtonTool
    {
        public SmartCMI(string text)
            : base(System.Guid.NewGuid() + "-" + text)
        {
            this.SharedProps.Caption = text;
        }
        public SmartCMI(string text, bool status)
            : this(text)
        {
            this.Checked = status;
        }
        public SmartCMI(string text, string tooltip, bool status, object tag)
            : this(text, status)
        {
            this.SharedProps.ToolTipText = tooltip;
            this.SharedProps.Tag = tag;
        }
    }
}
