/*
 * Text labels for SFC diagram nodes whose double-click and context-menu actions depend on an
 * integer kind passed at construction. Name, task-list and condition labels start in-place text
 * editing, while a decision label flips its text between "True" and "False". getContextMenuItem
 * builds a menu entry whose caption encodes the action and records the view it was asked from.
 * ContextMenuItem_click later reads that caption back to pick the action and, for editing, uses
 * the recorded view. CreateText and CreateEmpty build labels with a fixed 16-unit-high, clipped,
 * non-selectable, non-deletable style.
 */
using System;
using System.Linq;
using Northwoods.Go;
using System.Drawing;
using QuickBuilder;
using System.Windows.Forms;

namespace QuickBuilder.SFC {
    /// <summary>
    /// This class overrides text object so that a doubleclick
    /// either starts in-place editing or inverts a decision state,
    /// depending on the kind of label
    /// </summary>
    public class GoTextQB : GoTextLabel {

        /// <summary>
        /// These kinds choose behaviour in the switches below; ID_unused matches no case, so such a
        /// label ignores double-clicks and its menu item gets an empty caption.
        /// </summary>
        public const int ID_unused = -1;
        public const int ID_name = 0;
        public const int ID_tasklist = 1;
        public const int ID_condition = 2;
        public const int ID_decision = 3;

        /// <summary>
        /// Kept separately from Text: the BG/FG menu items set both, but invertTF changes only
        /// Text, so the two can differ.
        /// </summary>
        public string title;
        private readonly int id;
        /// <summary>
        /// Recorded by getContextMenuItem so the later menu callback, which receives no view, can
        /// start editing in the right one.
        /// </summary>
        private GoView lastView;

        public GoTextQB(int id, string s) {
            this.id = id;
            title = s;
        }

        public override bool OnSingleClick(GoInputEventArgs e, GoView view) {
            return false;
        }

        /// <summary>
        /// Acts only when Editable is set; the click is still reported as unhandled afterwards.
        /// </summary>
        public override bool OnDoubleClick(GoInputEventArgs e, GoView view) {
            if (Editable) {
                switch (id) {
                    case ID_name: {
                        DoBeginEdit(view);
                        break;
                    }
                    case ID_decision: {
                        invertTF();
                        break;
                    }
                    case ID_tasklist: {
                        DoBeginEdit(view);
                        break;
                    }
                    case ID_condition: {
                        DoBeginEdit(view);
                        break;
                    }
                }
            }
            return false;
        }

        public override void DoEndEdit(GoView view) {
            base.DoEndEdit(view);
        }

        public override bool OnContextClick(GoInputEventArgs evt, GoView view) {
            return false;
        }

        /// <summary>
        /// HelperFunction to line up the callback
        /// </summary>
        public MenuItem setContextMenuItem(string descr) {
            MenuItem mi = new MenuItem(descr, ContextMenuItem_click);
            return mi;
        }


        /// <summary>
        /// Returns null when either the label or the view forbids editing, so no menu entry is
        /// shown in that case.
        /// </summary>
        public MenuItem getContextMenuItem(GoView view) {
            if (!CanEdit()) {
                return null;
            }
            if (!view.CanEditObjects()) {
                return null;
            }

            lastView = view;
            string txt = "";
            switch (id) {
                case ID_name: {
                    txt = "edit step/task name";
                    break;
                }
                case ID_tasklist: {
                    txt = "edit task list";
                    break;
                }
                case ID_condition: {
                    txt = "edit condition";
                    break;
                }
                case ID_decision: {
                    txt = "invert decision state";
                    break;
                }
            }
            MenuItem mi = new MenuItem(txt, ContextMenuItem_click);
            return mi;
        }

        /// <summary>
        /// Chooses the action from the caption alone: any caption starting with "edit" begins
        /// editing in lastView, which therefore must have been set by getContextMenuItem first.
        /// </summary>
        void ContextMenuItem_click(object sender, EventArgs e) {
            MenuItem mi = sender as MenuItem;
            if (mi == null) {
                return;
            }
            if (mi.Text.StartsWith("edit")) {
                DoBeginEdit(lastView);
            }
            else {
                // Captions ending in "BG" or "FG" can only come from items built with
                // setContextMenuItem; they rename the label and repaint.
                if (mi.Text.EndsWith("BG")) {
                    title = "Motion Seq (BG)";
                    Text = title;
                    InvalidateViews();
                }
                if (mi.Text.EndsWith("FG")) {
                    title = "Motion Seq (FG)";
                    Text = title;
                    InvalidateViews();
                }
                if (mi.Text.Equals("invert decision state")) {
                    invertTF();
                }
            }
        }

        /// <summary>
        /// Only the exact texts "True" and "False" are swapped; anything else, such as "true", is
        /// left unchanged.
        /// </summary>
        internal void invertTF() {
            switch (Text) {
                case "True": {
                    Text = "False";
                    break;
                }
                case "False": {
                    Text = "True";
                    break;
                }
                default: { 
                    return;
                }
            }
            
        }

        /// <summary>
        /// Creates a text object what the appropriate display properties
        /// </summary>
        public static GoTextQB CreateText(string s, bool editable, int id) {
            GoTextQB text = new GoTextQB(id, s);
            text.EditorStyle = GoTextEditorStyle.TextBox;
            text.Text = s;
            text.Alignment = GoText.AlignCenter;
            text.Selectable = false;          // prevent the text object from being selected
            text.Deletable = false;           // also prevent the text object from being deleted
            text.Editable = editable;         // Editable text
            text.TextColor = Color.Black;
            text.BackgroundColor = Color.LightSteelBlue;
            text.Bold = true;
            text.TransparentBackground = false;
            text.BackgroundOpaqueWhenSelected = false;
            // With auto-resize off and clipping on, long text is cut at the label's width instead
            // of enlarging it.
            text.AutoResizes = false;
            text.Clipping = true;
            text.Wrapping = false;
            text.Bordered = false;
            text.Height = 16.0F;
            return text;
        }

        public static GoTextQB CreateEmpty(int size, int id) {
            // Blank, non-editable label whose height is a multiple of the base 16, e.g. size 3
            // gives 48.
            GoTextQB text = CreateText(null, false, id);
            text.Height = text.Height * size;
            return text;
        }
        
    }

}
