/*
 * Popup menu tool whose caption is the given text, while its key is made unique with a new GUID.
 * It has helpers that add child tools both to this menu and to its toolbar manager, either at the
 * end or at a sorted position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace QuickBuilder.Util {
    public class SmartPMI : PopupMenuTool {
        /// <param name="text">user friendly string</param>
        public SmartPMI(String text)
            : base(Guid.NewGuid() + "-" + text) {
            this.SharedProps.Caption = text;
        }

        /// <param name="text">user friendly string</param>
        /// <param name="icon">icon constant</param>
        public SmartPMI(String text, int icon) : this(text) {
            this.SharedProps.Caption = text;
            // Sets the small image from the icon value.
            this.SharedProps.AppearancesSmall.Appearance.Image = icon;
        }

        public void Add(ToolBase item) {
            // Registers the tool with the manager only when its key is not there yet, then always
            // adds it to this menu.
            if (this.ToolbarsManager.Tools.IndexOf(item.Key) < 0) {
                this.ToolbarsManager.Tools.Add(item);
            }
            this.Tools.Add(item);
        }

        public void AddSorted(SmartCM mgr, ToolBase item) {
            mgr.AddToManager(this);
            mgr.AddToManager(item);
            // Inserts at the index SmartUtil.Bisect returns, once mgr has registered both this
            // menu and the item.
            this.Tools.InsertTool(SmartUtil.Bisect(this.Tools, item), item.Key);
        }

        public Boolean Enabled {
            get {
                return this.SharedProps.Enabled;
            }
            set {
                this.SharedProps.Enabled = value;
            }
        }

        public int Count {
            get { return this.Tools.Count; }
        }
    }

}
