/*
 * Turns translated statement trees into lines of output code and handles some follow-up tasks for
 * the translator. dumpTranslation walks a QS4Statement tree depth-first and passes each
 * statement's code to dumpTranslation_QS2 or dumpTranslation_C, appending text to one shared list.
 * The controller's optimization level decides how step boundaries are written: at
 * optimized_no_debug or above they become C code with yield checks, otherwise dashed separator
 * lines. renameLabel rewrites label references at line ends, logTranslationError records errors
 * against the current translation target, and addControllerDebugSymbol parses symbol text into the
 * main form's symbol list.
 */
using System.Collections.Generic;
using QuickBuilder.Project;
using QuickBuilder.SFC;
using System.Windows.Forms;
using System;
using QuickScope;
using ActiproSoftware.SyntaxEditor;
using Token = ActiproSoftware.SyntaxEditor.Token;
using NotSupportedException = System.NotSupportedException;

namespace QuickBuilder.QS
{
	public partial class QS4Translate
    {
        /// <summary>
        /// Rewrites, in place, each line that ends with a space followed by oldLabel so it ends
        /// with newLabel instead; in optimized modes the label must also be followed by a
        /// semicolon. Only the end of a line is matched, so the same label elsewhere in a line
        /// stays untouched.
        /// </summary>
        static void renameLabel(IList<string> QS2code, string oldLabel, string newLabel, ControllerNode activeController)
        {
			int y;
            for (y = 0; y < QS2code.Count; y++)
            {
                // The "|" sentinel marks the line end, so IndexOf finds the label only as the
                // final token. Example: "\t\tgoto s3;" becomes "\t\tgoto s3;|", the search for "
                // s3;|" hits the space, and the line is rebuilt as "\t\tgoto " plus newLabel plus
                // ";".
                string stmt = QS2code[y] + "|";
                if (activeController.Controller.Optimization >= ProjectResources.ControllerResource.optimizeTypes.optimized_no_debug)
                {
                    int idx = stmt.IndexOf(" " + oldLabel + ";|");
                    if (idx >= 0)
                        QS2code[y] = QS2code[y].Substring(0, idx + 1) + newLabel + ';';
                }
                else
                {
                    int idx = stmt.IndexOf(" " + oldLabel + "|");
                    if (idx >= 0)
                        QS2code[y] = QS2code[y].Substring(0, idx + 1) + newLabel;
                }
            }
        }

        /// <summary>
        /// Reads the translatingObject and translatingStatement fields at call time, so the error
        /// is tied to whatever they hold at that moment.
        /// </summary>
        public void logTranslationError(string message)
        {
            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, message));
        }

        /// <summary>
        /// Pre-order walk: a statement's step header comes first, then its own code, then each
        /// sub-statement in order. A null statement adds nothing, and step headers are written only
        /// for QS2 output.
        /// </summary>
        private void dumpTranslation(List<string> codeArray, QS4Statement statement, bool isQS2)
        {
            if (statement == null)
                return;
            if (statement.stepname != null)
            {
                if (isQS2)
                {
                    string stepname = makeStepName(statement.stepname);
                    codeArray.Add(stepname);
                    if (activeController.Controller.Optimization >= ProjectResources.ControllerResource.optimizeTypes.optimized_no_debug)
                    {
                        // Optimized step header: resets the step lock, first-pass and step-timeout
                        // flags, then places the label stepname + "_ctc_01".
                        stepname = "\t\t// *** START NEW STEP ***\r\n" +
                                    "\t\tstepUnlocked = 1; Q4T(task)->firstPass = 1; start_of_step_timeout_flag = 0;\r\n" +
                                    statement.stepname + "_ctc_01:";
                        codeArray.Add(stepname);
                        // The emitted C calls stepYield while the step is unlocked and the task is
                        // not in TASK_LL_RUN, and jumps to ___exitThread on a nonzero result.
                        // Otherwise it releases the lock for the next pass.
                        codeArray.Add("\t\tif (stepUnlocked) {\r\n\t\t\tif (task->state != TASK_LL_RUN) { if (stepYield(task)) { /* kill thread */ goto ___exitThread; } } \r\n\t\t}\r\n\t\telse { /* release lock */ stepUnlocked = 1; }");
                        codeArray.Add("\t\t/*-----------------------------------------------------------------*/");
                        codeArray.Add("\t\t/*-----------------------------------------------------------------*/");
                    }
                    else
                    {
                        codeArray.Add("\t\t---------------------------------------------------------------------");
                        codeArray.Add("\t\t---------------------------------------------------------------------");
                    }
                }
            }
            if (isQS2)
                dumpTranslation_QS2(codeArray, statement.code);
            else
                dumpTranslation_C(codeArray, statement.code);
            foreach (QS4Statement subStatement in statement.statements)
            {
                dumpTranslation(codeArray, subStatement, isQS2);
            }
        }

        /// <summary>
        /// Writes QS2 entries as lines indented by two tabs. QS2ES entries get a step header
        /// followed by their nested ecode, and QS2_Label entries get the same kind of header.
        /// Entries that are neither QS2ES nor QS2 are dropped.
        /// </summary>
        private void dumpTranslation_QS2(List<string> codeArray, IEnumerable<GCode> code)
        {
            // After a goto is written, further gotos are skipped until a label is written. For
            // example, goto A, x, goto B, label L, goto C writes goto A, x, the header for L and
            // goto C. The flag is local, so each recursive call for nested ecode starts with it
            // cleared.
            bool labelNeeded = false;
            string cname;
            foreach (GCode gcode in code)
            {
                if (gcode is QS2ES)
                {
                    cname = makeStepName(gcode.ToString());
                    codeArray.Add(cname);
                    if (activeController.Controller.Optimization >= ProjectResources.ControllerResource.optimizeTypes.optimized_no_debug)
                    {

                        codeArray.Add("\t\tif (stepUnlocked) {\r\n\t\t\tif (task->state != TASK_LL_RUN) { if (stepYield(task)) { /* kill thread */ goto ___exitThread; } } \r\n\t\t}\r\n\t\telse { /* release lock */ stepUnlocked = 1; }");
                        codeArray.Add("\t\t/*-----------------------------------------------------------------*/");
                        codeArray.Add("\t\t/*-----------------------------------------------------------------*/");
                    }
                    else
                    {
                        codeArray.Add("\t\t---------------------------------------------------------------------");
                        codeArray.Add("\t\t---------------------------------------------------------------------");
                    }
                    dumpTranslation_QS2(codeArray, ((QS2ES)gcode).ecode);
                }
                if (gcode is QS2)
                {
                    if (!(gcode is QS2_Goto) || !labelNeeded)
                    {
                        if (gcode is QS2_Goto)
                            labelNeeded = true;
                        if (gcode is QS2_Label)
                        {
                            cname = makeStepName(gcode.ToString());
                            codeArray.Add(cname);
                            if (activeController.Controller.Optimization >= ProjectResources.ControllerResource.optimizeTypes.optimized_no_debug)
                            {

                                codeArray.Add("\t\tif (stepUnlocked) {\r\n\t\t\tif (task->state != TASK_LL_RUN) { if (stepYield(task)) { /* kill thread */ goto ___exitThread; } } \r\n\t\t}\r\n\t\telse { /* release lock */ stepUnlocked = 1; }");
                                codeArray.Add("\t\t/*-----------------------------------------------------------------*/");
                                codeArray.Add("\t\t/*-----------------------------------------------------------------*/");
                            }
                            else
                            {
                                codeArray.Add("\t\t---------------------------------------------------------------------");
                                codeArray.Add("\t\t---------------------------------------------------------------------");
                            }
                            labelNeeded = false;
                        }
                        else
                            codeArray.Add("\t\t" + gcode);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only entries of type C and writes their text with no indentation.
        /// </summary>
        private static void dumpTranslation_C(ICollection<string> codeArray, IEnumerable<GCode> code)
        {
            foreach (GCode gcode in code)
                if (gcode is C)
                    codeArray.Add(gcode.ToString());
        }

        /// <summary>
        /// Expects at least four comma-separated fields: register or object number, property
        /// number, symbol type and name. Example: { 12, 3, 1, \"speed\" } splits into "{ 12", " 3",
        /// " 1" and " \"speed\" }", and trimming braces, spaces, backslashes and quotes gives 12,
        /// 3, 1 and speed. Fewer than four fields throws IndexOutOfRangeException, a non-numeric
        /// field throws FormatException, and a name containing a comma is cut at that comma.
        /// </summary>
        private void addControllerDebugSymbol(string symString)
        {
            LorriRio.Symbol controllerSymbol = new LorriRio.Symbol();
            char[] delimiters = { '{', '}', ' ', '\\', '"' };
            symString = symString.Trim();
            string[] parts = symString.Split(',');
            parts[0] = parts[0].Trim(delimiters);
            parts[1] = parts[1].Trim(delimiters);
            parts[2] = parts[2].Trim(delimiters);
            parts[3] = parts[3].Trim(delimiters);
            controllerSymbol.RegisterOrObjectNumber = Convert.ToInt32(parts[0]);
            controllerSymbol.PropertyNumber = Convert.ToInt32(parts[1]);
            controllerSymbol.SymbolType = Convert.ToInt32(parts[2]);
            controllerSymbol.Name = parts[3];
            // The symbol is appended without checking for duplicates.
            QBMain.MainForm.controllerSymbols.Add(controllerSymbol);
        }
    }
}
