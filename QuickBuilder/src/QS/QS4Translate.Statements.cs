/*
 * Turns one parsed chart statement into generated code items by switching on the statement's id
 * and appending to a list owned by the caller. Each case checks its operands against shared lookup
 * tables: the resource table through isResourceDefined and getResourceForString, otable for
 * functions, tasks and events, ipos for axes, and sbs. A failed check is reported to QS4ErrorDS
 * and the case returns. Control-flow cases build QS2ES blocks joined by gotos and labels, and they
 * call translate for nested bodies. So breakStack, continueStack, firstLine, stepStartEntries and
 * start_of_step_timeout_flag persist across calls, and firstLine must be set before each step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
using CTExceptionProcessing;
using QuickScope;

namespace QuickBuilder.QS
{
    public partial class QS4Translate
    {
        /// <summary>
        /// Translates one chart statement into generated code items appended to code. Any rule
        /// violation is reported to QS4ErrorDS with the step and statement, and the method returns
        /// without emitting that statement's code. Wrong operand counts return silently with no
        /// error. startOfStep is passed through by callers but not read here.
        /// </summary>
        public void translateSingle(QuickBuilder.SFC.SFCBase sfc, QS4Statement stmt, List<GCode> code, bool startOfStep)
        {
            // SSI is reset for every statement, so any counter it holds starts at zero again for
            // each statement.
            SSI = 0;

            // Records the statement being translated so helpers called below, such as assign,
            // conditional and rewriteExpr, can refer to it.
            translatingStatement = stmt;

            // ss.sd holds the operands as plain objects, and what each slot means depends on the
            // id. Most cases read slots with 'as string' or 'as string[]', so an operand of
            // another type arrives as null. The counter and motion cases call ToString instead, so
            // a numeric operand reaches them as its text.
            SData ss = stmt.data;

            // A statement with no parsed data produces no code. It also leaves firstLine
            // untouched, so the step-start entry goes to the next statement that has data.
            if (ss == null)
                return;

            // Only the first statement with data in a step records a step-start entry. That entry
            // holds the atable count at that moment, which marks where this step's table entries
            // begin.
            if (firstLine)
            {
                // Clearing the timeout flag at a step's start means a 'timeout' in an earlier step
                // does not carry into this one.
                start_of_step_timeout_flag = 0;
                // Both branches add the same entry. The listed control-flow ids are kept separate
                // so they can be given different handling without touching the default.
                switch (ss.id)
                {
                    // Each entry pairs the chart's FullName, the atable count and the id of this
                    // first statement. The entry therefore also records which kind of statement
                    // opens the step, even though both branches build it the same way.
                    case Q4.SFC4_GOTO:
                    case Q4.SFC4_IF_GOTO:
                    case Q4.SFC4_IF_THEN:
                    case Q4.SFC4_IF_THEN_ELSE:
                    case Q4.SFC4_REPEAT_UNTIL:
                    case Q4.SFC4_DONE:
                    case Q4.SFC4_WHEN_GOTO:
                        stepStartEntries.Add(new stepEntry(sfc.FullName, atable.Count, ss.id));
                        break;

                    default:
                        stepStartEntries.Add(new stepEntry(sfc.FullName, atable.Count, ss.id));
                        break;
                }

                // Cleared so later statements in the same step do not add another start entry. The
                // caller must set it again before the next step.
                firstLine = false;
            }



            // Every case ends in its own return or break, and the switch has no default branch. An
            // id without a case here emits nothing and reports nothing, so a new statement kind
            // produces no code until a case is added for it.
            switch (ss.id)
            {
                // Separators produce no code.
                case Q4.SFC4_SEP:
                case Q4.SFC4_CSEP:
                    break;

                #region Assignments

                // "<-" assignment: the target, when it is a known resource, must be declared
                // indirect. A name that is not a known resource skips this check and goes straight
                // to assign.
                case Q4.SFC4_ASSIGN_INDIRECT:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // The lookup is guarded by isResourceDefined, so target can be
                        // dereferenced on the next line without a null test. A name that fails the
                        // guard skips the indirect check and goes straight to assign.
                        if (isResourceDefined(ss.sd[0] as string))
                        {
                            QS2Resource target = getResourceForString(ss.sd[0] as string);
                            // For a defined target only the indirect flag is tested, not its type
                            // or storage. For example, 'p <- q' with p declared indirect passes
                            // and reaches assign. With p declared as a plain resource it is
                            // reported, and no code is emitted for the statement.
                            if (!target.indirect)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "An indirect variable is required: " + ss.sd[0]));
                                return;
                            }
                        }

                        // At Lazy or higher, a debug info item is emitted before the code so the
                        // controller can show which source statement is running. Every case below
                        // follows this pattern.
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            // The fourth argument of debugHeaderEmbedded is the keyword for the
                            // statement kind; other cases pass 'set ', 'goto ' or 'call '. It is
                            // empty here, and the target, operator and value are appended to h
                            // instead, so the header reads like the source line.
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "");
                            // Single-line statements pass true to both debugHeaderUpdate and
                            // debugTrailer. The looping and jumping forms further down pass false,
                            // and their one-time opening headers pass 0 with no trailer. Within
                            // one debug item the header and the trailer always get the same bool.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " <- " + ss.sd[1], true) + debugTrailer(true)));
                        }

                        // The "<-" operator is passed through, so assign decides what indirect
                        // storage means in the generated code.
                        assign(code, ss.sd[0] as string, "<-", ss.sd[1] as string);
                        return;
                    }

                // Plain assignment. Writing to a digital or analog input is rejected. Other
                // resource kinds, and names that are not resources, such as expressions and
                // literals, pass through.
                case Q4.SFC4_ASSIGN:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        if (isResourceDefined(ss.sd[0] as string))
                        {
                            QS2Resource target = getResourceForString(ss.sd[0] as string);
                            // The input test runs only when obj is not null. A defined resource
                            // whose obj is null is therefore never refused as an input and goes on
                            // to the debug item and assign.
                            if (target.obj != null)
                            {
                                // Only DigitalInput and AnalogInput are refused. Every other kind
                                // of project object behind a defined name passes this test, so
                                // outputs and variables can be assigned.
                                if (target.obj is ProjectResources.DigitalInput || target.obj is ProjectResources.AnalogInput)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Assignment attempted to input: " + ss.sd[0]));
                                    return;
                                }
                            }
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "");
                            // The text is built from the operands as written, before assign
                            // rewrites anything. The debug view therefore shows the source form,
                            // for example 'x = y + 1', not the generated expression.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " = " + ss.sd[1], true) + debugTrailer(true)));
                        }

                        // This assign overload appends to code itself. The overload without a code
                        // list returns a string instead, and the return, for, delay and timeout
                        // cases wrap that string in QS2_Store36990 themselves.
                        assign(code, ss.sd[0] as string, "=", ss.sd[1] as string);
                        return;
                    }

                // "+=". The right-hand side is checked only for text starting with "string", after
                // trimming. Any other way of naming a string value passes this check.
                case Q4.SFC4_ADD_ASSIGN:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // value keeps its original spacing when passed to assign. The Trim below
                        // is applied only for the test and does not change what is emitted.
                        string value = ss.sd[1] as string;
                        // For example, '  string1' trims to 'string1' and is rejected, while '5'
                        // or 'x * 2' passes. Only the right-hand side is examined. The target in
                        // sd[0] is not looked at here.
                        if (value.Trim().StartsWith("string"))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Cannot use +=/-= for strings: " + value));
                            return;
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "");
                            // Unlike "-=", this header is built with false. That value changes
                            // only the debug annotation, not the generated arithmetic.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " += " + ss.sd[1], false) + debugTrailer(false)));
                        }

                        assign(code, ss.sd[0] as string, "+=", value);
                        return;
                    }

                // "-=". It follows the same string check as "+=".
                case Q4.SFC4_SUB_ASSIGN:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        string value = ss.sd[1] as string;
                        // The test and the message are the same as for '+=', so one error text
                        // covers both compound operators.
                        if (value.Trim().StartsWith("string"))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Cannot use +=/-= for strings: " + value));
                            return;
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " -= " + ss.sd[1], true) + debugTrailer(true)));
                        }

                        // Apart from the operator string and the debug flag, this case emits
                        // exactly what the '+=' case emits.
                        assign(code, ss.sd[0] as string, "-=", value);
                        return;
                    }

                // 'store' puts its operands in the opposite order from '=': sd[0] is the value and
                // sd[1] is the destination. Both the input check and assign use sd[1] as the
                // target.
                case Q4.SFC4_STORE:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        if (isResourceDefined(ss.sd[1] as string))
                        {
                            // Only the destination in sd[1] is looked up. The value in sd[0] may
                            // be any expression and is passed to assign as written.
                            QS2Resource target = getResourceForString(ss.sd[1] as string);
                            if (target.obj != null)
                            {
                                if (target.obj is ProjectResources.DigitalInput || target.obj is ProjectResources.AnalogInput)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Assignment attempted to input: " + ss.sd[1]));
                                    return;
                                }
                            }
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "");
                            // The debug text puts the destination first, so the header reads 'dest
                            // = value' rather than in the order the operands are stored in sd.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[1] + " = " + ss.sd[0], true) + debugTrailer(true)));
                        }

                        assign(code, ss.sd[1] as string, "=", ss.sd[0] as string);
                        return;
                    }

                // 'set' takes a list of targets in sd[0] and a value token in sd[1]. Each target
                // gets its own assign. An input target is reported but still assigned, so one bad
                // target does not stop the rest.
                case Q4.SFC4_SET:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // sd[0] must be a string array here. If it is anything else, targets is
                        // null and the loop below throws.
                        string[] targets = ss.sd[0] as string[];

                        // One debug item covers the whole statement and is added before any target
                        // is assigned, so the per-target code that follows shares a single source
                        // line.
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "set ");
                            // Concatenating the array puts its type name into the debug text, not
                            // the target names.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ss.sd[1], true) + debugTrailer(true)));
                        }

                        // Targets are assigned in array order. An empty array emits only the debug
                        // item, when debug items are on, and no assignment at all.
                        foreach (string target in targets)
                        {
                            if (isResourceDefined(target))
                            {
                                QS2Resource tr = getResourceForString(target);
                                // As in '=', a resource with a null obj is not treated as an input
                                // and is assigned without being reported.
                                if (tr.obj != null)
                                {
                                    if (tr.obj is ProjectResources.DigitalInput || tr.obj is ProjectResources.AnalogInput)
                                    {
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                            "'set' attempted on input: " + target));
                                    }
                                }
                            }

                            // The "____" prefix marks the value as a token for assign to resolve,
                            // not as a user expression.
                            assign(code, target, "=", "____" + ss.sd[1]);
                        }
                        return;
                    }

                // setbit/clrbit with a constant bit number. An input target is reported but
                // translation continues, so later checks may report the same statement again.
                case Q4.SFC4_SETBIT:
                case Q4.SFC4_CLRBIT:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // Here sd[0] is the bit and sd[1] is the target. This is the reverse of
                        // the assignment cases, where sd[0] is always the target.
                        string bit = ss.sd[0] as string;
                        string target = ss.sd[1] as string;

                        // This input check uses the full target text. The existence and int checks
                        // further down use only the part before '['. So for an element target the
                        // two checks may look up different names.
                        if (isResourceDefined(target))
                        {
                            QS2Resource tr = getResourceForString(target);
                            if (tr.obj != null)
                            {
                                if (tr.obj is ProjectResources.DigitalInput || tr.obj is ProjectResources.AnalogInput)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "'setbit/clrbit' attempted on input: " + target));
                                }
                            }
                        }

                        // A bit given as a number is normalised to the BIT name. For example "7"
                        // becomes "BIT7". Only 0..31 is accepted, so "32" or "-1" is an error.
                        // Text starting with "BIT" is used as given and not range-checked.
                        if (!bit.StartsWith("BIT"))
                        {
                            int bitNumber;
                            // int.TryParse with its default style allows surrounding whitespace
                            // and a leading sign. So ' +7 ' parses to 7 and becomes 'BIT7', while
                            // '-1' parses and then fails the range test below.
                            if (int.TryParse(bit, out bitNumber))
                            {
                                // For example, 0 gives 'BIT0' and 31 gives 'BIT31'. The value 32
                                // parses but falls outside, and it is reported with the text as
                                // written.
                                if (bitNumber >= 0 && bitNumber <= 31)
                                {
                                    bit = "BIT" + bitNumber;
                                }
                                else
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Invalid bit number in setbit/clrbit: " + bit));
                                    return;
                                }
                            }
                            else
                            {
                                // Text that is neither a BIT name nor an integer, such as 'n' or
                                // '3.5', is rejected here. A bit chosen at run time needs the
                                // setebit/clrebit form further down.
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Invalid bit number in setbit/clrbit: " + bit));
                                return;
                            }
                        }

                        // For an element such as "flags[3]", only "flags" is looked up, because
                        // the resource table holds array names, not elements.
                        string baseName = target;
                        if (baseName.Contains("["))
                        {
                            // IndexOf returns the first '['. For 'tbl[1][2]', baseName becomes
                            // 'tbl', while assign still receives the full 'tbl[1][2]'.
                            int bracket = baseName.IndexOf('[');
                            baseName = target.Substring(0, bracket);
                        }

                        // This is the first point that rejects an unknown target. The input check
                        // above skips names it cannot find instead of reporting them.
                        if (!isResourceDefined(baseName))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown variable in setbit/clrbit: " + target));
                            return;
                        }

                        // Only int resources can take bit masks. Other types are rejected before
                        // any code is emitted.
                        if (getResourceForString(baseName).type != ResourceObjectNode.oType.@int)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Variable must be integer in setbit/clrbit: " + target));
                            return;
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            if (ss.id == Q4.SFC4_SETBIT)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "setbit ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ss.sd[1], true) + debugTrailer(true)));
                            }
                            else
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "clrbit ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ss.sd[1], true) + debugTrailer(true)));
                            }
                        }

                        // Set ORs in the named mask. Clear ANDs with the "N" form of the same
                        // name, so the two tokens must stay paired: "____BIT7" for set and
                        // "____NBIT7" for clear.
                        if (ss.id == Q4.SFC4_SETBIT)
                        {
                            assign(code, target, "|=", "____" + bit);
                            return;
                        }

                        assign(code, target, "&=", "____N" + bit);
                        return;
                    }

                // setebit/clrebit take the bit as an expression, not a constant, so no 0..31 check
                // is possible here. The range depends on the runtime value.
                case Q4.SFC4_SETEBIT:
                case Q4.SFC4_CLREBIT:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // This form does no BIT-name normalisation. The bit text goes into the
                        // shift expression unchanged, whatever it contains.
                        string bit = ss.sd[0] as string;
                        string target = ss.sd[1] as string;

                        if (isResourceDefined(target))
                        {
                            QS2Resource tr = getResourceForString(target);
                            if (tr.obj != null)
                            {
                                if (tr.obj is ProjectResources.DigitalInput || tr.obj is ProjectResources.AnalogInput)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "'setbit/clrbit' attempted on input: " + target));
                                }
                            }
                        }

                        string baseName = target;
                        if (baseName.Contains("["))
                        {
                            int bracket = baseName.IndexOf('[');
                            baseName = target.Substring(0, bracket);
                        }

                        if (!isResourceDefined(baseName))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown variable in setebit/clrebit: " + target));
                            return;
                        }

                        if (getResourceForString(baseName).type != ResourceObjectNode.oType.@int)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Variable must be integer in setebit/clrebit: " + target));
                            return;
                        }

                        // Wrapping in extra parentheses keeps operator precedence inside the bit
                        // expression. For example, bit "i+1" gives "(1 << (i+1))" rather than "(1
                        // << i+1)".
                        string mask = "(1 << (" + bit + "))";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            if (ss.id == Q4.SFC4_SETEBIT)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "setebit ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ss.sd[1], true) + debugTrailer(true)));
                            }
                            else
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "clrebit ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ss.sd[1], true) + debugTrailer(true)));
                            }
                        }

                        if (ss.id == Q4.SFC4_SETEBIT)
                        {
                            // For bit 'i+1' on target x, assign receives ('x', '|=', '(1 <<
                            // (i+1))'). The clear branch passes '~' in front of the same mask,
                            // giving '~(1 << (i+1))'.
                            assign(code, target, "|=", mask);
                            return;
                        }

                        // Clearing uses the complement of the same mask, so only that one bit is
                        // cleared.
                        assign(code, target, "&=", "~" + mask);
                        return;
                    }

                #endregion

                // Function calls. Each variant needs an exact sd length: QSCRIPT 1, CALLR 2, CALL
                // 2, CALLSR 3. The four separate checks each return only for their own id.
                case Q4.QSCRIPT:
                case Q4.SFC4_CALLR:
                case Q4.SFC4_CALL:
                case Q4.SFC4_CALLSR:
                    {
                        if (ss.sd.Length != 1)
                        {
                            if (ss.id == Q4.QSCRIPT)
                                return;
                        }

                        // Trace for CALL with two operands: 2 != 1 but the id is not QSCRIPT. Then
                        // 2 != 2 is false in the next two tests. Finally 2 != 3, but the id is not
                        // CALLSR, so translation continues. CALLSR with two operands reaches the
                        // last test and returns.
                        if (ss.sd.Length != 2)
                        {
                            if (ss.id == Q4.SFC4_CALLR)
                                return;
                        }


                        if (ss.sd.Length != 2)
                        {
                            if (ss.id == Q4.SFC4_CALL)
                                return;
                        }

                        if (ss.sd.Length != 3)
                        {
                            if (ss.id == Q4.SFC4_CALLSR)
                                return;

                        }

                        // fname has three uses: it is the otable key, the text between the \x0001
                        // markers in the creation code, and the name shown in error messages.
                        string fname = ss.sd[0] as string;

                        // param starts as an empty array. This way QSCRIPT and CALLR reach the
                        // count check with n = 0, and the argument loop below runs zero times.
                        string[] param = new string[0];
                        // This relies on the numeric order of the Q4 ids. Every id at or above
                        // SFC4_CALL reads its argument list from sd[1]. Lower ids, QSCRIPT and
                        // CALLR, pass no arguments.
                        if (ss.id >= Q4.SFC4_CALL)
                            param = ss.sd[1] as string[];

                        // ContainsKey is tested first, so the indexer on the next lines is only
                        // used with a key that is present. An absent name is reported and the case
                        // returns.
                        if (otable.ContainsKey(fname) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown function: " + fname));
                            return;
                        }

                        // The name must exist in otable and also be an SFCFunction. A task or
                        // event with the same name is reported as an unknown function.
                        SFCFunction cf = otable[fname] as SFCFunction;
                        if (cf == null)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown function: " + fname));
                            return;
                        }

                        // The argument count must equal the declared parameter count exactly.
                        // Defaults and variable arguments are not supported.
                        int n = param.Length;
                        // For example, a function declared with two parameters and called as f(a)
                        // gives n = 1 and is rejected. Called as a plain QSCRIPT it gives n = 0
                        // and is also rejected.
                        if (cf.ParamCount != n)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Parameter count mismatch calling: " + fname));
                            return;
                        }

                        // For the "store to" forms the destination is sd[1] for CALLR and sd[2]
                        // for CALLSR. It must be a global int scalar, because the return value is
                        // written by register number after the called task runs.
                        QS2Resource stack = null;
                        // stack stays null for QSCRIPT and CALL. That null is what later skips the
                        // $_RETURNVALUE write.
                        if (ss.id == Q4.SFC4_CALLR || ss.id == Q4.SFC4_CALLSR)
                        {
                            // The same id test picks the destination operand in the lookup, the
                            // read and the error text. A new 'store to' form has to be handled in
                            // all three places.
                            if (isResourceDefined((ss.id == Q4.SFC4_CALLR ? (ss.sd[1] as string) : (ss.sd[2] as string))))
                            {
                                stack = getResourceForString((ss.id == Q4.SFC4_CALLR ? (ss.sd[1] as string) : (ss.sd[2] as string)));

                                // Both conditions must hold: int type and scalar storage. An int
                                // vector or a scalar of another type is reported, and
                                // TypeAndStorage names the kind that was found.
                                if (stack.type != ResourceObjectNode.oType.@int ||
                                    stack.storage != ResourceObjectNode.oArray.scalar)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Functions return integer scalars, not " + stack.TypeAndStorage));
                                    return;
                                }

                                // A non-null localName marks a local or parameter. Those belong to
                                // the caller's frame and are rejected as return targets.
                                if (stack.localName != null)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Functions must 'store to' global variables, not locals or parameters"));
                                    return;
                                }
                            }
                            else
                            {
                                // A name that is not a resource at all, such as an expression,
                                // cannot receive the return value and is reported as unknown.
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown resource: " + (ss.id == Q4.SFC4_CALLR ? (ss.sd[1] as string) : (ss.sd[2] as string))));
                                return;
                            }
                        }

                        // The emitted C block creates the callee task. At Lazy or higher it sets
                        // waitFunction on the caller before creation. If creation fails, it
                        // reports through _IW, clears the flag and returns, so the caller does not
                        // wait on a task that never started.
                        string inl = "{ TASK* t; ";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            inl += " Q4T(task)->waitFunction = 1; t = CREATEFUNCTION(task, \x0001" + fname + "\x0001); if (t == NULL) { _IW(NULL, 200, 0, 0, 9999); Q4T(task)->waitFunction = 0; return; } ";
                        }
                        else
                        {
                            // Below Lazy the callee is tracked through doTT slot 0 with a count of
                            // 1 instead of waitFunction. The task name is wrapped in \x0001
                            // markers, which later processing of the inline text relies on.
                            inl += "t = CREATETASK(task,\x0001" + fname + "\x0001); Q4T(task)->doTT[0]=t->taskHandle; Q4T(task)->doTTCount=1; ";
                        }

                        // c is the zero-based parameter index. It only advances after an argument
                        // has been written successfully.
                        int c = 0;
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {

                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "call ");
                            // The opening header text follows the source form: the bare name,
                            // 'store to' with the destination, the argument list in parentheses,
                            // or both. The closing header inside the wait block repeats the same
                            // text with false and a trailer.
                            switch (ss.id)
                            {
                                case Q4.QSCRIPT:
                                    // The pre-call header passes 0 and has no trailer. The
                                    // matching closing header is added inside the wait block
                                    // further down.
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], 0)));
                                    break;
                                case Q4.SFC4_CALLR:
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " store to " + ss.sd[1], 0)));
                                    break;
                                case Q4.SFC4_CALL:
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " (" + ss.sd[1] + ")", 0)));
                                    break;
                                case Q4.SFC4_CALLSR:
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " (" + ss.sd[1] + ") store to " + ss.sd[2], 0)));
                                    break;
                            }
                        }

                        // Each argument is written into the new task's parameter slots before the
                        // task is resumed. A mismatch reports one error and stops the loop. The
                        // call code is still emitted, with the remaining parameters left
                        // unwritten.
                        foreach (string arg in param)
                        {
                            // Arguments are matched to declarations by position only. getParam(c)
                            // returns the declaration of cf's parameter at index c.
                            QS2Resource spec = cf.getParam(c);
                            // Indirect parameters pass a reference: the argument must be a plain
                            // global resource of the same type and storage, and its register
                            // number is what gets written. Expressions cannot be passed by
                            // reference.
                            if (spec.indirect)
                            {
                                if (isResourceDefined(arg))
                                {
                                    QS2Resource r = getResourceForString(arg);
                                    // Locals and parameters of the caller cannot be passed by
                                    // reference, because the callee runs as its own task and a
                                    // register number of a frame slot would not reach the caller's
                                    // frame.
                                    if (QuickBuilder.SFC.TFE.isLocal(r) || QuickBuilder.SFC.TFE.isParameter(r))
                                    {
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                            "Parameter #" + (c + 1) + " is a parameter or local and cannot be passed to: " + fname));
                                        // break leaves the whole argument loop. c is not advanced,
                                        // and later arguments are neither checked nor written.
                                        break;
                                    }
                                    else if (r.type == spec.type)
                                    {
                                        // Both type and storage must match. For example, an int
                                        // vector passed to an indirect int vector parameter is
                                        // accepted. An int scalar passed to that parameter fails
                                        // on storage.
                                        if (r.storage == spec.storage)
                                        {
                                            // val is the register number as decimal text.
                                            // rewriteParameter builds a write of it into parameter
                                            // spec of task t. The final true is used for every
                                            // by-reference write in this case, including the
                                            // return slot below.
                                            string val = r.QS2RegNum.ToString();
                                            string ins = rewriteParameter(spec, "t", val, true);

                                            // Each generated write is closed with '; ', so the
                                            // block stays a sequence of C statements up to the
                                            // resume appended after the loop.
                                            inl += ins + "; ";
                                        }
                                        else
                                        {
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                            "Parameter #" + (c + 1) + " does not match target storage calling: " + fname));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                            "Parameter #" + (c + 1) + " does not match target type calling: " + fname));
                                        break;
                                    }
                                }
                                else
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Cannot pass the expression '" + arg + "' calling indirect: " + fname));
                                    break;

                                }
                            }
                            else
                            {
                                // Value parameters must be scalars. The argument expression is
                                // rewritten for the declared type and evaluated in the caller
                                // before the task starts.
                                if (spec.storage == ResourceObjectNode.oArray.scalar)
                                {
                                    bool bdv;

                                    string expr = rewriteExpr(null, arg, spec.type, out bdv);
                                    // The final false is used for every by-value write, in
                                    // contrast with the true used when a register number is
                                    // written.
                                    string ins = rewriteParameter(spec, "t", expr, false);

                                    inl += ins + "; ";
                                }
                                else
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Cannot pass vectors/tables by value calling: " + fname));
                                    break;
                                }
                            }
                            // c counts only arguments that were written. After a break it still
                            // holds the index of the argument that failed.
                            c++;
                        }

                        // The return destination's register number is passed as the callee's
                        // $_RETURNVALUE parameter, so the callee's 'return' writes straight into
                        // it.
                        if (stack != null)
                        {
                            inl += rewriteParameter(getResourceForString("$_RETURNVALUE"), "t", stack.QS2RegNum.ToString(), true)
                                + "; ";
                        }

                        // The thread is marked initialized and resumed last, after every parameter
                        // and the return slot have been written. Resuming earlier would let the
                        // callee read unset parameters.
                        inl += " TASK_THREADS[Q4T(t)->taskThread_index].initialized = 1; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);}";

                        // The creation code runs once. Control then enters a wait block that loops
                        // on itself until waitFunction reports the callee has finished, and then
                        // continues at the label l.
                        code.Add(new QS2_Store36990(inline(inl)));
                        // es and l each take a serial from uniqueSN when they are built. es is the
                        // wait block, and l is where the code after the call statement starts.
                        QS2ES es = new QS2ES(uniqueSN);
                        QS2_Label l = new QS2_Label(uniqueSN);
                        // The goto into es is added immediately before es itself. So es is entered
                        // by an explicit jump and can be re-entered by its own goto at the end.
                        code.Add(new QS2_Goto(es));
                        code.Add(es);

                        // The generated wait test is "return waitFunction(task)": a non-zero
                        // result leaves the loop, and zero stays in it.
                        string iret = inlineConditional("return waitFunction(task)");

                        // The closing header goes into es.ecode. It is part of the block that
                        // repeats while waiting, not part of the one-time creation code.
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "call ");
                            switch (ss.id)
                            {
                                case Q4.QSCRIPT:
                                    es.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], false) + debugTrailer(false)));
                                    break;
                                case Q4.SFC4_CALLR:
                                    es.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " store to " + ss.sd[1], false) + debugTrailer(false)));
                                    break;
                                case Q4.SFC4_CALL:
                                    es.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " (" + ss.sd[1] + ")", false) + debugTrailer(false)));
                                    break;
                                case Q4.SFC4_CALLSR:
                                    es.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " (" + ss.sd[1] + ") store to " + ss.sd[2], false) + debugTrailer(false)));
                                    break;
                            }
                        }

                        // Wait loop: evaluate the condition, jump to l when it is non-zero,
                        // otherwise jump back to the same block.
                        es.ecode.Add(new QS2_Store36991(iret));
                        es.ecode.Add(new QS2_IfNZ36991(l));
                        es.ecode.Add(new QS2_Goto(es));

                        // l is appended after es. The statements that follow the call are placed
                        // at l and run only after the wait ends.
                        code.Add(l);
                        return;
                    }

                // goto. The sd length is 2, where sd[1] is an optional marker. An unresolvable
                // destination returns without emitting code, because findDestination is expected
                // to report that itself.
                case Q4.SFC4_GOTO:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }
                        QuickBuilder.SFC.SFCBase s = findDestination(sfc, stmt, ss.sd[0] as string);
                        if (s == null)
                        {
                            return;
                        }

                        // Inside a non-module chart with a marker present, at PsuedoEagerPlus or
                        // higher, the jump uses QS2_TGoto to the current sfc instead of a plain
                        // jump to the destination step.
                        if (!(sfc is SFCModule) && ss.sd[1] != null && activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "goto ");
                                switch (ss.id)
                                {
                                    case Q4.SFC4_GOTO:
                                        // On this path the header names sfc.FullName, the current
                                        // chart, rather than the destination written in sd[0].
                                        code.Add(new QS2_INFO(debugHeaderUpdate(h + sfc.FullName, false) + debugTrailer(false)));
                                        break;
                                }
                            }
                            // The transaction lock is released before leaving the step on every
                            // goto path, so the lock is never held across a step change.
                            code.Add(new QS2_TUNLOCK());
                            code.Add(new QS2_TGoto(sfc));
                        }
                        else
                        {
                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "goto ");
                                switch (ss.id)
                                {
                                    case Q4.SFC4_GOTO:
                                        code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], false) + debugTrailer(false)));
                                        break;
                                }
                            }
                            code.Add(new QS2_TUNLOCK());
                            // On this path the jump goes straight to the resolved step s, after
                            // the same unlock.
                            code.Add(new QS2_Goto(s));
                        }
                        return;
                    }

                // Bypass jumps to the step named in this step's transition text. The name is taken
                // as the last space-separated word before the first ';'. For example, "goto Step4;
                // x" gives "Step4".
                case Q4.SFC_BYPASS:
                    {
                        // sd must have exactly one operand, even though the destination is read
                        // from the chart's transition text and not from sd.
                        if (ss.sd.Length != 1)
                        {
                            return;
                        }
                        string xtcode = sfc.TransitionCodeAsText;
                        int i = xtcode.IndexOf(';');
                        // If there is no ';' or it is at position 0, or if there is no space
                        // before it, no bypass code is emitted.
                        if (i <= 0)
                            return;
                        xtcode = xtcode.Substring(0, i);
                        // Trace for 'goto Step4; x': the first ';' is at index 10, so the prefix
                        // is 'goto Step4'. The last space is at index 4, and Substring(5) gives
                        // 'Step4'. For 'Step4;' the prefix has no space, i is -1 and the case
                        // returns.
                        i = xtcode.LastIndexOf(' ');
                        if (i <= 0)
                            return;
                        xtcode = xtcode.Substring(i + 1);
                        QuickBuilder.SFC.SFCBase s = findDestination(sfc, stmt, xtcode);
                        if (s == null)
                        {
                            return;
                        }
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "goto ");
                            // The header says 'next' instead of a step name. The same unlock and
                            // plain jump as goto follow.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + "next", false) + debugTrailer(false)));
                        }
                        code.Add(new QS2_TUNLOCK());
                        code.Add(new QS2_Goto(s));
                        return;
                    }

                // 'return' is legal only inside a function. It writes the value, or 0 for a bare
                // return, to $_RETURNVALUE under lock and then enters a block that ends the task.
                case Q4.SFC4_SCRIPT:
                case Q4.SFC4_SCRIPT_VAR:
                    {
                        // The test is on parentTFE, not on the step sfc. So whether 'return' is
                        // accepted depends on the kind of chart that owns the step being
                        // translated.
                        if (parentTFE is SFCFunction)
                        {
                            QS2ES sx = new QS2ES(uniqueSN);

                            string what;
                            // SCRIPT returns the literal '0'. SCRIPT_VAR passes sd[0] as written,
                            // so assign may receive any expression text. Neither form checks sd's
                            // length.
                            if (ss.id == Q4.SFC4_SCRIPT)
                                what = "0";
                            else
                                what = ss.sd[0] as string;

                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "return");
                                if (ss.id == Q4.SFC4_SCRIPT)
                                {
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h, false) + debugTrailer(false)));
                                }
                                else
                                {
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h + " " + ss.sd[0], false) + debugTrailer(false)));
                                }
                            }

                            // The lock is taken before writing the return value, so the write and
                            // the task end are not separated by a task switch.
                            code.Add(new QS2_TLOCK());
                            // This assign overload returns text instead of adding to code, so it
                            // can be wrapped in QS2_Store36990 between the lock and the jump.
                            code.Add(new QS2_Store36990(assign(
                                "$_RETURNVALUE",
                                "=", what)));

                            // sx is reached only through this goto and holds nothing but QS2_Done,
                            // which is the same ending that 'done' builds.
                            code.Add(new QS2_Goto(sx));

                            code.Add(sx);

                            sx.ecode.Add(new QS2_Done());

                        }
                        else
                        {
                            // Outside a function the statement is reported and produces no code.
                            // It does not fall back to ending the task.
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'return' statement is only allowed in functions"));
                        }
                        return;
                    }

                // 'if … goto'. sd[0] is the condition and sd[1] the destination. A null
                // destination is not rejected here, unlike plain goto.
                case Q4.SFC4_IF_GOTO:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // e is the evaluation block. x is the label where the following statements
                        // continue when the condition is zero.
                        QS2ES e = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);


                        QuickBuilder.SFC.SFCBase s = findDestination(sfc, stmt, ss.sd[1] as string);

                        // The debug info is built now but added inside the evaluation block, so it
                        // is shown each time the condition is evaluated, not only once.
                        QS2_INFO ifDebugInfo = null;
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "if ");
                            switch (ss.id)
                            {
                                case Q4.SFC4_IF_GOTO:
                                    ifDebugInfo = new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " goto " + ss.sd[1], false) + debugTrailer(false));
                                    // This lock is added before the jump into e, and only at
                                    // optimized_no_debug or higher. Inside e another lock follows
                                    // every evaluation.
                                    code.Add(new QS2_TLOCK());
                                    break;
                            }
                        }

                        code.Add(new QS2_Goto(e));

                        code.Add(e);
                        string icond = conditional(ss.sd[0] as string);
                        if (ifDebugInfo != null)
                        {
                            e.ecode.Add(ifDebugInfo);
                        }

                        // Evaluate, lock, branch to the destination step on non-zero, otherwise
                        // fall through to x and the following statements.
                        e.ecode.Add(new QS2_Store36991(icond));
                        e.ecode.Add(new QS2_TLOCK());
                        e.ecode.Add(new QS2_IfNZ36991(s));

                        // The zero path leaves e by an explicit goto to x. x is placed in code
                        // right after e.
                        e.ecode.Add(new QS2_Goto(x));

                        code.Add(x);
                        return;
                    }

                // 'if … then'. The then-part is a nested statement translated into its own block
                // d. Both paths meet at label x.
                case Q4.SFC4_IF_THEN:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        QS2ES e = new QS2ES(uniqueSN);
                        QS2ES d = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);

                        // A single-statement 'if' whose then-part has no data would produce an
                        // empty branch, so it is rejected as zero-length.
                        if (stmt.type.Equals("SingleStatement"))
                        {
                            // Only one level is inspected. A then-part of type 'SingleStatement'
                            // with null data is rejected. A then-part of another type is accepted
                            // even when it holds no statements.
                            QS4Statement s = ss.sd[1] as QS4Statement;
                            if (s.data == null && s.type.Equals("SingleStatement"))
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'if' statement is zero length after 'then'."));
                                return;
                            }
                        }

                        QS2_INFO ifDebugInfo = null;
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "if ");
                            switch (ss.id)
                            {
                                case Q4.SFC4_IF_THEN:
                                    ifDebugInfo = new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " then " + ss.sd[1], false) + debugTrailer(false));
                                    code.Add(new QS2_TLOCK());
                                    break;
                            }
                        }

                        // As in 'if … goto', the goto into e is added just before e. The lock
                        // ahead of it exists only at optimized_no_debug or higher.
                        code.Add(new QS2_Goto(e));

                        code.Add(e);
                        string icond = conditional(ss.sd[0] as string);
                        if (ifDebugInfo != null)
                        {
                            e.ecode.Add(ifDebugInfo);
                        }

                        e.ecode.Add(new QS2_Store36991(icond));
                        // A non-zero result runs the then-block d. Zero goes straight to x and
                        // skips d entirely.
                        e.ecode.Add(new QS2_IfNZ36991(d));
                        e.ecode.Add(new QS2_Goto(x));

                        // The code order is e, d, x, so the then-code sits between the test and
                        // the join label.
                        code.Add(d);
                        // The nested body is translated recursively. Loops and jumps inside it see
                        // the current break and continue stacks.
                        translate(sfc, ss.sd[1] as QS4Statement, d.ecode, true);
                        // The then-block ends with its own goto to x, the same label the zero path
                        // reaches. Both paths then continue with the statements after the 'if'.
                        d.ecode.Add(new QS2_Goto(x));

                        code.Add(x);
                        return;
                    }

                // 'if … then … else' uses three blocks: e evaluates, d runs the then-part, g runs
                // the else-part, and both end at x.
                case Q4.SFC4_IF_THEN_ELSE:
                    {
                        if (ss.sd.Length != 3)
                        {
                            return;
                        }

                        // In code order, e tests, d holds the then-part, g holds the else-part,
                        // and x joins them.
                        QS2ES e = new QS2ES(uniqueSN);
                        QS2ES d = new QS2ES(uniqueSN);
                        QS2ES g = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);

                        QS2_INFO ifDebugInfo = null;
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "if ");
                            switch (ss.id)
                            {
                                case Q4.SFC4_IF_THEN_ELSE:
                                    ifDebugInfo = new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " then " + ss.sd[1] + " else " + ss.sd[2], false) + debugTrailer(false));
                                    code.Add(new QS2_TLOCK());
                                    break;
                            }
                        }

                        code.Add(new QS2_Goto(e));
                        code.Add(e);

                        string icond = conditional(ss.sd[0] as string);
                        if (ifDebugInfo != null)
                        {
                            e.ecode.Add(ifDebugInfo);
                        }

                        e.ecode.Add(new QS2_Store36991(icond));
                        // This lock comes after the result is stored and before the branch, so it
                        // is taken on both the then path and the else path.
                        e.ecode.Add(new QS2_TLOCK());
                        e.ecode.Add(new QS2_IfNZ36991(d));
                        // At Lazy or higher an extra lock is added on the false path and at the
                        // end of each branch, so both branches re-enter x holding the lock.
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            e.ecode.Add(new QS2_TLOCK());
                        }
                        e.ecode.Add(new QS2_Goto(g));

                        code.Add(d);

                        // The then-part comes from sd[1] and goes into d.ecode. The else-part
                        // comes from sd[2] and goes into g.ecode. Both are translated with the
                        // current loop stacks, so a break inside either binds to an enclosing
                        // loop.
                        translate(sfc, ss.sd[1] as QS4Statement, d.ecode, true);

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            d.ecode.Add(new QS2_TLOCK());
                        }
                        d.ecode.Add(new QS2_Goto(x));

                        code.Add(g);
                        translate(sfc, ss.sd[2] as QS4Statement, g.ecode, true);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            g.ecode.Add(new QS2_TLOCK());
                        }

                        // The else-block also ends at x, so the join label is reached from both
                        // branches.
                        g.ecode.Add(new QS2_Goto(x));

                        code.Add(x);
                        return;
                    }

                // 'while … repeat': the condition is tested before each pass. break goes to x and
                // continue goes back to the test e. Both are pushed before the body is translated
                // so nested break and continue resolve to this loop.
                case Q4.SFC4_REPEAT_UNTIL:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        QS2ES e = new QS2ES(uniqueSN);
                        QS2ES d = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);


                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "while ");
                            switch (ss.id)
                            {
                                case Q4.SFC4_REPEAT_UNTIL:
                                    // The opening header passes 0, has no trailer and is emitted
                                    // once before the loop. The header with a trailer inside e is
                                    // shown on every pass.
                                    code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " repeat", 0)));
                                    break;
                            }
                        }

                        breakStack.Push(new QS2_Goto(x));
                        continueStack.Push(new QS2_Goto(e));

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            // This lock before entering e is separate from the lock taken inside e
                            // after each test.
                            code.Add(new QS2_TLOCK());
                        }
                        code.Add(new QS2_Goto(e));
                        code.Add(e);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "while ");
                            switch (ss.id)
                            {
                                case Q4.SFC4_REPEAT_UNTIL:
                                    e.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " repeat", false) + debugTrailer(false)));
                                    break;
                            }
                        }
                        // Zero exits to x and non-zero runs the body d. The body ends by unlocking
                        // and jumping back to e, so the lock is not held between passes.
                        string icond = conditional(ss.sd[0] as string);
                        e.ecode.Add(new QS2_Store36991(icond));
                        e.ecode.Add(new QS2_TLOCK());
                        // QS2_IfZ36991 jumps when the stored result is zero. For example, with
                        // 'n<3' and n equal to 3 the test is false and control leaves to x. With n
                        // equal to 2 the body d runs.
                        e.ecode.Add(new QS2_IfZ36991(x));
                        e.ecode.Add(new QS2_Goto(d));

                        code.Add(d);
                        // The body comes from sd[1], and the condition is sd[0].
                        translate(sfc, ss.sd[1] as QS4Statement, d.ecode, true);
                        d.ecode.Add(new QS2_TUNLOCK());
                        d.ecode.Add(new QS2_Goto(e));
                        // x is added after d, so break's goto to x and the zero exit both land
                        // after the whole loop.
                        code.Add(x);

                        // Popped in reverse of the push order, so an enclosing loop's targets are
                        // restored.
                        continueStack.Pop();
                        breakStack.Pop();
                        return;
                    }

                // 'for' and 'for … by'. FOR needs 4 operands (var, start, end, body). FORBY needs
                // 5 (var, start, end, step, body). The step defaults to 1.
                case Q4.SFC4_FOR:
                case Q4.SFC4_FORBY:
                    {
                        string by = "1";
                        QS4Statement asg = null;

                        // Length and id are tested together. A four-operand FORBY fails the second
                        // test and a five-operand FOR fails the first. Each then returns with no
                        // code.
                        if (ss.sd.Length != 4 && ss.id == Q4.SFC4_FOR)
                        {
                            return;
                        }

                        if (ss.sd.Length != 5 && ss.id == Q4.SFC4_FORBY)
                        {
                            return;
                        }

                        // Built unconditionally, but only added at Lazy or higher.
                        string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "for ");
                        if (ss.id == Q4.SFC4_FOR)
                        {
                            // For FOR the body is sd[3]. For FORBY the step takes sd[3] and the
                            // body moves to sd[4].
                            asg = ss.sd[3] as QS4Statement;

                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                // This header is added once, as part of the statement's one-time
                                // code ahead of block b.
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " = " + ss.sd[1] + " to " + ss.sd[2] + " repeat", false) + debugTrailer(false)));// 2531 Legacy Debug Header
                            }
                        }
                        else
                        {
                            by = ss.sd[3] as string;
                            asg = ss.sd[4] as QS4Statement;

                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " = " + ss.sd[1] + " to " + ss.sd[2] + " by " + ss.sd[3] + " repeat", false) + debugTrailer(false)));// 2551 Legacy Debug Header
                            }
                        }

                        // Blocks: b initialises the variable once, c tests, d runs the body, e
                        // adds the step. continue goes to c, which skips the increment in e.
                        QS2ES b = new QS2ES(uniqueSN);
                        QS2ES c = new QS2ES(uniqueSN);
                        QS2ES d = new QS2ES(uniqueSN);
                        QS2ES e = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);

                        breakStack.Push(new QS2_Goto(x));
                        continueStack.Push(new QS2_Goto(c));

                        // b is entered only through this goto, so the start value is assigned
                        // once. After that the loop cycles through c, d and e.
                        code.Add(new QS2_Goto(b));

                        code.Add(b);
                        // The start value sd[1] goes to the loop variable sd[0] through the
                        // string-returning assign with '='.
                        string ins2 = assign(ss.sd[0] as string, "=", ss.sd[1] as string);
                        b.ecode.Add(new QS2_Store36990(ins2));

                        b.ecode.Add(new QS2_Goto(c));

                        // c is the target of the first entry from b and of every return from e.
                        code.Add(c);

                        // asg and by are set again to the same values as above. This keeps the
                        // loop test's header consistent with the first header.
                        if (ss.id == Q4.SFC4_FOR)
                        {
                            asg = ss.sd[3] as QS4Statement;
                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                // The header is repeated inside c, so it is shown each time the
                                // loop test runs, not only on first entry.
                                c.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " = " + ss.sd[1] + " to " + ss.sd[2] + " repeat", false) + debugTrailer(false)));// 2689 Legacy Debug Header
                            }
                        }
                        else
                        {
                            by = ss.sd[3] as string;
                            asg = ss.sd[4] as QS4Statement;
                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                c.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " = " + ss.sd[1] + " to " + ss.sd[2] + " by " + ss.sd[3] + " repeat", false) + debugTrailer(false)));// 2690 Legacy Debug Header
                            }
                        }

                        // Exit test "sign2(by,(var) - (end))>0". It leaves the loop once the
                        // variable has passed the end in the direction of the step. For example,
                        // var 11, end 10, by 1 gives sign2(1, 1) > 0, so the loop exits. With by
                        // -1 and var 0, end 1, it also exits.
                        string[] ar = new string[7];
                        // For variable i, end 10 and step 2 the joined text is 'sign2(2,(i) -
                        // (10))>0'. For a FOR statement the default step gives 'sign2(1,(i) -
                        // (10))>0'.
                        ar[0] = "sign2(";
                        ar[1] = by;
                        ar[2] = ",(";
                        ar[3] = ss.sd[0] as string;
                        ar[4] = ") - (";
                        ar[5] = ss.sd[2] as string;
                        ar[6] = "))>0";
                        // The joined text goes through conditional in the same way as a condition
                        // written in the source.
                        string icond = conditional(string.Concat(ar));
                        c.ecode.Add(new QS2_Store36991(icond));

                        // The lock follows the stored result and comes before the exit branch, so
                        // it is taken whichever way the branch goes.
                        c.ecode.Add(new QS2_TLOCK());
                        // Non-zero leaves to x. Zero runs the body.
                        c.ecode.Add(new QS2_IfNZ36991(x));
                        c.ecode.Add(new QS2_Goto(d));

                        code.Add(d);
                        // d is reached only when the exit test is zero, and it always ends by
                        // jumping to e, which steps the variable.
                        translate(sfc, asg, d.ecode, true);
                        d.ecode.Add(new QS2_Goto(e));

                        code.Add(e);

                        // The step is parenthesised so an expression step such as "a-1" adds as a
                        // whole.
                        string ins = assign(ss.sd[0] as string, "+=", "(" + by + ")");
                        // For variable i and step 2, assign receives ('i', '+=', '(2)').
                        e.ecode.Add(new QS2_Store36990(ins));
                        // e goes back to c, so the exit test runs again after every step.
                        e.ecode.Add(new QS2_Goto(c));

                        // x is placed after e. Both the non-zero exit test and any break land
                        // there.
                        code.Add(x);

                        continueStack.Pop();
                        breakStack.Pop();
                        return;

                    }

                // 'repeat … until': the body in sd[0] runs before the first test, so it always
                // runs at least once. continue goes to the test block b.
                case Q4.SFC4_REPEAT:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // The letters swap roles compared with 'for': here c is the body and b is
                        // the test.
                        QS2ES b = new QS2ES(uniqueSN);
                        QS2ES c = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);

                        breakStack.Push(new QS2_Goto(x));
                        // continue targets the test b. A continue in the body skips the rest of
                        // the body but still evaluates the until-condition.
                        continueStack.Push(new QS2_Goto(b));


                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "repeat ( ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ") until (" + ss.sd[1] + ")", false) + debugTrailer(false)));
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            code.Add(new QS2_TLOCK());
                        }
                        // Control enters the body c directly. b is reached only from the end of c
                        // or by continue.
                        code.Add(new QS2_Goto(c));

                        code.Add(c);
                        // The body is sd[0] and the condition is sd[1]. This is the reverse of
                        // 'while … repeat', where sd[0] is the condition.
                        translate(sfc, ss.sd[0] as QS4Statement, c.ecode, true);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            c.ecode.Add(new QS2_TLOCK());
                        }
                        c.ecode.Add(new QS2_Goto(b));

                        code.Add(b);

                        // The until-condition is evaluated in b, after the body has run.
                        string icond = conditional(ss.sd[1] as string);
                        b.ecode.Add(new QS2_Store36991(icond));

                        // The extra header and Legacy lock apply only when the body has
                        // statements. An empty body goes straight to the test.
                        if ((ss.sd[0] as QS4Statement).statements.Count != 0)
                        {
                            if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "repeat ( ");
                                b.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + ") until (" + ss.sd[1] + ")", false) + debugTrailer(false)));// 2800 Legacy Debug Header
                            }
                            // This lock depends on optimization being none and on a non-empty
                            // body. The lock after the branch below depends only on
                            // optimized_no_debug or higher.
                            if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)
                            {
                                b.ecode.Add(new QS2_TLOCK());
                            }
                        }

                        // A zero (false) result repeats the body c. A true result leaves to x.
                        b.ecode.Add(new QS2_IfZ36991(c));
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            // This lock is added after the zero branch, so only the path that
                            // leaves the loop passes through it.
                            b.ecode.Add(new QS2_TLOCK());
                        }
                        b.ecode.Add(new QS2_Goto(x));

                        code.Add(x);

                        continueStack.Pop();
                        breakStack.Pop();
                        return;
                    }

                // break and continue jump to the target at the top of the stack, so they always
                // bind to the innermost enclosing loop. The lock is released first because the
                // target block expects to start unlocked.
                case Q4.SFC4_BREAK:
                    {
                        // The stacks are fields shared by the whole translation, so this test sees
                        // loops that enclose the statement through nested translate calls. An
                        // empty stack means no loop is being translated around it.
                        if (breakStack.Count == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'break' encountered outside a loop"));
                            return;
                        }
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "break");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h, false) + debugTrailer(false)));
                        }
                        code.Add(new QS2_TUNLOCK());
                        // Peek leaves the target on the stack. So every break in one loop body
                        // adds the same QS2_Goto object to its code list.
                        code.Add(breakStack.Peek());
                        return;
                    }

                case Q4.SFC4_CONTINUE:
                    {
                        // Same test as break, made against continueStack.
                        if (continueStack.Count == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'continue' encountered outside a loop"));
                            return;
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "continue");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h, false) + debugTrailer(false)));
                        }
                        code.Add(new QS2_TUNLOCK());
                        code.Add(continueStack.Peek());
                        return;
                    }

                // 'delay': zero $_DELAYTIMER once, then loop in e until it reaches the given
                // value.
                case Q4.SFC4_DELAY:
                    {
                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        QS2ES e = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "delay = ");
                            // The opening header passes 0 and has no trailer. The header inside e,
                            // with its trailer, is shown on every pass of the wait.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], 0)));
                        }

                        // The lock is added before the timer reset in every mode. Only the kind of
                        // store item used for the reset depends on the mode.
                        code.Add(new QS2_TLOCK());
                        // Outside Legacy mode, the reset uses the noFirstPass form, so the timer
                        // reset is not repeated on the first pass.
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                            code.Add(new QS2_Store36990(assign(
                                "$_DELAYTIMER",
                                "=", "0")));
                        else
                            code.Add(new QS2_Store36990_noFirstPass(assign(
                                "$_DELAYTIMER",
                                "=", "0")));

                        // A plain delay clears the timeout flag, so a timeout set earlier in the
                        // step no longer applies after the delay.
                        start_of_step_timeout_flag = 0;

                        // e is entered once after the reset, and its own goto repeats only the
                        // test. So the timer is not zeroed again while waiting.
                        code.Add(new QS2_Goto(e));
                        code.Add(e);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "delay = ");
                            e.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], false) + debugTrailer(false)));
                        }
                        // Continues to x only when "$_DELAYTIMER<(value)" is false. For example,
                        // with a delay of 500 it waits until the timer reaches 500. The value is
                        // parenthesised so expressions compare whole.
                        e.ecode.Add(new QS2_Store36991(conditional("$_DELAYTIMER<(" + ss.sd[0] + ")")));
                        e.ecode.Add(new QS2_IfZ36991(x));
                        e.ecode.Add(new QS2_Goto(e));

                        code.Add(x);
                        return;
                    }

                // 'timeout': when $_DELAYTIMER exceeds the limit, the step jumps to the
                // destination in sd[1]. Otherwise it falls through to the next statements. It is
                // rejected in Legacy mode.
                case Q4.SFC4_TIMEOUT:
                    {
                        // The Legacy check comes before the length check. Under optimization none,
                        // every timeout statement is reported, whatever its operands.
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'timeout' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        QS2ES e = new QS2ES(uniqueSN);
                        QS2_Label x = new QS2_Label(uniqueSN);

                        // A destination that cannot be found ends the case without code, as in
                        // plain goto.
                        QuickBuilder.SFC.SFCBase s = findDestination(sfc, stmt, ss.sd[1] as string);
                        if (s == null)
                        {
                            return;
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "timeout = ");
                            // As with delay, the opening header passes 0 and has no trailer.
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], 0)));
                        }


                        // The lock and the goto into e follow the same pattern as delay. Here,
                        // though, e does not loop back to itself.
                        code.Add(new QS2_TLOCK());
                        code.Add(new QS2_Goto(e));
                        code.Add(e);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "timeout = ");
                            e.ecode.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], false) + debugTrailer(false)));
                        }
                        // The extra argument 1 distinguishes this timer reset from the delay
                        // reset. The flag records that a timeout is active in this step.
                        e.ecode.Add(new QS2_Store36990(assign(
                        "$_DELAYTIMER", "=", "0"), 1));
                        // The flag is set at translation time. It stays 1 for the rest of the step
                        // unless a later delay clears it, and the next step's first statement
                        // resets it to 0.
                        start_of_step_timeout_flag = 1;
                        e.ecode.Add(new QS2_TLOCK());
                        // For a limit of 1000 the condition text is '$_DELAYTIMER>(1000)'. The
                        // limit is parenthesised so that an expression compares as a whole.
                        e.ecode.Add(new QS2_Store36991(conditional("$_DELAYTIMER>(" + ss.sd[0] + ")")));
                        // With the limit not yet exceeded, control moves on to x. Once it is
                        // exceeded, the code unlocks and jumps away.
                        e.ecode.Add(new QS2_IfZ36991(x));
                        // The unlock is only on the jump path. The fall-through to x keeps the
                        // lock taken just before the test.
                        e.ecode.Add(new QS2_TUNLOCK());
                        e.ecode.Add(new QS2_Goto(s));

                        code.Add(x);
                        return;
                    }

                // rotate/shift across a range of flag registers. sd[0] is the direction, where "2"
                // means right and anything else means left. sd[1] and sd[2] are the first and last
                // flags, and sd[3] is an optional count, default 1.
                case Q4.SFC4_ROTATE:
                case Q4.SFC4_SHIFT:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'rotate' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 4)
                        {
                            return;
                        }

                        // direction is read with ToString, so both the number 2 and the text '2'
                        // select right. Any other value, such as '1', selects left.
                        string direction = ss.sd[0].ToString();
                        string firstName = ss.sd[1] as string;
                        string lastName = ss.sd[2] as string;
                        string times = "1";
                        QS2Resource lastRes = null;
                        QS2Resource firstRes = null;
                        string op;
                        string fn;
                        string verb;
                        string timesText = "";
                        int firstFlag = 0;
                        int lastFlag = 0;

                        // A null count keeps times at '1' and timesText empty. A count of 3 gives
                        // timesText ' 3 times' for the header and '3' for rewriteExpr below.
                        if (ss.sd[3] != null)
                        {
                            times = ss.sd[3].ToString();
                            timesText = " " + times + " times";
                        }

                        if (direction.Equals("2"))
                        {
                            if (ss.id == Q4.SFC4_ROTATE)
                            {
                                fn = "_rorb(";
                                verb = "rotate ";
                            }
                            else
                            {
                                fn = "_shiftrb(";
                                verb = "shift ";
                            }
                            // op appears only in the debug text. The direction of the generated
                            // call comes from fn alone.
                            op = " >> ";
                        }
                        else
                        {
                            if (ss.id == Q4.SFC4_ROTATE)
                            {
                                fn = "_rolb(";
                                verb = "rotate ";
                            }
                            else
                            {
                                fn = "_shiftlb(";
                                verb = "shift ";
                            }
                            op = " << ";
                        }

                        // A name that is not defined leaves firstRes null and firstFlag 0. The int
                        // check below then reports it, so no call is emitted with that 0.
                        if (isResourceDefined(firstName))
                        {
                            firstRes = getResourceForString(firstName);
                            if (firstRes.obj != null)
                            {
                                // obj must be a ProjectResources.Variable and isFlag must be set,
                                // and both failures give the same message. A defined resource with
                                // a null obj skips both tests and keeps flag 0.
                                if (!(firstRes.obj is ProjectResources.Variable))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "'rotate' attempted on non flag register: " + firstName));
                                    return;
                                }
                                if (!firstRes.isFlag)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "'rotate' attempted on non flag register: " + firstName));
                                    return;
                                }
                                // Flags are addressed by offset from register 13200. For example,
                                // register 13205 gives flag 5. A name that is not a resource keeps
                                // offset 0.
                                firstFlag = firstRes.QS2RegNum - 13200;
                            }
                        }

                        if (isResourceDefined(lastName))
                        {
                            lastRes = getResourceForString(lastName);
                            if (lastRes.obj != null)
                            {
                                if (!(lastRes.obj is ProjectResources.Variable))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "'rotate' attempted on non flag register: " + lastName));
                                    return;
                                }
                                if (!lastRes.isFlag)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "'rotate' attempted on non flag register: " + lastName));
                                    return;
                                }
                                // Same offset rule as for the first flag, applied to the last
                                // flag's register number.
                                lastFlag = lastRes.QS2RegNum - 13200;
                            }
                        }

                        // The type is checked again on the plain lookup. This is needed when the
                        // names were not already handled as Variables above.
                        if (!isResourceDefined(firstName) || getResourceForString(firstName).type != ResourceObjectNode.oType.@int)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Variable must be integer in rotate: " + firstName));
                            return;
                        }

                        // Both ends must be defined int resources, even when both have already
                        // passed the flag checks above.
                        if (!isResourceDefined(lastName) || getResourceForString(lastName).type != ResourceObjectNode.oType.@int)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Variable must be integer in rotate: " + lastName));
                            return;
                        }

                        // Both ends must fall in one group of 32 (flags 1..32, 33..64, ...),
                        // compared as (first-1)/32 against (last-1)/32. For example, first 5 and
                        // last 32 give 0 and 0, which is accepted. First 32 and last 33 give 0
                        // and 1, which is rejected.
                        if ((firstFlag - 1) / 32 != (lastFlag - 1) / 32)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'rotate' attempted on non flag register: " + lastName));
                            return;
                        }

                        // The range must run upward. The reverse direction is chosen by fn, not by
                        // swapping the ends.
                        if (firstFlag > lastFlag)
                        {
                            // For example, first 12 and last 5 share a group but fail here. Equal
                            // flags, such as 7 and 7, pass.
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'rotate' first flag must be <= to second flag"));
                            return;
                        }

                        // comt stays empty below optimized_no_debug, so inlineInst then receives
                        // no comment text.
                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, verb);
                            // The assignment inside the argument keeps the header text in comt,
                            // which is attached to the call emitted below.
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = h + ss.sd[1] + op + ss.sd[2] + timesText, true) + debugTrailer(true)));
                        }

                        bool tv;
                        // The count may be an expression. It is rewritten as int before being put
                        // into the call.
                        times = rewriteExpr(null, times, ResourceObjectNode.oType.@int, out tv);

                        // Emits, for example, "_rolb(5,12,1);". The comment text comt is attached
                        // only when debug headers were built.
                        string scode = "\t" + fn + firstFlag + "," + lastFlag + "," + times + ");";
                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));
                        return;
                    }

                #region Motion Control

                // Soft counter commands share one index rule. A resource whose register number is
                // 1..8 is passed as that number. Any other name or expression is rewritten as an
                // int expression. An empty result is reported as unknown.
                case Q4.SFC4_COUNTERUP:
                    {

                        // Each counter command checks the mode first, then the operand count, and
                        // only then resolves the counter index.
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        // ToString lets a numeric operand through as text. A literal such as '3'
                        // goes to rewriteExpr unless it is also a defined name.
                        string cval = ss.sd[0].ToString();

                        string ciIndex = "";
                        if (isResourceDefined(cval))
                        {

                            QS2Resource cval_res = getResourceForString(cval);

                            // A defined name whose lookup returns null is passed through as
                            // written.
                            if (cval_res == null)
                            {
                                ciIndex = cval;
                            }
                            else
                            {
                                // For a resource with register number 5, ciIndex is '5'. A
                                // resource with register number 9 or 0 falls outside the range and
                                // is rewritten as an int expression instead.
                                if (cval_res.QS2RegNum >= 1 && cval_res.QS2RegNum <= 8)
                                {
                                    ciIndex = cval_res.QS2RegNum.ToString();
                                }
                                else
                                {
                                    bool cidv;
                                    ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                                }
                            }
                        }
                        else
                        {
                            bool cidv;
                            ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                        }

                        // An empty index can come from rewriteExpr or from an empty operand passed
                        // through unchanged. Once the mode and length checks have passed, this is
                        // the only failure the case reports.
                        if (ciIndex.Length == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' attempted on unknown Variable: " + cval));
                            return;
                        }

                        // h stays empty below optimized_no_debug, so inlineInst then gets no
                        // comment text. Otherwise h holds the header built just below.
                        string h = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string embeddedHeader = debugHeaderEmbedded(parentTFE, sfc, stmt, "count up ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h = embeddedHeader + ss.sd[0], true) + debugTrailer(true)));
                        }

                        // The unused trailing arguments are zero. Only START fills them.
                        string scode = "\t_softcounter(" + ciIndex + ",__CTC_SOFTCOUNTER_UP,0,0,0,0);";
                        // For index 2 the emitted text is
                        // '\t_softcounter(2,__CTC_SOFTCOUNTER_UP,0,0,0,0);'.
                        code.Add(new QS2_Store36990(inlineInst(scode, h)));
                        return;
                    }
                // Same index rule as count up, sending the DOWN command.
                case Q4.SFC4_COUNTERDOWN:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        string cval = ss.sd[0].ToString();

                        string ciIndex = "";
                        if (isResourceDefined(cval))
                        {

                            QS2Resource cval_res = getResourceForString(cval);

                            if (cval_res == null)
                            {
                                ciIndex = cval;
                            }
                            else
                            {
                                if (cval_res.QS2RegNum >= 1 && cval_res.QS2RegNum <= 8)
                                {
                                    ciIndex = cval_res.QS2RegNum.ToString();
                                }
                                else
                                {
                                    bool cidv;
                                    ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                                }
                            }
                        }
                        else
                        {
                            bool cidv;
                            ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                        }

                        if (ciIndex.Length == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' attempted on unknown Variable: " + cval));
                            return;
                        }

                        string h = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string embeddedHeader = debugHeaderEmbedded(parentTFE, sfc, stmt, "count up ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h = embeddedHeader + ss.sd[0], true) + debugTrailer(true)));
                        }

                        // Only the command constant differs from count up. Index resolution and
                        // the zero tail are the same.
                        string scode = "\t_softcounter(" + ciIndex + ",__CTC_SOFTCOUNTER_DOWN,0,0,0,0);";
                        code.Add(new QS2_Store36990(inlineInst(scode, h)));
                        return;
                    }

                // Same index rule, sending the DISABLE command.
                case Q4.SFC4_COUNTERDISABLE:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        string cval = ss.sd[0].ToString();

                        string ciIndex = "";
                        if (isResourceDefined(cval))
                        {

                            QS2Resource cval_res = getResourceForString(cval);

                            if (cval_res == null)
                            {
                                ciIndex = cval;
                            }
                            else
                            {
                                if (cval_res.QS2RegNum >= 1 && cval_res.QS2RegNum <= 8)
                                {
                                    ciIndex = cval_res.QS2RegNum.ToString();
                                }
                                else
                                {
                                    bool cidv;
                                    ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                                }
                            }
                        }
                        else
                        {
                            bool cidv;
                            ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                        }

                        if (ciIndex.Length == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' attempted on unknown Variable: " + cval));
                            return;
                        }

                        string h = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string embeddedHeader = debugHeaderEmbedded(parentTFE, sfc, stmt, "count up ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h = embeddedHeader + ss.sd[0], true) + debugTrailer(true)));
                        }

                        // The DISABLE constant is the only change from the other single-command
                        // counter forms.
                        string scode = "\t_softcounter(" + ciIndex + ",__CTC_SOFTCOUNTER_DISABLE,0,0,0,0);";
                        code.Add(new QS2_Store36990(inlineInst(scode, h)));
                        return;
                    }

                // Same index rule, sending the ENABLE command.
                case Q4.SFC4_COUNTERENABLE:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        string cval = ss.sd[0].ToString();

                        string ciIndex = "";
                        if (isResourceDefined(cval))
                        {

                            QS2Resource cval_res = getResourceForString(cval);

                            if (cval_res == null)
                            {
                                ciIndex = cval;
                            }
                            else
                            {
                                if (cval_res.QS2RegNum >= 1 && cval_res.QS2RegNum <= 8)
                                {
                                    ciIndex = cval_res.QS2RegNum.ToString();
                                }
                                else
                                {
                                    bool cidv;
                                    ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                                }
                            }
                        }
                        else
                        {
                            bool cidv;
                            ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                        }

                        if (ciIndex.Length == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' attempted on unknown Variable: " + cval));
                            return;
                        }

                        string h = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string embeddedHeader = debugHeaderEmbedded(parentTFE, sfc, stmt, "count up ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h = embeddedHeader + ss.sd[0], true) + debugTrailer(true)));
                        }

                        string scode = "\t_softcounter(" + ciIndex + ",__CTC_SOFTCOUNTER_ENABLE,0,0,0,0);";
                        code.Add(new QS2_Store36990(inlineInst(scode, h)));
                        return;
                    }

                // Same index rule, sending the RESET command.
                case Q4.SFC4_COUNTERRESET:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        string cval = ss.sd[0].ToString();

                        string ciIndex = "";
                        if (isResourceDefined(cval))
                        {

                            QS2Resource cval_res = getResourceForString(cval);

                            if (cval_res == null)
                            {
                                ciIndex = cval;
                            }
                            else
                            {
                                if (cval_res.QS2RegNum >= 1 && cval_res.QS2RegNum <= 8)
                                {
                                    ciIndex = cval_res.QS2RegNum.ToString();
                                }
                                else
                                {
                                    bool cidv;
                                    ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                                }
                            }
                        }
                        else
                        {
                            bool cidv;
                            ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                        }

                        if (ciIndex.Length == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' attempted on unknown Variable: " + cval));
                            return;
                        }

                        string h = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string embeddedHeader = debugHeaderEmbedded(parentTFE, sfc, stmt, "count up ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h = embeddedHeader + ss.sd[0], true) + debugTrailer(true)));
                        }

                        string scode = "\t_softcounter(" + ciIndex + ",__CTC_SOFTCOUNTER_RESET,0,0,0,0);";
                        code.Add(new QS2_Store36990(inlineInst(scode, h)));
                        return;
                    }

                // Counter start. sd[1] is a bit mode that Convert.ToInt32 must be able to parse,
                // and non-numeric text throws here. Bit 1 uses the up source in sd[2], bit 2 the
                // down source in sd[3], and bit 4 the reset source in sd[4]. Unused sources stay
                // "0".
                case Q4.SFC4_COUNTERSTART:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 5)
                        {
                            return;
                        }

                        // mval is passed into the call unchanged as the mode argument. Its parsed
                        // value imval is used only to decide which sources to read. For '5', imval
                        // is 5, so bits 1 and 4 are set.
                        string cval = ss.sd[0].ToString();
                        string mval = ss.sd[1].ToString();

                        int imval = System.Convert.ToInt32(mval);

                        // Each source starts as '0'. A source whose mode bit is clear still fills
                        // its argument slot with 0.
                        string upc = "0";
                        string downc = "0";
                        string resetc = "0";

                        string ciIndex = "";
                        QS2Resource cval_res = null;
                        // Index resolution is the same as for the other counter commands. cval_res
                        // is reused below for each source lookup.
                        if (isResourceDefined(cval))
                        {

                            cval_res = getResourceForString(cval);

                            if (cval_res == null)
                            {
                                ciIndex = cval;
                            }
                            else
                            {
                                if (cval_res.QS2RegNum >= 1 && cval_res.QS2RegNum <= 8)
                                {
                                    ciIndex = cval_res.QS2RegNum.ToString();
                                }
                                else
                                {
                                    bool cidv;
                                    ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                                }
                            }
                        }
                        else
                        {
                            bool cidv;
                            ciIndex = rewriteExpr(null, cval, ResourceObjectNode.oType.@int, out cidv);
                        }

                        if (ciIndex.Length == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'counter' attempted on unknown Variable: " + cval));
                            return;
                        }

                        string h = "";
                        // For example, mode 5 enables up and reset, and down stays 0. h keeps only
                        // the last enabled source for the debug text.
                        if ((imval & 1) == 1)
                        {
                            upc = ss.sd[2].ToString();
                            h = " up " + ss.sd[2];
                            // Here getResourceForString is called without isResourceDefined. A
                            // null result is treated as a name that is not a resource, and upc is
                            // left as written.
                            cval_res = getResourceForString(upc);
                            if (cval_res != null)
                            {
                                // A source register in 2001..3024 is passed as a zero-based
                                // offset. For example, 2001 becomes 0 and 2010 becomes 9. Anything
                                // else is rewritten as an int expression. A lookup that returns
                                // null leaves the text as written.
                                if (cval_res.QS2RegNum >= 2001 && cval_res.QS2RegNum <= 3024)
                                {
                                    upc = (cval_res.QS2RegNum - 2001).ToString();
                                }
                                else
                                {
                                    bool x;
                                    upc = rewriteExpr(null, upc, ResourceObjectNode.oType.@int, out x);
                                }
                            }
                        }

                        // Mode 2 alone gives up '0', reset '0', and the down source resolved by
                        // the same rule as the up source.
                        if ((imval & 2) == 2)
                        {
                            downc = ss.sd[3].ToString();
                            h = " down " + ss.sd[3];
                            cval_res = getResourceForString(downc);
                            if (cval_res != null)
                            {
                                if (cval_res.QS2RegNum >= 2001 && cval_res.QS2RegNum <= 3024)
                                {
                                    downc = (cval_res.QS2RegNum - 2001).ToString();
                                }
                                else
                                {
                                    bool x;
                                    downc = rewriteExpr(null, downc, ResourceObjectNode.oType.@int, out x);
                                }
                            }
                        }

                        // Bit 4 selects the reset source from sd[4], using the same register rule.
                        if ((imval & 4) == 4)
                        {
                            resetc = ss.sd[4].ToString();
                            h = " reset " + ss.sd[4];
                            cval_res = getResourceForString(resetc);
                            if (cval_res != null)
                            {
                                if (cval_res.QS2RegNum >= 2001 && cval_res.QS2RegNum <= 3024)
                                {
                                    resetc = (cval_res.QS2RegNum - 2001).ToString();
                                }
                                else
                                {
                                    bool x;
                                    resetc = rewriteExpr(null, resetc, ResourceObjectNode.oType.@int, out x);
                                }
                            }
                        }

                        // fh, not h, carries the full header to inlineInst. h only contributes the
                        // last enabled source to it.
                        string fh = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string embeddedHeader = debugHeaderEmbedded(parentTFE, sfc, stmt, "count start ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(fh = embeddedHeader + ss.sd[0] + h, true) + debugTrailer(true)));
                        }

                        // For index 1, mode 3, up register 2001 and down register 2010, the call
                        // is '_softcounter(1,__CTC_SOFTCOUNTER_START,3,0,9,0);'.
                        string scode = "\t_softcounter(" + ciIndex + ",__CTC_SOFTCOUNTER_START," + mval + "," + upc + ","
                        + downc + "," + resetc + ");";
                        code.Add(new QS2_Store36990(inlineInst(scode, fh)));
                        return;
                    }

                // Motion stop for one axis. sd[1] equal to "2" selects a soft stop, and any other
                // value a hard stop.
                case Q4.SFC4_START_MOTION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        // axis is used only as the ipos key, and sts selects the stop type.
                        string axis = ss.sd[0].ToString();
                        string sts = ss.sd[1].ToString();

                        int axisCode = 0;
                        string softStopType;
                        string softStopComment;
                        // For sd[1] equal to '2' the call gets __CTC_MOTION_SOFTSTOP. '1' or any
                        // other text gets __CTC_MOTION_HARDSTOP.
                        if (sts.Equals("2"))
                        {
                            softStopType = "softstop";
                            softStopComment = "__CTC_MOTION_SOFTSTOP";
                        }
                        else
                        {
                            softStopType = "hardstop";
                            softStopComment = "__CTC_MOTION_HARDSTOP";
                        }

                        // The axis name must be in ipos and be an Axis or ECAT_Axis. Its IPONumber
                        // is what the controller call uses.
                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            // ipiece and ipos[axis] are the same entry, and the type test reads it
                            // again by key. Only Axis and ECAT_Axis pass, so any other piece under
                            // that name is refused.
                            if ((ipos[axis] is ProjectResources.Axis) == false && (ipos[axis] is ProjectResources.ECAT_Axis) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'motion' attempted on non Axis: " + axis));
                                return;
                            }

                            // Only IPONumber reaches the generated call; the axis name never
                            // appears in the C text.
                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'motion' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "motion ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0] + " " + softStopType, true) + debugTrailer(true)));
                        }

                        // For an axis with IPONumber 2 and a soft stop, the text is
                        // '\t_servoInfo(2,__CTC_MOTION_SOFTSTOP);'.
                        string scode = "\t_servoInfo(" + axisCode + "," + softStopComment + ");";
                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));

                        return;
                    }

                // Search-and-home uses the same axis lookup and only changes the command constant.
                case Q4.SFC4_SEARCH_AND_HOME_MOTION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        // This command takes only the axis, so exactly one operand is required.
                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        string axis = ss.sd[0].ToString();

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'motion' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'motion' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "search and zero ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0], true) + debugTrailer(true)));
                        }

                        // Same call as motion stop, with __CTC_MOTION_SEARCH_AND_HOME as the
                        // command.
                        string scode = "\t_servoInfo(" + axisCode + ",__CTC_MOTION_SEARCH_AND_HOME);";
                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));

                        return;
                    }

                // Zero motion uses the same axis lookup.
                case Q4.SFC4_ZERO_MOTION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        string axis = ss.sd[0].ToString();

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'motion' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'motion' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "zero ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0], true) + debugTrailer(true)));
                        }

                        // Same call as motion stop, with __CTC_MOTION_ZERO as the command.
                        string scode = "\t_servoInfo(" + axisCode + ",__CTC_MOTION_ZERO);";
                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));

                        return;
                    }

                // Absolute move: the position is rewritten as an int expression, and the third
                // argument is fixed at 0.
                case Q4.SFC4_TURN_MOTION:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        string axis = ss.sd[0].ToString();
                        string pos = ss.sd[1].ToString();

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "turn ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0] + " to " + ss.sd[1], true) + debugTrailer(true)));
                        }

                        bool convertToVar = false;
                        pos = rewriteExpr(null, pos, ResourceObjectNode.oType.@int, out convertToVar);

                        // Here the position is the fourth argument. In the relative form below,
                        // the fourth slot holds the distance and the position text moves to the
                        // third.
                        string scode = "\t_servoTurn(" + axisCode + ",__CTC_SERVO_ABSOLUTE_MOVE,0," + pos + ");";
                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));

                        return;
                    }

                // Without sd[2] this is a velocity move with distance "0". With sd[2] it is a
                // relative move by that distance. Only the distance is rewritten as an expression,
                // and the position text is used as written.
                case Q4.SFC4_RTURN_MOTION:
                    {

                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 3)
                        {
                            return;
                        }

                        string axis = ss.sd[0].ToString();
                        string pos = ss.sd[1].ToString();

                        string dip = "0";
                        string dm = "__CTC_SERVO_VELOCITY_MOVE";
                        // Only a null sd[2] selects the velocity move. Any non-null value, even
                        // '0', selects a relative move by that distance.
                        if (ss.sd[2] != null) //relative move
                        {
                            dip = ss.sd[2].ToString();
                            dm = "__CTC_SERVO_RELATIVE_MOVE";
                        }

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "turn ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0] + " to " + ss.sd[1], true) + debugTrailer(true)));
                        }

                        bool convertToVar = false;
                        // For a velocity move dip is still '0', and it goes through rewriteExpr as
                        // well.
                        dip = rewriteExpr(null, dip, ResourceObjectNode.oType.@int, out convertToVar);
                        string scode = "\t_servoTurn(" + axisCode + "," + dm + "," + pos + "," + dip + ");";
                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));

                        return;
                    }

                // Servo-at-position profile. Each optional field in sd[2..6] becomes "0" when it
                // is null, because ToString on null throws and the catch supplies the default.
                // Every field is then rewritten as an int expression.
                case Q4.SFC4_PROFILE_SERVO_POSITION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 7)
                        {
                            return;
                        }

                        // axis and pos are read with ToString directly. The try blocks below apply
                        // only to sd[2] to sd[6].
                        string axis = ss.sd[0].ToString();
                        string pos = ss.sd[1].ToString();

                        string ds;
                        try
                        {
                            ds = ss.sd[2].ToString();
                        }
                        catch (System.Exception)
                        {
                            ds = "0";
                        }

                        bool c;
                        ds = rewriteExpr(null, ds, ResourceObjectNode.oType.@int, out c);

                        string dur;
                        try
                        {
                            dur = ss.sd[3].ToString();
                        }
                        catch (System.Exception)
                        {
                            dur = "0";
                        }

                        dur = rewriteExpr(null, dur, ResourceObjectNode.oType.@int, out c);

                        string motr;
                        try
                        {
                            motr = ss.sd[4].ToString();
                        }
                        catch (System.Exception)
                        {
                            motr = "0";
                        }
                        motr = rewriteExpr(null, motr, ResourceObjectNode.oType.@int, out c);

                        string mont;
                        try
                        {
                            mont = ss.sd[5].ToString();
                        }
                        catch (System.Exception)
                        {
                            mont = "0";
                        }
                        mont = rewriteExpr(null, mont, ResourceObjectNode.oType.@int, out c);

                        string motoff;
                        try
                        {
                            motoff = ss.sd[6].ToString();
                        }
                        catch (System.Exception)
                        {
                            motoff = "0";
                        }
                        motoff = rewriteExpr(null, motoff, ResourceObjectNode.oType.@int, out c);

                        // The axis is checked after all five fields are rewritten. A non-axis name
                        // is reported only after that work, and nothing is emitted.
                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "profile ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0] + " servo at position", true) + debugTrailer(true)));
                        }

                        // The third argument is fixed at 0, and ds comes fourth.
                        string scode = "\t_servoProfile(" + axisCode + "," + pos + ",0," + ds + "," + dur + "," + motr + "," + mont + "," + motoff
                        + ");";

                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));
                        return;
                    }


                // Motor-off profile. It has the same fields and the same call layout as
                // servo-at-position.
                case Q4.SFC4_PROFILE_OFF_POSITION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 7)
                        {
                            return;
                        }

                        // Same operand layout as servo-at-position: axis, pos, and five optional
                        // fields in sd[2..6].
                        string axis = ss.sd[0].ToString();
                        string pos = ss.sd[1].ToString();

                        string ds;
                        try
                        {
                            ds = ss.sd[2].ToString();
                        }
                        catch (System.Exception)
                        {
                            ds = "0";
                        }

                        bool c;
                        ds = rewriteExpr(null, ds, ResourceObjectNode.oType.@int, out c);

                        string dur;
                        try
                        {
                            dur = ss.sd[3].ToString();
                        }
                        catch (System.Exception)
                        {
                            dur = "0";
                        }

                        dur = rewriteExpr(null, dur, ResourceObjectNode.oType.@int, out c);

                        string motr;
                        try
                        {
                            motr = ss.sd[4].ToString();
                        }
                        catch (System.Exception)
                        {
                            motr = "0";
                        }
                        motr = rewriteExpr(null, motr, ResourceObjectNode.oType.@int, out c);

                        string mont;
                        try
                        {
                            mont = ss.sd[5].ToString();
                        }
                        catch (System.Exception)
                        {
                            mont = "0";
                        }
                        mont = rewriteExpr(null, mont, ResourceObjectNode.oType.@int, out c);

                        string motoff;
                        try
                        {
                            motoff = ss.sd[6].ToString();
                        }
                        catch (System.Exception)
                        {
                            motoff = "0";
                        }
                        motoff = rewriteExpr(null, motoff, ResourceObjectNode.oType.@int, out c);

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "profile ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0] + " motor off at position", true) + debugTrailer(true)));
                        }

                        string scode = "\t_servoProfile(" + axisCode + "," + pos + ",0," + ds + "," + dur + "," + motr + "," + mont + "," + motoff
                        + ");";

                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));
                        return;
                    }

                // Deadband profile. It has an extra ratio field in sd[7]. Here ds takes the third
                // slot instead of a 0, and ratio is last.
                case Q4.SFC4_PROFILE_DEADBAND_POSITION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        // Eight operands: the seven of the other profile forms plus ratio in
                        // sd[7].
                        if (ss.sd.Length != 8)
                        {
                            return;
                        }

                        string axis = ss.sd[0].ToString();
                        string pos = ss.sd[1].ToString();

                        string ds;
                        try
                        {
                            ds = ss.sd[2].ToString();
                        }
                        catch (System.Exception)
                        {
                            ds = "0";
                        }

                        bool c;
                        ds = rewriteExpr(null, ds, ResourceObjectNode.oType.@int, out c);

                        string dur;
                        try
                        {
                            dur = ss.sd[3].ToString();
                        }
                        catch (System.Exception)
                        {
                            dur = "0";
                        }

                        dur = rewriteExpr(null, dur, ResourceObjectNode.oType.@int, out c);

                        string motr;
                        try
                        {
                            motr = ss.sd[4].ToString();
                        }
                        catch (System.Exception)
                        {
                            motr = "0";
                        }
                        motr = rewriteExpr(null, motr, ResourceObjectNode.oType.@int, out c);

                        string mont;
                        try
                        {
                            mont = ss.sd[5].ToString();
                        }
                        catch (System.Exception)
                        {
                            mont = "0";
                        }
                        mont = rewriteExpr(null, mont, ResourceObjectNode.oType.@int, out c);

                        string motoff;
                        try
                        {
                            motoff = ss.sd[6].ToString();
                        }
                        catch (System.Exception)
                        {
                            motoff = "0";
                        }
                        motoff = rewriteExpr(null, motoff, ResourceObjectNode.oType.@int, out c);

                        // ratio gets the same null default and int rewriting as the other fields.
                        string ratio;
                        try
                        {
                            ratio = ss.sd[7].ToString();
                        }
                        catch (System.Exception)
                        {
                            ratio = "0";
                        }
                        ratio = rewriteExpr(null, ratio, ResourceObjectNode.oType.@int, out c);

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "profile ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0] + " deadband", true) + debugTrailer(true)));
                        }

                        // Both layouts have eight arguments. This one drops the fixed 0 after pos
                        // and appends ratio at the end.
                        string scode = "\t_servoProfile(" + axisCode + "," + pos + "," + ds + "," + dur + "," + motr
                        + "," + mont + "," + motoff + "," + ratio + ");";

                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));
                        return;
                    }

                // Tension profile. It uses the same layout as servo-at-position.
                case Q4.SFC4_PROFILE_TENSION_POSITION:
                    {
                        if (activeController.Controller.Optimization == ControllerResource.optimizeTypes.none)//Legacy Opt Check
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "'motion' not supported in Legacy Mode."));
                            return;
                        }

                        if (ss.sd.Length != 7)
                        {
                            return;
                        }

                        string axis = ss.sd[0].ToString();
                        string pos = ss.sd[1].ToString();

                        string ds;
                        try
                        {
                            ds = ss.sd[2].ToString();
                        }
                        catch (System.Exception)
                        {
                            ds = "0";
                        }

                        bool c;
                        ds = rewriteExpr(null, ds, ResourceObjectNode.oType.@int, out c);

                        string dur;
                        try
                        {
                            dur = ss.sd[3].ToString();
                        }
                        catch (System.Exception)
                        {
                            dur = "0";
                        }

                        dur = rewriteExpr(null, dur, ResourceObjectNode.oType.@int, out c);

                        string motr;
                        try
                        {
                            motr = ss.sd[4].ToString();
                        }
                        catch (System.Exception)
                        {
                            motr = "0";
                        }
                        motr = rewriteExpr(null, motr, ResourceObjectNode.oType.@int, out c);

                        string mont;
                        try
                        {
                            mont = ss.sd[5].ToString();
                        }
                        catch (System.Exception)
                        {
                            mont = "0";
                        }
                        mont = rewriteExpr(null, mont, ResourceObjectNode.oType.@int, out c);

                        string motoff;
                        try
                        {
                            motoff = ss.sd[6].ToString();
                        }
                        catch (System.Exception)
                        {
                            motoff = "0";
                        }
                        motoff = rewriteExpr(null, motoff, ResourceObjectNode.oType.@int, out c);

                        int axisCode = 0;

                        if (ipos.ContainsKey(axis))
                        {
                            IPO ipiece = ipos[axis];

                            if (ipos[axis] is ProjectResources.Axis == false && ipos[axis] is ProjectResources.ECAT_Axis == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                                return;
                            }

                            axisCode = ipiece.IPONumber;

                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "'turn' attempted on non Axis: " + axis));
                            return;
                        }

                        string comt = "";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string ssth = debugHeaderEmbedded(parentTFE, sfc, stmt, "profile ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(comt = ssth + ss.sd[0], true) + debugTrailer(true)));
                        }

                        string scode = "\t_servoProfile(" + axisCode + "," + pos + ",0," + ds + "," + dur + "," + motr + "," + mont + "," + motoff
                        + ");";

                        code.Add(new QS2_Store36990(inlineInst(scode, comt)));
                        return;
                    }
                #endregion

                // Enable and disable event. The name must map to an SFCEvent in otable, and its
                // evtID is passed with 1 to enable or 0 to disable.
                case Q4.SFC4_ENABLE:
                case Q4.SFC4_DISABLE:
                    {
                        if (ss.sd.Length != 1)
                        {
                            return;
                        }

                        // otable also holds functions and tasks. After this key test, the cast to
                        // SFCEvent is what rejects an entry of another kind under the same name.
                        if (otable.ContainsKey(ss.sd[0] as string) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown event: " + ss.sd[0]));
                            return;
                        }

                        QuickBuilder.SFC.SFCEvent evt = otable[ss.sd[0] as string] as QuickBuilder.SFC.SFCEvent;

                        if (evt == null)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown event: " + ss.sd[0]));
                            return;
                        }


                        // For an event with evtID 4, enable gives '__ENABLE_EVENT(4,1)' and
                        // disable gives '__ENABLE_EVENT(4,0)'. et is built before the debug item
                        // but added after it, so the header comes first in code.
                        string et = inline("__ENABLE_EVENT(" + evt.evtID + "," + (ss.id == Q4.SFC4_ENABLE ? "1" : "0") + ")");

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            if (ss.id == Q4.SFC4_ENABLE)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "enable event ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], true) + debugTrailer(true)));
                            }
                            else
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "disable event ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], true) + debugTrailer(true)));
                            }
                        }
                        code.Add(new QS2_Store36990(et));

                        return;
                    }

                // Emits an IPM stop for the named axis or IPM. The function id combines number and
                // type with a bitwise OR, so the two must not overlap in bits. sd[1] is passed
                // into the C call as written.
                case Q4.SFC4_MOTION_WAIT:
                    {
                        // sd[0] names the axis or IPM and is the ipos key. sd[1] becomes the third
                        // call argument.
                        string mname = ss.sd[0] as string;
                        string cstr = ss.sd[1] as string;

                        if (ipos.ContainsKey(mname) == false)
                        {

                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown Axis/IPM: " + mname));
                            return;

                        }

                        IPO ipiece = ipos[mname];

                        // For IPONumber 3 and IPOType 256, fid is 259. If the two shared a bit,
                        // for example 3 and 1, the OR would give 3 and the type could not be told
                        // apart.
                        int fid = ipiece.IPONumber | ipiece.IPOType;

                        // The second argument is fixed at 1, and cstr goes third exactly as
                        // written, with no rewriting.
                        string s2 = "IPM_STOP_QS4(" + fid + ",1," + cstr + ")";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "stop ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " " + ss.sd[1], true) + debugTrailer(true)));
                        }
                        code.Add(new QS2_Store36990(inline(s2)));

                        return;
                    }

                // Starting a named SB on an axis or IPM. The SB must be legal for that piece. It
                // is added to the piece's SB list, together with its related SBs, without
                // duplicates. Its position in that list is the index sent to the controller.
                case Q4.SFC4_START_IPM_SB:
                    {
                        string mname = ss.sd[0] as string;
                        string sbname = ss.sd[1] as string;
                        // comma is taken as written and appended to both the C call and the debug
                        // text.
                        string comma = ss.sd[2] as string;

                        if (ipos.ContainsKey(mname) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown Axis/IPM: " + mname));
                            return;
                        }

                        // sbs is separate from ipos, so the piece and the SB must each be known by
                        // name.
                        if (sbs.ContainsKey(sbname) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown SB: " + sbname));
                            return;
                        }

                        IPO ipiece = ipos[mname];
                        SFCSB sbx = sbs[sbname];

                        // isLegalSB decides, per piece, which SBs it accepts. An illegal one is
                        // reported with the piece's FriendlyName.
                        if (ipiece.isLegalSB(sbx) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Illegal type of SB: " + sbname + " for " + ipiece.FriendlyName));
                            return;
                        }

                        // The list index must stay stable. Entries are only appended, so an SB
                        // added earlier keeps its index.
                        if (ipiece.sbs.Contains(sbx) == false)
                        {
                            ipiece.sbs.Add(sbx);
                        }

                        // sbx's index is fixed before the related SBs are appended, so they never
                        // shift it. Related SBs go in in their list order, skipping any already
                        // present.
                        foreach (SFCSB other in sbx.related)
                        {
                            if (ipiece.sbs.Contains(other) == false)
                            {
                                ipiece.sbs.Add(other);
                            }
                        }

                        int fid = ipiece.IPONumber | ipiece.IPOType;

                        // For a piece whose list is [A, B], starting B gives index 1. The list
                        // persists on ipiece across statements, so an index depends on the order
                        // in which starts are translated.
                        string s2 = "IPM_START_SB(" + fid + "," + ipiece.sbs.IndexOf(sbx) +
                            "," + comma + ")";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "start ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " " + ss.sd[1] + comma, true) + debugTrailer(true)));
                        }

                        code.Add(new QS2_Store36990(inline(s2)));

                        return;
                    }

                // Starts a task with no parameters. At Lazy or higher, a failed creation returns
                // from the caller. Below Lazy, the handle is used directly.
                case Q4.SFC4_DO:
                    {
                        // Only a lower bound is checked; operands after sd[0] are not read.
                        if (ss.sd.Length < 1)
                        {
                            return;
                        }

                        if (otable.ContainsKey(ss.sd[0].ToString()) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown Task Name: " + ss.sd[0]));
                            return;
                        }

                        // The entry must be an SFCModule. Any other kind of entry under that name
                        // is reported as not a task.
                        if ((otable[ss.sd[0].ToString()] is SFCModule) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                ss.sd[0] + " is not a task"));
                            return;
                        }

                        // Tasks with declared parameters are refused here. The argument-passing
                        // forms further down take them.
                        if ((otable[ss.sd[0].ToString()] as SFCModule).ParamCount != 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Parameter count mismatch invoking: " + ss.sd[0]));
                            return;
                        }

                        string dx = "";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            // In both forms the new task is recorded in doTT[0] with doTTCount 1
                            // before it is resumed.
                            dx = "{ TASK* t = CREATETASK(task, \x0001" + ss.sd[0] + "\x0001); if (t == NULL) { return; } Q4T(task)->doTT[0]=t->taskHandle; Q4T(task)->doTTCount=1; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread); }";

                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "");
                            if (ss.id == Q4.SFC4_DO)
                            {
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + "begin " + ss.sd[0], true) + debugTrailer(true)));// 3833 Legacy Debug Header
                            }
                            else
                            {
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + "do " + ss.sd[0], true) + debugTrailer(true)));// 3836 Legacy Debug Header
                            }
                        }
                        else
                        {
                            dx = "{ TASK* t = CREATETASK(task,\x0001" + ss.sd[0] + "\x0001); Q4T(task)->doTT[0]=t->taskHandle; Q4T(task)->doTTCount=1; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);}";
                        }
                        code.Add(new QS2_Store36990(inline(dx)));


                        // For SFC4_DO this condition is never true, so the block is only reached
                        // if other ids are routed here. That path waits until doTTDone reports
                        // completion.
                        if (ss.id != Q4.SFC4_DO)
                        {
                            QS2ES es = new QS2ES(uniqueSN);
                            QS2_Label l = new QS2_Label(uniqueSN);
                            code.Add(new QS2_Goto(es));
                            code.Add(es);

                            string iret = inlineConditional("return doTTDone(task)");
                            es.ecode.Add(new QS2_Store36991(iret));
                            es.ecode.Add(new QS2_IfNZ36991(l));
                            es.ecode.Add(new QS2_Goto(es));

                            code.Add(l);
                        }

                        return;
                    }

                // Starts a task without waiting and stores its handle in an int scalar named by
                // sd[1]. The handle is written after creation and before the closing brace.
                case Q4.SFC4_STARTR:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        if (otable.ContainsKey(ss.sd[0].ToString()) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown Task Name: " + ss.sd[0]));
                            return;
                        }

                        if ((otable[ss.sd[0].ToString()] is SFCModule) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                ss.sd[0] + " is not a task"));
                            return;
                        }

                        if (((otable[ss.sd[0].ToString()] as SFCModule).ParamCount != 0))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Parameter count mismatch invoking: " + ss.sd[0]));
                            return;
                        }


                        // Unlike 'do', this block writes neither doTT nor doTTCount.
                        string sx = "{ TASK* t; ";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            sx += "t = CREATETASK(task, \x0001" + ss.sd[0] + "\x0001); _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }
                        else
                        {
                            sx += "t = CREATETASK(task,\x0001" + ss.sd[0] + "\x0001); _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }

                        // The handle check runs after sx is begun, but sx is emitted only at the
                        // end, so a bad handle still produces no code.
                        if (isResourceDefined(ss.sd[1] as string) == true)
                        {
                            QS2Resource xx = getResourceForString(ss.sd[1] as string);

                            if (xx.type != ResourceObjectNode.oType.@int ||
                                xx.storage != ResourceObjectNode.oArray.scalar)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "An integer Task Handle scalar is required: "));
                                return;
                            }
                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "An integer Task Handle scalar is required: "));
                            return;
                        }

                        // rewriteAssign writes t->taskHandle into sd[1] inside the same braces,
                        // where t is still in scope.
                        sx += rewriteAssign(ss.sd[1] as string, "task",
                            ResourceObjectNode.oType.@int, "t->taskHandle", false) + "; ";

                        sx += "}";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "begin ");// 4135 Legacy Debug Header
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " task to " + ss.sd[1], true) + debugTrailer(true)));
                        }
                        code.Add(new QS2_Store36990(inline(sx)));

                        return;
                    }

                // Task start with parameters. CALLW and START take (name, args), and CALLS takes
                // (name, handle, args). The rules for passing parameters are the same as for
                // function calls above.
                case Q4.SFC4_CALLW:
                case Q4.SFC4_CALLS:
                case Q4.SFC4_START:
                    {
                        // good becomes true only for an exact (length, id) pair. Every other
                        // combination returns with no code.
                        bool good = false;
                        if (ss.sd.Length == 2 && ss.id == Q4.SFC4_CALLW)
                        {
                            good = true;
                        }

                        if (ss.sd.Length == 2 && ss.id == Q4.SFC4_START)
                        {
                            good = true;
                        }

                        if (ss.sd.Length == 3 && ss.id == Q4.SFC4_CALLS)
                        {
                            good = true;
                        }

                        if (good == false)
                        {
                            return;
                        }

                        string fname = ss.sd[0].ToString();
                        // handle is null for CALLW and START and is read only in the CALLS branch
                        // below.
                        string handle = ss.id == Q4.SFC4_CALLS ? (ss.sd[1] as string) : null;

                        string[] param = ss.id == Q4.SFC4_CALLS ? (ss.sd[2] as string[]) : (ss.sd[1] as string[]);

                        if (otable.ContainsKey(fname) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Unknown Task Name: " + fname));
                            return;
                        }

                        if ((otable[fname] is SFCModule) == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                fname + " is not a task"));
                            return;
                        }

                        // n is the number of supplied arguments. For example, START of a task
                        // declared with two parameters passes with (a, b) and fails with (a).
                        int n = param.Length;
                        if (((otable[fname] as SFCModule).ParamCount != n))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                "Parameter count mismatch invoking: " + fname));
                            return;
                        }

                        string inl = "{ TASK* t; ";
                        // Both forms store doTT[0] and doTTCount = 1 for every id in this case.
                        // Only START then waits on them through doTTDone.
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            inl = inl + "t = CREATETASK(task, \x0001" + fname + "\x0001); Q4T(task)->doTT[0]=t->taskHandle; Q4T(task)->doTTCount=1; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }
                        else
                        {
                            inl = inl + "t = CREATETASK(task,\x0001" + fname + "\x0001); Q4T(task)->doTT[0]=t->taskHandle; Q4T(task)->doTTCount=1; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }

                        // CALLS also stores the new task's handle, which must be an int scalar.
                        if (ss.id == Q4.SFC4_CALLS)
                        {
                            // handle must name a defined int scalar. An undefined name gives the
                            // same message as a wrong type.
                            if (isResourceDefined(handle) == true)
                            {
                                QS2Resource xx = getResourceForString(handle);

                                if (xx.type != ResourceObjectNode.oType.@int ||
                                    xx.storage != ResourceObjectNode.oArray.scalar)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "An integer Task Handle scalar is required: "));
                                    return;
                                }
                            }
                            else
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "An integer Task Handle scalar is required: "));
                                return;
                            }

                            inl = inl + rewriteAssign(handle, "task", ResourceObjectNode.oType.@int, "t->taskHandle", false) + "; ";
                        }

                        int c = 0;
                        foreach (string arg in param)
                        {
                            // The declaration is fetched from otable on every pass, and matching
                            // is by position, as for functions.
                            QS2Resource spec = (otable[fname] as SFCModule).getParam(c);
                            if (spec.indirect)
                            {
                                if (isResourceDefined(arg))
                                {
                                    QS2Resource r = getResourceForString(arg);
                                    if (QuickBuilder.SFC.TFE.isLocal(r) || QuickBuilder.SFC.TFE.isParameter(r))
                                    {
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt, "Parameter #" + (c + 1) + " is a parameter or local and cannot be passed to: " + fname));
                                        break;
                                    }
                                    else if (r.type == spec.type)
                                    {
                                        if (r.storage == spec.storage)
                                        {
                                            string val = r.QS2RegNum.ToString();
                                            string ins = rewriteParameter(spec, "t", val, true);

                                            inl += ins + "; ";
                                        }
                                        else
                                        {
                                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                            "Parameter #" + (c + 1) + " does not match target storage invoking: " + fname));
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                            "Parameter #" + (c + 1) + " does not match target type invoking: " + fname));
                                        break;
                                    }
                                }
                                else
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Cannot pass the expression '" + arg + "' invoking indirect: " + fname));
                                    break;

                                }
                            }
                            else
                            {
                                if (spec.storage == ResourceObjectNode.oArray.scalar)
                                {
                                    bool bdv;

                                    string ins = rewriteParameter(spec, "t",
                                        rewriteExpr(null, arg, spec.type, out bdv), false);

                                    inl += ins + "; ";
                                }
                                else
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                        "Cannot pass vectors/tables by value invoking: " + fname));
                                    break;
                                }

                            }
                            c++;
                        }

                        // The closing brace ends the block after the last argument that was
                        // written.
                        inl += "}";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            // The keyword differs by id: 'begin' for CALLW and CALLS, 'do' for
                            // START. The CALLS header also names its handle.
                            if (ss.id == Q4.SFC4_CALLW)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "begin ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " with " + ss.sd[1], true) + debugTrailer(true)));
                            }
                            else if (ss.id == Q4.SFC4_START)
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "do ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " with " + ss.sd[1], true) + debugTrailer(true)));
                            }
                            else
                            {
                                string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "begin ");
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " task to " + ss.sd[1] + " with " + ss.sd[2], true) + debugTrailer(true)));
                            }
                        }
                        code.Add(new QS2_Store36990(inline(inl)));

                        // CALLW and CALLS return without waiting. START waits until doTTDone
                        // reports the started task has finished.
                        if (ss.id == Q4.SFC4_CALLW)
                        {
                            return;
                        }
                        else if (ss.id == Q4.SFC4_CALLS)
                        {
                            return;
                        }
                        else
                        {
                            // Only START reaches this wait block. It polls doTTDone(task) and
                            // continues at l once the result is non-zero.
                            QS2ES es = new QS2ES(uniqueSN);
                            QS2_Label l = new QS2_Label(uniqueSN);
                            code.Add(new QS2_Goto(es));
                            code.Add(es);

                            string iret = inlineConditional("return doTTDone(task)");
                            es.ecode.Add(new QS2_Store36991(iret));
                            es.ecode.Add(new QS2_IfNZ36991(l));
                            es.ecode.Add(new QS2_Goto(es));

                            code.Add(l);
                        }


                        return;
                    }

                // Starts several parameterless tasks at once without waiting. Every name is
                // checked before any code is emitted, so a bad name produces no partial start.
                case Q4.SFC4_DOPUL:
                    {
                        if (ss.sd.Length < 1)
                        {
                            return;
                        }

                        bool allok = true;
                        // Here ss.sd itself is the list of names, cast to string[]. There is no
                        // separate handle operand.
                        foreach (string sz in ss.sd as string[])
                        {
                            if (otable.ContainsKey(sz) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown Task Name: " + sz));

                                allok = false;
                                break;
                            }

                            if ((otable[sz] is SFCModule) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    sz + " is not a task"));

                                allok = false;
                                break;
                            }

                            // This failure sets allok but does not break, so the remaining names
                            // are still checked and may add more errors.
                            if ((otable[sz] as SFCModule).ParamCount != 0)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Parameter count mismatch invoking: " + sz));
                                allok = false;
                            }
                        }

                        if (allok == false)
                            return;


                        // One block holds a CREATETASK and a resume for each name. t is reused for
                        // every task, and no handle is kept.
                        string sx = "{ TASK *t;";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            foreach (string sz in ss.sd as string[])
                                sx += "t=CREATETASK(task, \x0001" + sz + "\x0001); _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }
                        else
                        {
                            foreach (string sz in ss.sd as string[])
                                sx += "t=CREATETASK(task,\x0001" + sz + "\x0001); _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }

                        sx += "}";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "begin ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + "(" + ss.sd[0] + ")", true) + debugTrailer(true)));// 3968 Legacy Debug Header
                        }
                        code.Add(new QS2_Store36990(inline(sx)));
                        return;
                    }

                // Starts several tasks and stores each handle in consecutive elements of an int
                // vector. One more element after the last handle is set to 0, so the list is
                // zero-terminated. For example, three tasks fill elements 0..2 and set element 3
                // to 0, so the vector must have at least n+1 elements.
                case Q4.SFC4_DOPULS:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        bool allok = true;
                        // The names are in sd[0] and the handle vector is sd[1]. All names are
                        // checked before the vector.
                        foreach (string sz in ss.sd[0] as string[])
                        {
                            if (otable.ContainsKey(sz) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown Task Name: " + ss.sd[0]));
                                allok = false;
                                break;
                            }

                            if ((otable[sz] is SFCModule) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    ss.sd[0] + " is not a task"));
                                allok = false;
                                break;
                            }

                            if ((otable[sz] as SFCModule).ParamCount != 0)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Parameter count mismatch invoking: " + sz));
                                allok = false;
                                break;
                            }
                        }

                        if (allok == false)
                            return;

                        if (isResourceDefined(ss.sd[1] as string) == true)
                        {
                            QS2Resource xx = getResourceForString(ss.sd[1] as string);

                            // Only an int vector passes. An int scalar or a table is refused with
                            // the same message as an undefined name.
                            if (xx.type != ResourceObjectNode.oType.@int ||
                                xx.storage != ResourceObjectNode.oArray.vector)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "An integer Task Handle vector is required: "));
                                return;
                            }
                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "An integer Task Handle vector is required: "));
                            return;
                        }

                        int index = 0;
                        string sx = "{ TASK* t; ";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            foreach (string sz in ss.sd[0] as string[])
                            {
                                // index++ inside the text builds elements [0], [1], ... in list
                                // order. After the loop, index equals the number of tasks.
                                string bx = rewriteAssign(ss.sd[1] as string + "[" + index++ + "]", "task",
                                    ResourceObjectNode.oType.@int, "t->taskHandle", false) + "; ";
                                sx += "t = CREATETASK(task, \x0001" + sz + "\x0001); " + bx +
                                    " _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                            }
                        }
                        else
                        {
                            foreach (string sz in ss.sd[0] as string[])
                            {
                                string bx = rewriteAssign(ss.sd[1] as string + "[" + index++ + "]", "task",
                                    ResourceObjectNode.oType.@int, "t->taskHandle", false) + "; ";
                                sx += "t = CREATETASK(task,\x0001" + sz + "\x0001); " + bx +
                                    " _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                            }
                        }

                        sx += rewriteAssign(ss.sd[1] as string + "[" + index + "]", "task",
                           ResourceObjectNode.oType.@int, "0", false) + "; ";

                        sx += "}";

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "begin ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + "(" + ss.sd[0] + ") tasks to " + ss.sd[1], true) + debugTrailer(true)));// 4092 Legacy Debug Header
                        }
                        code.Add(new QS2_Store36990(inline(sx)));
                        return;
                    }

                // JOIN starts all listed tasks and waits for all of them. DOJOIN takes exactly
                // one. Each handle goes into doTT[i], and doTTCount is set to the number started,
                // which doTTDone uses.
                case Q4.SFC4_JOIN:
                case Q4.SFC4_DOJOIN:
                    {
                        if (ss.sd.Length < 1)
                        {
                            return;
                        }

                        // DOJOIN with more than one operand is dropped without an error.
                        if (ss.sd.Length > 1 && ss.id == Q4.SFC4_DOJOIN)
                        {
                            return;
                        }

                        // For JOIN, abc is the whole sd. For DOJOIN it is a one-element array
                        // built from sd[0].
                        string[] abc = ss.id != Q4.SFC4_DOJOIN ? (ss.sd as string[]) : new string[] { (ss.sd[0] as string) };

                        bool allok = true;

                        foreach (string sz in abc)
                        {
                            if (otable.ContainsKey(sz) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown Task Name: " + ss.sd[0]));
                                allok = false;
                                break;
                            }

                            if ((otable[sz] is SFCModule) == false)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                ss.sd[0] + " is not a task"));
                                allok = false;
                                break;
                            }

                            if ((otable[sz] as SFCModule).ParamCount != 0)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Parameter count mismatch invoking: " + sz));
                                allok = false;
                                break;
                            }
                        }

                        if (allok == false)
                            return;

                        int index = 0;
                        string sx = "{ TASK* t; ";
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            // Each task takes the next doTT slot, starting at 0, so two tasks fill
                            // doTT[0] and doTT[1].
                            foreach (string sz in abc)
                                sx += "t = CREATETASK(task, \x0001" + sz + "\x0001); Q4T(task)->doTT[" + (index++) +
                                    "]=t->taskHandle; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }
                        else
                        {
                            foreach (string sz in abc)
                                sx += "t = CREATETASK(task,\x0001" + sz + "\x0001); Q4T(task)->doTT[" + (index++) +
                                    "]=t->taskHandle; _tx_thread_resume(&TASK_THREADS[Q4T(t)->taskThread_index].thread);";
                        }

                        QS2ES es = new QS2ES(uniqueSN);
                        QS2_Label l = new QS2_Label(uniqueSN);

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "do ");
                            if (ss.id == Q4.SFC4_JOIN)
                            {
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + "(" + ss.sd[0] + ")", true) + debugTrailer(true)));// 4260 Legacy Debug Header
                            }
                            else
                            {
                                code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], true) + debugTrailer(true)));// 4272 Legacy Debug Header
                            }


                            // This lock is added only at optimized_no_debug or higher, after the
                            // debug item and before the creation code.
                            code.Add(new QS2_TLOCK());
                        }

                        // The block is closed before doTTCount is set, so the count is written
                        // once after all tasks are created. For example, three tasks give
                        // doTTCount = 3.
                        sx += " } ";
                        sx += "Q4T(task)->doTTCount = " + index;
                        code.Add(new QS2_Store36990(inline(sx)));

                        code.Add(new QS2_Goto(es));

                        code.Add(es);

                        // es polls doTTDone(task) and moves on to l once the result is non-zero.
                        // Otherwise it jumps back to itself.
                        string iret = inlineConditional("return doTTDone(task)");
                        es.ecode.Add(new QS2_Store36991(iret));
                        es.ecode.Add(new QS2_IfNZ36991(l));
                        es.ecode.Add(new QS2_Goto(es));

                        code.Add(l);
                        return;
                    }

                // 'done' ends the task through a block holding only QS2_Done, so no later
                // statement in the step runs.
                case Q4.SFC4_DONE:
                    {
                        // No label follows es, so there is no point in code where the step
                        // continues after done.
                        QS2ES es = new QS2ES(uniqueSN);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "done");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h, false) + debugTrailer(false)));
                        }
                        code.Add(new QS2_Goto(es));

                        code.Add(es);

                        es.ecode.Add(new QS2_Done());

                        return;
                    }

                // 'when … goto' waits in place. It re-evaluates the condition in a loop and jumps
                // to the destination once it is non-zero. It never falls through to the following
                // statements.
                case Q4.SFC4_WHEN_GOTO:
                    {
                        if (ss.sd.Length != 2)
                        {
                            return;
                        }

                        QuickBuilder.SFC.SFCBase s = findDestination(sfc, stmt, ss.sd[1] as string);
                        if (s == null)
                        {
                            return;
                        }

                        QS2ES e = new QS2ES(uniqueSN);

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "when ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " goto " + ss.sd[1], 0)));

                            // The lock before the loop exists only at optimized_no_debug or
                            // higher. Unlike 'if … goto', no lock is added inside e.
                            code.Add(new QS2_TLOCK());
                        }
                        code.Add(new QS2_Goto(e));
                        code.Add(e);

                        QS2_INFO ifDebugInfo = null;
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "when ");
                            switch (ss.id)
                            {
                                case Q4.SFC4_WHEN_GOTO:
                                    ifDebugInfo = new QS2_INFO(debugHeaderUpdate(h + ss.sd[0] + " goto " + ss.sd[1], false) + debugTrailer(false));
                                    break;
                            }
                        }

                        if (ifDebugInfo != null)
                        {
                            e.ecode.Add(ifDebugInfo);
                        }
                        string icond = conditional(ss.sd[0] as string);
                        e.ecode.Add(new QS2_Store36991(icond));
                        e.ecode.Add(new QS2_IfNZ36991(s));
                        // The goto back to e is the only exit other than the jump to s, so the
                        // block keeps re-testing until the condition holds.
                        e.ecode.Add(new QS2_Goto(e));

                        return;
                    }

                #region Messages

                // Cancel. A scalar or expression cancels one task by value. An int vector resource
                // cancels every handle in it, by register number. An unknown name is reported and
                // stops the remaining cancels.
                case Q4.SFC4_CANCEL:
                    {
                        if (ss.sd.Length < 1)
                        {
                            return;
                        }

                        string pxs = "";

                        // Each operand adds one cancel call to pxs, in operand order.
                        foreach (string str in ss.sd)
                        {
                            bool ok = true;
                            QS2Resource xx = null;
                            if (isResourceDefined(str) == true)
                            {
                                xx = getResourceForString(str);
                                // ok here means 'cancel by value'. It becomes false only for an
                                // int vector.
                                if (xx.type == ResourceObjectNode.oType.@int &&
                                    xx.storage == ResourceObjectNode.oArray.vector)
                                {
                                    ok = false;
                                }
                            }
                            else
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sfc, stmt,
                                    "Unknown cancel variable: " + str));
                                // break ends the loop, but the calls already in pxs are still
                                // emitted below, together with the debug item.
                                break;

                            }

                            if (ok == true)
                            {
                                bool dx;

                                // For a scalar h this appends '__CANCEL_1((unsigned int)(', then
                                // the rewritten h, then ')); '.
                                pxs += "__CANCEL_1((unsigned int)(" +
                                    rewriteExpr(null, str, ResourceObjectNode.oType.@int, out dx) + ")); ";
                            }
                            else
                            {
                                // For a vector, its register number is passed with task. The
                                // vector's contents are not read at translation time.
                                pxs += "__CANCEL_N(task, " + xx.QS2RegNum + "); ";
                            }
                        }

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "cancel ");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h + ss.sd[0], true) + debugTrailer(true)));
                        }
                        code.Add(new QS2_Store36990(inline(pxs)));

                        return;
                    }

                // Cancels all other tasks and then ends this one. es2 holds only QS2_Done, so
                // nothing after the statement runs.
                case Q4.SFC4_CANCELALL:
                    {
                        QS2ES es = new QS2ES(uniqueSN), es2 = new QS2ES(uniqueSN);
                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "cancel all tasks");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h, false) + debugTrailer(false)));
                        }
                        code.Add(new QS2_Goto(es));//canceled with no return

                        // es cancels the other tasks and then jumps to es2, which ends this task.
                        es.ecode.Add(new QS2_CancelOtherTasks());
                        es.ecode.Add(new QS2_Goto(es2));
                        es2.ecode.Add(new QS2_Done());

                        // es is placed before es2 in code, right after the goto that enters es.
                        code.Add(es);
                        code.Add(es2);

                        return;
                    }

                #endregion Messages

                // Cancels all other tasks and continues at lx with the following statements.
                case Q4.SFC4_CANCELOTHERTASKS:
                    {
                        QS2ES es = new QS2ES(uniqueSN);
                        QS2_Label lx = new QS2_Label(uniqueSN);

                        if (activeController.Controller.Optimization >= ControllerResource.optimizeTypes.optimized_no_debug)
                        {
                            string h = debugHeaderEmbedded(parentTFE, sfc, stmt, "cancel other tasks");
                            code.Add(new QS2_INFO(debugHeaderUpdate(h, false) + debugTrailer(false)));
                        }

                        code.Add(new QS2_Goto(es));
                        code.Add(es);

                        // Unlike cancel all, this block continues at lx instead of ending the
                        // task, so the following statements still run.
                        es.ecode.Add(new QS2_CancelOtherTasks());
                        es.ecode.Add(new QS2_Goto(lx));

                        code.Add(lx);
                        return;
                    }

                #region "send command and wait for response" Obsolete but left intact

                // These command forms produce no code.
                case Q4.SFC4_START_GALIL_COMMAND:
                case Q4.SFC4_START_GALIL_MC_COMMAND:
                case Q4.SFC4_START_GALIL_BC_COMMAND:
                case Q4.SFC4_START_GALIL_BC_MC_COMMAND:
                    {
                        return;
                    }
                #endregion
            }
        }
    }
}
