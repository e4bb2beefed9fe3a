/*
 * Holds one translation diagnostic: its severity, numeric code, message and the project object it
 * concerns. Each constructor fills the fields for one source of error. When `hasPE` is set,
 * `peData` supplies both the message and the caret position; otherwise the message is the stored
 * text followed by the `decodeError` lookup for the code. `Component` builds the label shown for
 * the entry, and `handleDoubleClick` takes the user to that object in the main form.
 */
using System;
using QuickBuilder.SFC;
using System.Windows.Forms;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.QS {
    public class QS4ErrorInfo {

        /// <summary>
        /// An `SFCBase`, `ControllerNode` or `ResourceObjectNode`, or null for project-level
        /// errors.
        /// </summary>
        public Object errorObject;
        readonly QS4ErrorType errorType;
        readonly string message;
        readonly int ecode;
        /// <summary>
        /// Selects whether `Message` and the double-click caret come from `peData`.
        /// </summary>
        readonly bool hasPE = false;
        ParseError peData;

        /// <summary>
        /// With no object, `Component` shows "Project" and a double-click does nothing. The message
        /// is followed by the decoded code text.
        /// </summary>
        public QS4ErrorInfo(QS4ErrorType errorType, string message, int ecode) {
            this.errorType = errorType;
            this.message = message;
            this.ecode = ecode;
            errorObject = null;
        }
        /// <summary>
        /// `message` stays null, and concatenating null adds nothing, so `Message` is just the
        /// table text; for example, 2003 gives "Invalid or duplicate Step/MSB Name".
        /// </summary>
        public QS4ErrorInfo(SFCBase obj, QS4ErrorType errorType, int ecode) {
            errorObject = obj;
            this.errorType = errorType;
            this.ecode = ecode;
        }
        /// <summary>
        /// Code 100 has no table entry, so `Message` is exactly `message`.
        /// </summary>
        public QS4ErrorInfo(SFCBase obj, QS4ErrorType errorType, string message) {
            errorObject = obj;
            this.errorType = errorType;
            this.message = message;
            this.ecode = 100;
        }
        /// <summary>
        /// Codes parse errors as 8000 plus the parser's id, so id 5 becomes 8005. The text comes
        /// from `pe`, not the table.
        /// </summary>
        public QS4ErrorInfo(SFCBase obj, ParseError pe) {
            errorObject = obj;
            peData = pe;
            this.errorType = QS4ErrorType.error;
            this.ecode = 8000 + pe.errid;
            hasPE = true;
        }
        public QS4ErrorInfo(SFCBase obj, QS4Statement stmt, string message) {
            errorObject = obj;
            peData.pos = stmt.pos;
            peData.message = message;
            this.errorType = QS4ErrorType.error;
            this.ecode = 100;
            hasPE = true;
        }
        public QS4ErrorInfo(SFCBase obj, QS4ErrorType errorType, QS4Statement stmt, string message) {
            errorObject = obj;
            peData.pos = stmt.pos;
            peData.message = message;
            this.errorType = errorType;
            this.ecode = 100;
            hasPE = true;
        }
        /// <summary>
        /// `ecode` must be assigned before `decodeError` is called, because the lookup reads it.
        /// </summary>
        public QS4ErrorInfo(SFCBase obj, QS4Statement stmt, int ecode) {
            errorObject = obj;
            this.ecode = ecode;
            peData.pos = stmt.pos;
            // message is same as decodeERROR
            peData.message = decodeError();
            this.errorType = QS4ErrorType.error;
            hasPE = true;
        }
        public QS4ErrorInfo(ControllerNode obj, QS4ErrorType errorType, int ecode) {
            errorObject = obj;
            this.errorType = errorType;
            this.ecode = ecode;
        }
        /// <summary>
        /// `Message` shows `message` followed by the table text for `ecode`, if that code is
        /// listed.
        /// </summary>
        public QS4ErrorInfo(ControllerNode obj, QS4ErrorType errorType,int ecode, string message) {
            errorObject = obj;
            this.errorType = errorType;
            this.ecode = ecode;
            this.message = message;
        }
        public QS4ErrorInfo(ResourceObjectNode obj, QS4ErrorType errorType, string message) {
            errorObject = obj;
            this.errorType = errorType;
            this.message = message;
            this.ecode = 100;
        }

        public QS4ErrorType Severity {
            get { return errorType; }
        }
        public string Message {
            // The `hasPE` branch ignores the `message` field entirely.
            get { if (!hasPE) {
                    return (message + decodeError());
                } else {
                    return peData.message;
                }
            }
        }
        public string Component {
            get {
                if (errorObject == null) {
                    return "Project";
                }
                // `SFCStep` is tested before `IVObject`, so a step is labelled by `FullName`; any
                // object not matched yields "".
                if (errorObject is SFCStep) {
                    return "[" + (errorObject as SFCStep).Page.ToString() + "]." + (errorObject as SFCStep).FullName;
                }
                if (errorObject is IVObject) {
                    return "[" + (errorObject as IVObject).Page.ToString() + "]." + (errorObject as IVObject).ID;
                } 
                if (errorObject is ControllerNode) {
                    return (errorObject as ControllerNode).Text;
                }
                return "";
            }
        }
        public int ErrorNo {
            get {
                return ecode;
            }
        }
        /// <summary>
        /// Codes outside this table, such as 100 or the 8000 range, give an empty string.
        /// </summary>
        string decodeError() {
            switch (ecode) {
                case 2001: return ("Duplicate \'Start Task\'");
                case 2002: return ("Missing \'Start Task\'");
                case 2003: return ("Invalid or duplicate Step/MSB Name");
                case 2004: return ("Step is not connected to a Task, Function or Event");
                case 2005: return ("Step is connected to another step that is not parented to a Task, Function or Event");
                case 2006: return ("Step is connected to another step with a different parent Task, Function or Event");
                case 2007: return ("Resource allocation error (check unassigned)");
                case 2010: return ("Resource is unassigned/undefined - translation cannot continue");
                case 2011: return ("Step name is same as parent (Task, Function or Event) name");
                case 2012: return ("Decision steps must be connected to other steps (both paths)");
                case 2013: return ("Could not allocate volatile integer");
                case 2014: return ("Could not allocate non-volatile integer");
                case 2015: return ("Could not allocate volatile variant");
                case 2016: return ("Could not allocate non-volatile variant");
                case 2017: return ("Could not allocate digital input");
                case 2018: return ("Could not allocate digital output");
                case 2019: return ("Could not allocate analog input");
                case 2020: return ("Could not allocate analog output");
                case 2021: return ("Controller has no name - assign a name before translating");
                case 2022: return ("Statement contains too many string operations - break statement into multiple statements");
                case 2023: return ("Unknown MSB/CSB reference");
                case 2024: return ("Invalid/Duplicate Axis/IPM name - All Axes/IPMs must be given a unique non-\'?\' name");
                case 2025: return ("Unassigned/Undefined Axis or IPM resource in the Project");
                case 2026: return ("MSBs cannot use CSBs and vice-versa");
                case 2027: return ("Only 96 Events allowed (tasks also count as event)");
                case 2028: return ("Unassigned resource in the Project, warning only");
            }
            return ("");
        }
        /// <summary>
        /// Tries a controller node first, then a resource node, then an SFC object; only the first
        /// match acts. For SFC objects, it switches to the page, makes the object the sole
        /// selection and scrolls it into view. It then puts the code editor's caret at
        /// `peData.pos`, or at the start when there is no parse data.
        /// </summary>
        internal void handleDoubleClick() {
            ControllerNode cn = this.errorObject as ControllerNode;

            if (cn != null) {
                cn.Selected = true;
                if (cn.Controller != null) {
                    cn.Controller.Selected = true;
                }
                QBMain.MainForm.resTree.Focus();
                return;
            } 
            
            ResourceObjectNode rn = this.errorObject as ResourceObjectNode;
            if (rn != null) {
                rn.Selected = true;
                QBMain.MainForm.resTree.Focus();
                return;
            } 

            SFCBase obj = this.errorObject as SFCBase;
            if (obj == null) { return; }
            if (obj.Page == null) { return; }
            QBMain.MainForm.changePage(obj.Page);
         
            QBMain.MainForm.projView.Selection.Clear();
            QBMain.MainForm.projView.Selection.Add((this.errorObject as SFCBase));
            QBMain.MainForm.projView.ScrollRectangleToVisible((this.errorObject as SFCBase).Bounds);
            if (this.hasPE) {
                QBMain.MainForm.code.ScrollTo(peData.pos);
                QBMain.MainForm.code.SelectedView.Selection.SelectRange(peData.pos, 0);
                QBMain.MainForm.code.Focus();
            } else {
                QBMain.MainForm.code.ScrollTo(0);
                QBMain.MainForm.code.SelectedView.Selection.SelectRange(0, 0);
                QBMain.MainForm.code.Focus();
            }
        }
    }
}
