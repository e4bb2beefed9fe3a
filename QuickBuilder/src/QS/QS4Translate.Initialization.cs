/*
 * Builds the controller's startup lines in itable, turns statement trees into GCode lists and
 * checks how large each step's code gets. handleInitialization first emits an __initQS4 call. For
 * each Variable in rtable without a register override, it normalizes the InitialValue and emits a
 * typed register write. Overridden Variables and NVVariables outside the 36000–36999 block are
 * checked for scalar storage and boolean or int type. It then adds a __START_EVENT line for each
 * SFCEvent in otable. translate handles a root statement and its direct children, and runs
 * checkByteLimits only when optimization is none.
 */
#region using
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
#endregion

namespace QuickBuilder.QS {
    public partial class QS4Translate {
        #region Private
        private void handleInitialization(ControllerNode controller) {
            // This is the first itable entry, ahead of every register write and event start; its
            // arguments are the lengths of aiCT and aoCM and the controller's Tick.
            itable.Add("__initQS4(" + aiCT.Length + "," + aoCM.Length + "," + controller.Controller.Tick + ");");
            int tval;
            bool bval;
            double dval;
            float fval;
            foreach (KeyValuePair<string, QS2Resource> pair in rtable) {
                if (pair.Value.obj is Variable) {
                    Variable obj = pair.Value.obj as Variable;
                    // An override of 0 means no override, and only then is an initial value
                    // written; overridden variables are only validated.
                    if (obj.QS2RegisterOverride == 0) {
                        string initial = obj.InitialValue;
                        switch (pair.Value.type) {
                            case ResourceObjectNode.oType.boolean:
                                // An unparsable value falls back to false, and the normalized text
                                // is written back, so "yes" becomes "False" and emits a 0.
                                if (!bool.TryParse(initial, out bval)) {
                                    bval = false;
                                }
                                obj.InitialValue = bval.ToString();
                                itable.Add("_BW(task," + pair.Value.QS2RegNum + ",0,0," + (bval ? "1" : "0") + ");");
                                break;
                            case ResourceObjectNode.oType.@int:
                                // int.TryParse rejects fractions and out-of-range text, so "3.5"
                                // becomes 0 in both the stored InitialValue and the emitted _IW
                                // line.
                                if (!int.TryParse(initial, out tval)) {
                                    tval = 0;
                                }
                                obj.InitialValue = tval.ToString();
                                itable.Add("_IW(task," + pair.Value.QS2RegNum + ",0,0," + tval + ");");
                                break;
                            case ResourceObjectNode.oType.float64:
                                // The parse uses the current culture, so the same text can give
                                // different values on machines with different decimal separators.
                                if (!double.TryParse(initial, out dval)) {
                                    dval = 0;
                                }
                                obj.InitialValue = dval.ToString();
                                // The double and float values are emitted with invariant
                                // formatting; the value stored back into InitialValue keeps the
                                // current culture's formatting.
                                itable.Add("_DW(task," + pair.Value.QS2RegNum + ",0,0," + dval.ToString(CultureInfo.InvariantCulture) + ");");
                                break;
                            case ResourceObjectNode.oType.float32:
                                // A float that parses is stored back with float.ToString, so its
                                // text can change slightly from what was entered.
                                if (!float.TryParse(initial, out fval)) {
                                    fval = 0;
                                }
                                obj.InitialValue = fval.ToString();
                                itable.Add("_FW(task," + pair.Value.QS2RegNum + ",0,0," + fval.ToString(CultureInfo.InvariantCulture) + ");");
                                break;
                            case ResourceObjectNode.oType.@string:
                                // String variables get an empty initial value and no register
                                // write line.
                                obj.InitialValue = @"";
                                break;
                        }
                    } else {
                        // Overrides from 36000 to 36999 inclusive skip both checks; outside that
                        // range each failed check adds its own error, so one variable can produce
                        // two 1103 errors.
                        if ((obj.QS2RegisterOverride < 36000) ||
                            (obj.QS2RegisterOverride > 36999)) {
                            if (pair.Value.storage != ResourceObjectNode.oArray.scalar) {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error,
                                                                               "Cannot 'override' scalar only storage to " +
                                                                               pair.Value.storage +
                                                                               " (use Variant, 36000 block): " + pair.Key + ", " +
                                                                               obj.QS2RegisterOverride, 1103));
                            }
                            if ((pair.Value.type != ResourceObjectNode.oType.boolean) &&
                                (pair.Value.type != ResourceObjectNode.oType.@int)) {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error,
                                                                               "Cannot 'override' integer only storage to " +
                                                                               pair.Value.type +
                                                                               " (use Variant, 36000 block): " + pair.Key + ", " +
                                                                               obj.QS2RegisterOverride, 1103));
                            }
                        }
                    }
                } else if (pair.Value.obj is NVVariable) {
                    NVVariable obj = pair.Value.obj as NVVariable;
                    // NVVariables never get an initial value line here; only a nonzero override is
                    // checked, with the same rules as for Variables.
                    if (obj.QS2RegisterOverride != 0) {
                        if ((obj.QS2RegisterOverride < 36000) ||
                            (obj.QS2RegisterOverride > 36999)) {
                            if (pair.Value.storage != ResourceObjectNode.oArray.scalar) {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error,
                                                                               "Cannot 'override' scalar only storage to " +
                                                                               pair.Value.storage +
                                                                               " (use Variant, 36000 block): " + pair.Key + ", " +
                                                                               obj.QS2RegisterOverride, 1103));
                            }
                            if ((pair.Value.type != ResourceObjectNode.oType.boolean) &&
                                (pair.Value.type != ResourceObjectNode.oType.@int)) {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error,
                                                                               "Cannot 'override' integer only storage to " +
                                                                               pair.Value.type +
                                                                               " (use Variant, 36000 block): " + pair.Key + ", " +
                                                                               obj.QS2RegisterOverride, 1103));
                            }
                        }
                    }
                }
            }

            foreach ( KeyValuePair<string,SFCBase> o in otable ) {
                if ( o.Value is SFCEvent ) {
                    SFCEvent e = o.Value as SFCEvent;
                    itable.Add( @"__START_EVENT(" + e.evtID + @"," + "\u0001" + e.QS2StepName + "\u0001);" );
                }
            }
        }

        /// <summary>
        /// The number for a name is its first-seen position in stepnumbers plus 2, so the first
        /// name gets 0002 and a repeated name keeps its number.
        /// </summary>
        private string makeStepName(string name) {
            if (!stepnumbers.Contains(name)) {
                stepnumbers.Add(name);
            }
            // At optimized_no_debug or above, the number goes into a comment line and the name
            // becomes a label ending in a colon. Otherwise the result is "[0002]" followed by a
            // tab and the name.
            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug) { 
                return string.Format("// [{0:0000}]\r\n", 2 + stepnumbers.IndexOf(name)) + name + @":";
            }
            return string.Format("[{0:0000}]\t",2 + stepnumbers.IndexOf(name)) + name;
        }

        #endregion

        /// <summary>
        /// Transform a given Statement tree to its textual equivalent
        /// </summary>
        /// <param name="sfc">Base SFC step (if statement is not a step)</param>
        /// <param name="stmts">Parsed Statement tree</param>
        /// <param name="code">Textual representation</param>
        /// <param name="recursive">Is this a recursive call</param>
        public void translate(SFCBase sfc, QS4Statement stmts, List<GCode> code, bool recursive) {
            // SSI is reset on every call, but firstLine is true only for a non-recursive call.
            SSI = 0;
            firstLine = !recursive;
            // The root statement is translated with true; for steps and blocks, each direct child
            // is then translated with false.
            translateSingle(sfc, stmts, code, true);
            if ((stmts is QS4SFCStep) || (stmts is BlockStatement)) {
                foreach (QS4Statement t in stmts.statements) {
                    translateSingle(sfc, t, code, false);
                }
            }
            // Byte limits are checked only when optimization is none.
            if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none) {
                checkByteLimits(sfc, code);
            }
        }

        private static void checkByteLimits(SFCBase sfc, IEnumerable<GCode> code) {
            // Each segment starts at 2 bytes and adds bc of every QS2. A QS2_Label ends the
            // segment: it is checked against 254 and the count resets to 2. For example, 2 + 250 +
            // 5 = 257 raises the error.
            int bytecount = 2;
            foreach (GCode g in code) {
                if (g is QS2) {
                    QS2 step = g as QS2;
                    bytecount += step.bc;
                }
                if (g is QS2_Label) {
                    if (bytecount > 254) {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error,
                                                                       "Step too complex: break into multiple steps"));
                    }
                    bytecount = 2;
                }
                // Each entry's ecode is checked by a separate recursive call with its own count,
                // so nested bytes never add to the outer total.
                checkByteLimits(sfc, g.ecode);
            }
            // This check covers the last segment after the final label, or the whole list if it
            // has no label.
            if (bytecount > 254) {
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, QS4ErrorType.error,
                                                               "Step too complex: break into multiple steps"));
            }
        }
    }
}
