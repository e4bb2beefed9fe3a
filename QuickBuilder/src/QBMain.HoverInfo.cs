/*
 * Builds the hover text for a variable name in the script editors and works out which controller
 * value the debugger should read for it. It also routes the editors' context-menu and
 * IntelliPrompt events to shared handlers. getMouseHoverInfo turns a name and optional row and
 * column operands into a description, and returns the read target through ref parameters.
 * getVariableValue resolves named operands by reading them live over debugConnection. Both scan
 * every controller's ResObjCollection and match nodes on the text before the first space of
 * ToString(). The member-list closing handler keeps the list open through skipClosed and e.Cancel
 * when it chains into a follow-up list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinToolbars;
using ActiproSoftware.SyntaxEditor;
using System.Data.SqlClient;
using System.Collections.Generic;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using QuickBuilder.QS;
using Infragistics.Win.UltraWinTabControl;
using System.Reflection;
using QuickScope;
using DevExpress.XtraGrid;

namespace QuickBuilder
{
	public partial class QBMain : System.Windows.Forms.Form
	{
        #region MOUSE HOVER INFORMATION
        //
        // mouse hover items
        //

        private String getMouseHoverInfo(String varType, String varName, ref int num, ref int rtype, ref int varRow, ref int varCol, String s_row, String s_col, Boolean isMSB, ref ResourceObjectNode o_node)
        {
            // Returns a one-line description, or null when nothing matches. Through ref parameters
            // it reports what to read: num is the register or fixed object number, rtype the
            // variant type, and varRow and varCol the indices. o_node receives the matched
            // resource node. result starts as null, so a later += on it acts like appending to an
            // empty string.
            String result = null;
            // axisProp holds the property part of a dotted name once an axis, PID or xvar match
            // splits it. It stays empty for name-only matches, and that empty value later selects
            // the plain path text.
            String axisProp = "";
            ProjectNode projectNode = QBProject.Instance.Pages;
            // s_condition is the "row, col" text shown in parentheses in the tooltip. An operand
            // that cannot be resolved is shown as "?".
            String s_condition = "";
            // invalidValues is set when either operand resolves to a negative value. It makes
            // symbol and built-in axis matches report -1 for both indices instead of real
            // positions.
            Boolean invalidValues = false;

            // Reset before any early return, so a call that finds no readable target leaves num at
            // -1.
            num = -1;

            //
            // error if no variable name
            //
            if (varName.Length == 0)
            {
                return null;
            }

            //
            // process operands
            //
            if (s_col.Length > 0)
            {
                try
                {
                    // A numeric literal is used directly; any other text throws and falls through
                    // to the variable lookup.
                    varCol = Convert.ToInt32(s_col);
                }
                catch (Exception)
                {
                    // A non-numeric operand is taken as a variable name and replaced by its live
                    // value. That value is -1 when the debugger is off, the name is unknown or the
                    // read fails.
                    varCol = getVariableValue(s_col);
                }

                // Any negative value counts as unresolved, including a variable that really holds
                // a negative number.
                if (varCol < 0)
                {
                    invalidValues = true;
                    s_condition = ", ?";
                }
                else
                {
                    s_condition = ", " + varCol;
                }
            }

            if (s_row.Length > 0)
            {
                try
                {
                    varRow = Convert.ToInt32(s_row);
                }
                catch (Exception)
                {
                    varRow = getVariableValue(s_row);
                }

                if (varRow < 0)
                {
                    // An unresolved row also clears the column, so both indices are unusable
                    // together. e.g. s_row "idx" with the debugger off and s_col "5" give varRow
                    // -1, varCol -1 and s_condition "?, 5".
                    varCol = -1;
                    invalidValues = true;
                    s_condition = "?" + s_condition;
                }
                else
                {
                    s_condition = varRow + s_condition;
                }
            }

            // MSB editors name things differently. cbit and cvar are answered directly. Other
            // names either take the active axis selection (debugger on) or are looked up in the
            // global and MSB variable tables (debugger off).
            if (isMSB)
            {
                if (varName.Equals("cbit"))
                {
                    //
                    // on MSB, cbit, cvar refers to active joint
                    //
                    varType = comboBox_ActiveMSBAxis.Text;
                    // Keeps varType non-null, because later code calls varType.Length.
                    if (varType == null)
                    {
                        varType = "";
                    }
                    // Same number, rtype and text as the $CBITS case further down. varCol is
                    // forced to 0, so only the row operand selects the bit.
                    num = 36823;
                    rtype = 1;
                    varCol = 0;
                    result = "(var, boolean) [ReadWrite] common bit (" + s_condition + "), overlap with first 32 common vars";
                    return result;
                }

                if (varName.Equals("cvar"))
                {
                    //
                    // on MSB, cbit, cvar refers to active joint
                    //
                    varType = comboBox_ActiveMSBAxis.Text;
                    if (varType == null)
                    {
                        varType = "";
                    }
                    // Mirrors the $CVARS case, with the row operand choosing the variable.
                    num = 36824;
                    rtype = 1;
                    varCol = 0;
                    result = "(var, int8) [ReadWrite] common variable (" + s_condition + "), first 32 overlap with common bits";
                    return result;
                }

                if (debuggerEnabled)
                {
                    //
                    // debugger enabled, variable could be one of the joint properties
                    // we don't know which NICE motion property without "joint."
                    // specifier, set varType for activeJoint if not already set
                    //
                    varType = comboBox_ActiveMSBAxis.Text;
                    // With the debugger on, the active axis name becomes varType. The controller
                    // search below then runs its typed branch and treats varName as a property of
                    // that axis.
                    if (varType == null)
                    {
                        varType = "";
                    }
                }
                else
                {
                    //
                    // not debug enabled, variable could be one of the joint properties
                    // we don't know which motion property without joint. specifier,
                    // we need to check for it now
                    //
                    varType = "";
                    //
                    // is there a global variable matching this name
                    //
                    DataRow row = GlobalData.getRowForVname(varName);
                    // A match in the global variable table describes the name as an axis property.
                    // "readtc" access is shown as ReadOnly and any other value as ReadWrite, and a
                    // "status" type is shown as int8. result is still null here, so the text
                    // begins at "(axis.prop, ", and num stays -1.
                    if (row != null)
                    {
                        string acc = (string)row["vacc"];
                        if (acc.Equals("readtc"))
                        {
                            acc = "ReadOnly";
                        }
                        else
                        {
                            acc = "ReadWrite";
                        }
                        string vtype = (string)row["vtype"];
                        if (vtype.Equals("status"))
                        {
                            vtype = "int8";
                        }
                        string descr;
                        try
                        {
                            // Read inside a try, so a missing column or a non-string value such as
                            // DBNull gives an empty description instead of an exception.
                            descr = (string)row["descr"];
                        }
                        catch (Exception)
                        {
                            descr = "";
                        }

                        result += "(axis.prop, " + vtype + ") [" + acc + "] " + descr;
                        return result;
                    }

                    // is there a user variable matching this name
                    ArrayList alist = QBProject.Instance.getAllMSBVars();
                    foreach (string s in alist)
                    {
                        if (s.Equals(varName))
                        {
                            result = "(axis.var, float64) [ReadWrite] user variable";
                            break;
                        }
                    }
                    return result;
                }
            }

            // Reserved $ names map straight to controller storage without looking at the project
            // tree, and each case returns at once. e.g. $CBITS with s_row "4" and no column gives
            // s_condition "4", num 36823, rtype 1, varRow 4 and varCol 0.
            if ((varName.Equals("$CBITS")) ||
                ((isMSB) && (varName.Equals("cbit"))))
            {
                num = 36823;
                rtype = 1;
                varCol = 0;
                result = "(var, boolean) [ReadWrite] common bit (" + s_condition + "), overlap with first 32 common vars";
                return result;
            }

            if ((varName.Equals("$CVARS")) ||
                ((isMSB) && (varName.Equals("cvar"))))
            {
                num = 36824;
                rtype = 1;
                varCol = 0;
                result = "(var, int8) [ReadWrite] common variable (" + s_condition + "), first 32 overlap with common bits";
                return result;
            }

            // For $REGISTERS the row operand is itself the register number, so num takes varRow
            // and the column is 0.
            if ((varName.Equals("$REGISTERS")) && (!isMSB))
            {
                varCol = 0;
                num = varRow;
                rtype = 1;
                result = "(var, int) [ReadWrite] direct register access (" + s_condition + ")";
                return result;
            }

            if ((varName.Equals("$AXISMAP")) && (!isMSB))
            {
                // Axis mapping moves the requested row into varCol and sets varRow to -13. This is
                // the same number and -13 position the axis search below uses when it queries the
                // controller. e.g. row 2 gives num 36820, varCol 2, varRow -13.
                num = 36820;
                varCol = varRow;
                varRow = -13;
                rtype = 1;
                result = "(var, int) [ReadWrite] direct axis mapping access (" + s_condition + ")";
                return result;
            }

            if ((varName.Equals("$DINPUTS")) && (!isMSB))
            {
                varCol = 0;
                num = varRow;
                rtype = 1;
                result = "(var, boolean) [ReadOnly] direct digital input access (" + s_condition + ")";
                // Positive rows are offset by 2000 for digital inputs, so row 5 gives num 2005. A
                // row of 0, or an unresolved -1, is left unchanged.
                if (num > 0)
                {
                    num = num = num + 2000;
                }
                return result;
            }

            if ((varName.Equals("$DOUTPUTS")) && (!isMSB))
            {
                varCol = 0;
                num = varRow;
                rtype = 1;
                result = "(var, boolean) [ReadWrite] direct digital output access (" + s_condition + ")";
                if (num > 0)
                {
                    // Digital outputs use an offset of 1000 instead, so row 5 gives num 1005.
                    num = num = num + 1000;
                }
                return result;
            }

            //
            // search all controllers to see if any qs variables match  
            //
            for (int i = 0; i < projectNode.Nodes.Count; i++)
            {
                ControllerNode controllerNode = (ControllerNode)projectNode.Nodes[i];

                List<ResourceObjectNode> ro_collection = controllerNode.Controller.ResObjCollection;
                // A controller with no resource collection returns null at once, without checking
                // the remaining controllers.
                if (ro_collection == null)
                {
                    return null;
                }

                foreach (ResourceObjectNode ro_node in ro_collection)
                {
                    ResourceObjectNode tnode = ro_node;

                    // Nodes whose text starts with "?" are skipped, as in getVariableValue.
                    if (ro_node.ToString().StartsWith("?"))
                    {
                        continue;
                    }

                    String nodeText = ro_node.ToString();
                    // Only the text before the first space is compared. pos is kept for later: a
                    // node text with no space (pos -1) is described by its type or assignment,
                    // while any other is described by its controller.module.logical path.
                    int pos = nodeText.IndexOf(" ");
                    if (pos > 0)
                    {
                        nodeText = nodeText.Substring(0, pos);
                    }

                    // In a typed search, the node is matched against varType, and varName is the
                    // property or member under it.
                    if (varType.Length > 0)
                    {
                        //
                        // typed variable search (.var, .nvar, .xvar, .pid)
                        //
                        if (ro_node is Axis || ro_node is ECAT_Axis)
                        {
                            //
                            // varName format is <axis_name>.<prop_name>, i.e. "cart_x.velo_cmd"
                            // if an axis, update varName to be the prop_name and convert varName to be axis.prop
                            // varType will be the axis name 
                            //
                            if (!nodeText.Equals(varType))
                            {
                                continue;
                            }

                            // break the <axis_name>.<prop_name> format into parts
                            axisProp = varName;
                            // From here varName holds the axis name and axisProp the property.
                            // e.g. varType "cart_x" and varName "velo_cmd" become varName
                            // "cart_x", axisProp "velo_cmd" and varType "axis".
                            varName = varType;
                            varType = "axis";

                            // get the numerical part of the logical name, i.e. "axis 01"
                            int k = ro_node.LogicalName.IndexOf('0');
                            if (k < 0)
                            {
                                k = 1;
                            }
                            else
                            {
                                try
                                {
                                    k = int.Parse(ro_node.LogicalName.Substring(k));
                                }
                                catch (Exception)
                                {
                                    k = 1;
                                }
                            }

                            // is the logical name for this axis the same as the one belonging to the type axis.var, if not
                            // we need to search for the correct logical name
                            int m_axis = 36820;
                            int m_row = k;
                            int m_col = -13;
                            int m_rtype = 1;
                            // With the debugger on, the controller is read at the same fixed
                            // number and -13 position that $AXISMAP uses, with k as the other
                            // index. Offline, o_ret is null and the tree's own numbering is kept.
                            Object o_ret = debuggerEnabled ? debugConnection.get1vWithError(m_axis, m_rtype, m_col, m_row) : null;
                            if ((o_ret != null) && ((int)o_ret != k))
                            {
                                // A different answer switches to the node whose logical name is
                                // "axis " plus three digits, e.g. 7 gives "axis 007". varName, k,
                                // tnode and nodeText then follow that node. If no node has that
                                // name, nothing changes.
                                String newLogicalName = "axis " + ((int)o_ret).ToString("D3");
                                foreach (ResourceObjectNode curr_ro_node in ro_collection)
                                {
                                    if (curr_ro_node.ToString().StartsWith("?"))
                                    {
                                        continue;
                                    }

                                    if (curr_ro_node is Axis || curr_ro_node is ECAT_Axis)
                                    {
                                        if (curr_ro_node.LogicalName.Equals(newLogicalName))
                                        {
                                            varName = curr_ro_node.FriendlyName;
                                            k = (int)o_ret;
                                            tnode = curr_ro_node;
                                            nodeText = curr_ro_node.ToString();
                                            pos = nodeText.IndexOf(" ");
                                            if (pos > 0)
                                            {
                                                nodeText = nodeText.Substring(0, pos);
                                            }
                                            break;
                                        }
                                    }
                                }
                            }

                            //
                            // search all xvs for axis.property
                            //
                            int j;
                            // Linear scan of the controller symbols for "axis.prop". If j equals
                            // Count afterwards, no symbol matched.
                            for (j = 0; j < controllerSymbols.Count; j++)
                            {
                                if (((LorriRio.Symbol)controllerSymbols[j]).Name.Equals(varName + "." + axisProp))
                                {
                                    break;
                                }
                            }

                            // A symbol match supplies the property and object numbers directly,
                            // along with its own variant type.
                            if (j != controllerSymbols.Count)
                            {
                                LorriRio.Symbol symbol = (LorriRio.Symbol)controllerSymbols[j];
                                num = 36822;
                                if (invalidValues)
                                {
                                    varCol = varRow = -1;
                                }
                                else
                                {
                                    varCol = symbol.PropertyNumber;
                                    varRow = symbol.RegisterOrObjectNumber;
                                }
                                rtype = symbol.VariantType;
                            }
                            else
                            {
                                //
                                // axis.var, check if its one of the builtin ones
                                //
                                int i_axisVar = GlobalData.getIndexForVname(axisProp);
                                if (i_axisVar >= 0)
                                {
                                    num = 36822;
                                    if (invalidValues)
                                    {
                                        varCol = varRow = -1;
                                    }
                                    else
                                    {
                                        varCol = i_axisVar;
                                        varRow = k - 1;
                                    }
                                    rtype = 16;
                                }
                            }
                        }
                        else if (ro_node is Variable || ro_node is NVVariable)
                        {
                            //
                            // varName format is <varname>
                            //
                            if (!nodeText.Equals(varType))
                            {
                                continue;
                            }

                            // A variable is read from its assigned register, using the
                            // assignment's register number and variant type. The text is wrapped
                            // into the var/nvar format further down.
                            result = ", Register - " + ro_node.Assignment;
                            rtype = ro_node.Assignment.BinaryConnectionVariantType;
                            num = ro_node.Assignment.QS2RegNum;
                            if (s_row.Length == 0) varRow = 0; // a register without an index is read at its first cell
                        }
                        else
                        {
                            //
                            // varName format is <pidname>.<prop_name>, i.e. "_PID1.Setpoint"
                            // varType is the PIDname
                            // update varName to be the prop_name and varType to be pid so we can search for <pidname>.<prop_name> in the symbols list
                            //
                            if (!(ro_node is PID) || !nodeText.Equals(varType))
                            {
                                continue;
                            }

                            // create <pidname>.<prop_name>
                            axisProp = varName;
                            varName = varType;
                            varType = "pid";

                            // check the PID properties list
                            int m;
                            for (m = 0; m < controllerSymbols.Count; m++)
                            {
                                if (((LorriRio.Symbol)controllerSymbols[m]).Name.Equals(varName + "." + axisProp))
                                {
                                    break;
                                }
                            }

                            // Only a symbol match sets num for a PID. An unknown property leaves
                            // num at -1, but the PID text is still built.
                            if (m != controllerSymbols.Count)
                            {
                                LorriRio.Symbol symbol = (LorriRio.Symbol)controllerSymbols[m];
                                num = 36820;
                                if (invalidValues)
                                {
                                    varCol = varRow = -1;
                                }
                                else
                                {
                                    varCol = symbol.PropertyNumber;
                                    varRow = symbol.RegisterOrObjectNumber;
                                }
                                rtype = symbol.VariantType;
                            }
                        }
                    }
                    else
                    {
                        //
                        // name only search (.variable, .nvvariable, .digitalinput, .digitaloutput, .xvar)
                        //

                        //
                        // check single name search, match name to tree
                        //
                        if (!nodeText.Equals(varName))
                        {
                            continue;
                        }

                        if (ro_node is Axis || ro_node is ECAT_Axis)
                        {
                            //
                            // match to an axis
                            //
                            varType = "_axis";
                        }
                    }

                    // Only a node text with no space reaches this branch. A text with a leading
                    // space (pos 0) goes to the path branch.
                    if (pos < 0)
                    {
                        //
                        // didn't find " "
                        //
                        if (ro_node.Assignment == null)
                        {
                            // A node without an assignment falls back to its type name.
                            result = ro_node.TypeName;
                            if (ro_node is PID)
                            {
                                PID pid = (PID)ro_node;
                                // A PID's text is its description followed by the type and
                                // description of the QS4 property whose name equals axisProp. If
                                // no property matches, only "Description: " remains.
                                result = pid.Description + ": ";
                                foreach (QS4Property prop in pid.QS4Properties)
                                {
                                    if (prop.name.Equals(axisProp))
                                    {
                                        result += "(" + prop.type.ToString() + ") " + prop.description;
                                        break;
                                    }
                                }
                            }
                            else if (ro_node is XVar)
                            {
                                varType = "xvar";
                                axisProp = "value";
                                // The suffix loses its first character and is followed by ") ", so
                                // the "(xvar, " prefix added in the formatting step completes the
                                // parentheses, giving "(xvar, <suffix>) [ReadOnly] internal
                                // constant".
                                String suffix = ((XVar)ro_node).Suffix.Substring(1);
                                if (((XVar)ro_node).isReadOnly())
                                {
                                    result = suffix + ") [ReadOnly] internal constant";
                                }
                                else
                                {
                                    result = suffix + ") [ReadWrite] internal variable";
                                }

                                //
                                // search all xvs for xvar.value
                                //
                                int n;
                                // An xvar is read through the symbol "name.value", found by the
                                // same linear scan used for axes.
                                for (n = 0; n < controllerSymbols.Count; n++)
                                {
                                    if (((LorriRio.Symbol)controllerSymbols[n]).Name.Equals(varName + "." + axisProp))
                                    {
                                        break;
                                    }
                                }

                                if (n != controllerSymbols.Count)
                                {
                                    LorriRio.Symbol symbol = (LorriRio.Symbol)controllerSymbols[n];
                                    num = 36820;
                                    if (invalidValues)
                                    {
                                        varCol = varRow = -1;
                                    }
                                    else
                                    {
                                        varCol = symbol.PropertyNumber;
                                        varRow = symbol.RegisterOrObjectNumber;
                                    }
                                    rtype = symbol.VariantType;
                                }
                            }
                        }
                        else
                        {
                            // An assigned node reports its register number and variant type. The
                            // text is wrapped later by the var, nvar, din, dout, ain or aout
                            // format.
                            result = ", Register - " + ro_node.Assignment;
                            rtype = ro_node.Assignment.BinaryConnectionVariantType;
                            num = ro_node.Assignment.QS2RegNum;
                            if (s_row.Length == 0) varRow = 0; // a register without an index is read at its first cell
                        }
                    }
                    else
                    {
                        //
                        // break ControllerName/Module/ResObjName into pieces
                        //

                        // get ControllerName, remove Controller ID
                        int colonPos = tnode.ControllerName.IndexOf(":");

                        if (axisProp.Length == 0)
                        {
                            //
                            // no axis prop, show assignment with controller/module/obj name
                            //
                            if (tnode.Assignment == null)
                            {
                                // tnode is used rather than ro_node, so an axis redirected by the
                                // controller's map is described by the node it resolved to.
                                result = tnode.ControllerName.Substring(colonPos + 1) + "." + tnode.ModuleName + "." + tnode.LogicalName;
                            }
                            else
                            {
                                // The "]" here closes the "[ReadWrite, " or "[ReadOnly, " opener
                                // that the din, dout, ain and aout formats add later.
                                result = tnode.ControllerName.Substring(colonPos + 1) + "." + tnode.ModuleName + "." + tnode.LogicalName + "], Register - " + tnode.Assignment;
                                rtype = tnode.Assignment.BinaryConnectionVariantType;
                                num = tnode.Assignment.QS2RegNum;
                                if (s_row.Length == 0) varRow = 0; // a register without an index is read at its first cell
                            }
                        }
                        else
                        {
                            //
                            // has axis prop, assignment not used
                            //
                            result = tnode.ControllerName.Substring(colonPos + 1) + "." + tnode.ModuleName + "." + tnode.LogicalName;
                        }

                        // For an axis with a property, a match among the built-in axis variables
                        // returns at once with the path inside the access brackets: "(axis.prop,
                        // <type>) [<access>, <path>] <descr>". num, varRow and varCol keep the
                        // values set above.
                        if (ro_node is Axis || ro_node is ECAT_Axis)
                        {
                            //
                            // check builtin axis.var variables
                            //
                            DataRow row = GlobalData.getRowForVname(axisProp);
                            if (row != null)
                            {
                                string acc = (string)row["vacc"];
                                if (acc.Equals("readtc"))
                                {
                                    acc = "ReadOnly";
                                }
                                else
                                {
                                    acc = "ReadWrite";
                                }
                                string vtype = (string)row["vtype"];
                                if (vtype.Equals("status"))
                                {
                                    vtype = "int8";
                                }
                                string descr;
                                try
                                {
                                    descr = (string)row["descr"];
                                }
                                catch (Exception)
                                {
                                    descr = "";
                                }

                                result = "(axis.prop, " + vtype + ") [" + acc + ", " + result + "] " + descr;

                                return result;
                            }
                        }
                    }

                    //
                    // format text based on variable type
                    //
                    if (varType.Length > 0)
                    {
                        //
                        // format with .var, .nvvar, .xvar, etc
                        //
                        if (ro_node is Variable && varType.Equals("var"))
                        {
                            result = "(var, " + ro_node.Assignment.type + ") [ReadWrite] " + result + " (" + s_condition + ")";
                        }
                        else if (ro_node is NVVariable && varType.Equals("nvar"))
                        {
                            result = "(nvar, " + ro_node.Assignment.type + ") [ReadWrite] " + result + " (" + s_condition + ")";
                        }

                        if (ro_node is XVar && varType.Equals("xvar"))
                        {
                            result = "(xvar, " + result;
                        }
                        else if (ro_node is NVVariable)
                        {
                            result = "(nvar, " + ro_node.Assignment.type + ") [ReadWrite] " + result + " (" + s_condition + ")";
                        }
                        else if (ro_node is Variable)
                        {
                            result = "(var, " + ro_node.Assignment.type + ") [ReadWrite] " + result + " (" + s_condition + ")";
                        }
                        else if (ro_node is DigitalInput && varType.Equals("din"))
                        {
                            result = "(din, " + ro_node.Assignment.type + ") [ReadOnly, " + result;
                        }
                        else if (ro_node is DigitalOutput && varType.Equals("dout"))
                        {
                            result = "(dout, " + ro_node.Assignment.type + ") [ReadWrite, " + result;
                        }
                        else if (ro_node is AnalogInput && varType.Equals("ain"))
                        {
                            result = "(ain, " + ro_node.Assignment.type + ") [ReadOnly, " + result;
                        }
                        else if (ro_node is AnalogOutput && varType.Equals("aout"))
                        {
                            result = "(aout, " + ro_node.Assignment.type + ") [ReadWrite, " + result;
                        }
                        else if (ro_node is PID && varType.Equals("pid"))
                        {
                            result = "(pid) " + result;
                        }
                        else if ((ro_node is Axis || ro_node is ECAT_Axis) && varType.Equals("axis"))
                        {
                            result = "(axis.var, float64) [ReadWrite, " + result + "] user variable";
                        }
                        else if ((ro_node is Axis || ro_node is ECAT_Axis) && varType.Equals("_axis"))
                        {
                            result = "(axis) [" + result + "] ";
                        }
                    }
                    else
                    {
                        //
                        // no leading (.var, .nvar, .xvar)  specification (.variable, .nvvariable, .digitalinput, .digitaloutput, .xvar)
                        //
                        if (ro_node is Variable)
                        {
                            result = "(var, " + ro_node.Assignment.type + ") [ReadWrite] "
                                + result + " (" + s_condition + ")";
                        }
                        else if (ro_node is NVVariable)
                        {
                            result = "(nvar, " + ro_node.Assignment.type + ") [ReadWrite] "
                                + result + " (" + s_condition + ")";
                        }

                        if (ro_node is XVar)
                        {
                            result = "(xvar, " + result;
                        }
                        else if (ro_node is DigitalInput)
                        {
                            result = "(din, " + ro_node.Assignment.type + ") [ReadOnly, " + result;
                        }
                        else if (ro_node is DigitalOutput)
                        {
                            result = "(dout, " + ro_node.Assignment.type + ") [ReadWrite, " + result;
                        }
                        else if (ro_node is AnalogInput)
                        {
                            result = "(ain, " + ro_node.Assignment.type + ") [ReadOnly, " + result;
                        }
                        else if (ro_node is AnalogOutput)
                        {
                            result = "(aout, " + ro_node.Assignment.type + ") [ReadWrite, " + result;
                        }
                    }

                    // o_node reports the node that was actually used, which differs from ro_node
                    // when the controller's axis map redirected the search.
                    o_node = tnode;
                    break;
                }
            }
 
            // null when no reserved name and no resource node matched.
            return result;

        }

        /// <summary>
        /// Resolves an operand name to the live value of a project variable by reading it over
        /// debugConnection. Returns -1 when the debugger is off, when no Variable or NVVariable
        /// node has that name, or when the read returns null.
        /// </summary>
        private int getVariableValue(String varName)
        {
            // varType ends up as 1 for either kind of match and is passed to the read as its
            // variant type.
            int varType = -1;
            int varRegister = -1;

            ProjectNode projectNode = QBProject.Instance.Pages;

            if (!debuggerEnabled)
            {
                return -1;
            }

            // variable not defined with .variable/.nvvariable, need to search all controllers for variable name
            for (int i = 0; i < projectNode.Nodes.Count; i++)
            {
                ControllerNode controllerNode = (ControllerNode)projectNode.Nodes[i];

                List<ResourceObjectNode> ro_collection = controllerNode.Controller.ResObjCollection;
                if (ro_collection == null)
                {
                    // A controller without a resource collection ends the lookup with -1.
                    return -1;
                }

                foreach (ResourceObjectNode ro_node in ro_collection)
                {
                    if (ro_node.ToString().StartsWith("?"))
                    {
                        continue;
                    }

                    String nodeText = ro_node.ToString();
                    int pos = nodeText.IndexOf(" ");
                    if (pos > 0)
                    {
                        nodeText = nodeText.Substring(0, pos);
                    }

                    // A Variable match stops scanning this controller, but an NVVariable match
                    // does not, so a later node with the same name overrides it. Later controllers
                    // are scanned either way, and a match there replaces varRegister.
                    if ((ro_node is Variable) && (varName.Equals(nodeText)))
                    {
                        varType = 1;
                        varRegister = ro_node.Assignment.QS2RegNum;
                        break;
                    }
                    else if ((ro_node is NVVariable) && (varName.Equals(nodeText)))
                    {
                        varType = 1;
                        varRegister = ro_node.Assignment.QS2RegNum;
                    }
                }
            }

            if (varRegister < 0)
            {
                return -1;
            }
            else
            {
                // Row and column are both passed as 0, so the first cell of the register is read.
                Object o = debugConnection.get1vWithError(varRegister, varType, 0, 0);
                if (o == null)
                {
                    return -1;
                }
                else
                {
                    // A boxed value that is not an int throws InvalidCastException here.
                    return (int)o;
                }
            }
        }

		#endregion MOUSE HOVER INFORMATION

      
        #region CONTEXT MENU

        /// <summary>
        /// All three editors raise the same event and forward it to one routine. The arguments are
        /// passed by ref, but the routine never reassigns them.
        /// </summary>
        private void editor_ContextMenuRequested(object sender, ActiproSoftware.SyntaxEditor.ContextMenuRequestEventArgs e)
        {
            ContextMenuRequested(ref sender, ref e);
        }

        private void syntaxEditor1_ContextMenuRequested(object sender, ActiproSoftware.SyntaxEditor.ContextMenuRequestEventArgs e)
        {
            ContextMenuRequested(ref sender, ref e);
        }

        private void syntaxEditor2_ContextMenuRequested(object sender, ActiproSoftware.SyntaxEditor.ContextMenuRequestEventArgs e)
        {
            ContextMenuRequested(ref sender, ref e);
        }

        private void ContextMenuRequested(ref Object sender, ref ActiproSoftware.SyntaxEditor.ContextMenuRequestEventArgs e)
        {
            // EditorQB is the main editor; any other sender is cast to Editor, the debug editor.
            if (sender is QuickBuilder.QS.EditorQB)
            {
                // on main editor

                EditorQB editorWindow;
                editorWindow = (EditorQB)sender;

                foreach (MenuItem item in editorWindow.ContextMenu.MenuItems)
                {
                    // Every item is re-enabled first, so an item disabled when the menu last
                    // opened recovers. Only Undo, Redo, Cut and Paste are then checked against the
                    // editor's current state; all other items stay enabled.
                    item.Enabled = true;
                    if (item.Text.Equals("Undo"))
                    {
                        if (!editorWindow.CanUndo())
                            item.Enabled = false;
                    }
                    else if (item.Text.Equals("Redo"))
                    {
                        if (!editorWindow.CanRedo())
                            item.Enabled = false;
                    }
                    else if (item.Text.Equals("Cut"))
                    {
                        if (!editorWindow.CanCut())
                            item.Enabled = false;
                    }
                    // Paste uses a separate if rather than else-if. Because each item has one
                    // text, the result is the same.
                    if (item.Text.Equals("Paste"))
                    {
                        if (!editorWindow.CanPaste())
                            item.Enabled = false;
                    }
                }
            }
            else
            {
                // on debug editor

                Editor editorWindow;
                editorWindow = (Editor)sender;

                // Same rules as the main-editor branch, checked against the debug editor's own
                // undo and clipboard state.
                foreach (MenuItem item in editorWindow.ContextMenu.MenuItems)
                {
                    item.Enabled = true;
                    if (item.Text.Equals("Undo"))
                    {
                        if (!editorWindow.CanUndo())
                            item.Enabled = false;
                    }
                    else if (item.Text.Equals("Redo"))
                    {
                        if (!editorWindow.CanRedo())
                            item.Enabled = false;
                    }
                    else if (item.Text.Equals("Cut"))
                    {
                        if (!editorWindow.CanCut())
                            item.Enabled = false;
                    }
                    if (item.Text.Equals("Paste"))
                    {
                        if (!editorWindow.CanPaste())
                            item.Enabled = false;
                    }
                }
            }
        }


        #endregion CONTEXT MENU

 
        #region INTELLI-PROMPT EVENT HANDLING
        //
        //
        // INTELLI-PROMPT EVENT HANDLING
        //
        //

        private void editor_IntelliPromptMemberListClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // CancelEventArgs is a class, so Cancel set by the shared routine reaches the editor
            // whether or not it is passed by ref.
            IntelliPromptMemberListClosing(sender, ref e);
        }

        private void syntaxEditor1_IntelliPromptMemberListClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IntelliPromptMemberListClosing(sender, ref e);
        }

        private void syntaxEditor2_IntelliPromptMemberListClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IntelliPromptMemberListClosing(sender, ref e);
        }
        
        /// <summary>
        /// Decides, from the key that closed an IntelliPrompt member list, whether the list really
        /// closes. Backspace resets the IntelliHelp state. Return may replace the typed fragment
        /// and open a follow-up list instead of closing.
        /// </summary>
        private void IntelliPromptMemberListClosing(object obj, ref System.ComponentModel.CancelEventArgs e)
        {
            IntelliHelp iHelp;
            SyntaxEditor syntaxEditor;
            String ck = "";
            Boolean isMSB;

            // Both editor classes provide intelliHelp, lastKeyDown and isMSB; any other sender is
            // ignored.
            if (obj is EditorQB)
            {
                syntaxEditor = (ActiproSoftware.SyntaxEditor.SyntaxEditor)obj;
                iHelp = ((EditorQB)obj).intelliHelp;
                ck = ((EditorQB)obj).lastKeyDown;
                isMSB = ((EditorQB)obj).isMSB;
            }
            else if (obj is Editor)
            {
                syntaxEditor = (ActiproSoftware.SyntaxEditor.SyntaxEditor)obj;
                iHelp = ((Editor)obj).intelliHelp;
                ck = ((Editor)obj).lastKeyDown;
                isMSB = ((Editor)obj).isMSB;
            }
            else
            {
                return;
            }

            //
            // closed by double click
            //
            String memberText = syntaxEditor.IntelliPrompt.MemberList.SelectedItem.Text;

            // Backspace clears the stored token state and lets the list close.
            if (ck.Equals("Back"))
            {
                iHelp.clearInteliState();
                return;
            }
            if (ck.Equals("Return"))
            {
                // "Property-Motion" opens the motion property list instead of inserting text. The
                // typed fragment after the base token and its one-character separator is deleted,
                // and the caret is placed there. e.g. base token "axis1" at offset 10 with
                // fragment "ve": offsets 16 to 18 are removed and the caret goes to 16.
                if (memberText.Equals("Property-Motion"))
                {
                    memberText = iHelp.intelli_extToken;
                    syntaxEditor.SelectedView.Selection.StartOffset = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1;
                    syntaxEditor.SelectedView.Selection.EndOffset = syntaxEditor.SelectedView.Selection.StartOffset + memberText.Length;
                    syntaxEditor.SelectedView.DeleteSelectedText(DocumentModificationType.GroupWithPrevious, DocumentModificationOptions.None);
                    syntaxEditor.SelectedView.Selection.StartOffset = syntaxEditor.SelectedView.Selection.EndOffset
                        = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1;
                    ck = "";
                    iHelp.addMotionPropertyMenu();
                    // e.Cancel stops the list from closing, and skipClosed is set on every path
                    // that cancels.
                    skipClosed = true;
                    e.Cancel = true;
                }
                else if (iHelp.intelli_propertyActive)
                {
                    memberText = iHelp.intelli_extToken;
                    syntaxEditor.SelectedView.Selection.StartOffset = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1;
                    syntaxEditor.SelectedView.Selection.EndOffset = syntaxEditor.SelectedView.Selection.StartOffset + memberText.Length;
                    syntaxEditor.SelectedView.DeleteSelectedText(DocumentModificationType.GroupWithPrevious, DocumentModificationOptions.None);
                    syntaxEditor.SelectedView.Selection.StartOffset = syntaxEditor.SelectedView.Selection.EndOffset
                        = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1;
                    ck = "";
                    // For an active property list, the same cleanup runs and the motion group list
                    // for the selected entry opens. The selected item's text is read again because
                    // memberText now holds the typed fragment.
                    iHelp.addMotionGroupMenu(syntaxEditor.IntelliPrompt.MemberList.SelectedItem.Text, isMSB);
                    skipClosed = true;
                    e.Cancel = true;
                }
                else if ((isMSB) && (iHelp.isCommand) && (ck.Equals("Return")))
                {
                    string[,] submenu = null;
                    // checkMSBCommand reports whether the chosen MSB command has subcommands and
                    // returns them in submenu. The close is cancelled only then; otherwise the
                    // list closes normally.
                    if (iHelp.checkMSBCommand(memberText.Trim(), ref submenu))
                    {
                        String prefix = iHelp.intelli_extToken;
                        syntaxEditor.SelectedView.Selection.StartOffset = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1;
                        syntaxEditor.SelectedView.Selection.EndOffset = syntaxEditor.SelectedView.Selection.StartOffset + prefix.Length;
                        // Here the typed prefix is replaced by the full command text and the caret
                        // is moved past it. e.g. base start 10, base length 4, prefix "mo",
                        // command "move": offsets 15 to 17 become "move" and the caret goes to 19.
                        syntaxEditor.SelectedView.ReplaceSelectedText(DocumentModificationType.NoMerge, memberText);
                        syntaxEditor.SelectedView.Selection.StartOffset = syntaxEditor.SelectedView.Selection.EndOffset
                            = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1 + memberText.Length;
                        ck = "";
                        // The chosen command is stored as the base for the subcommand list that
                        // opens next.
                        iHelp.intelli_baseSubCommand = memberText;
                        iHelp.addSubCommandMenu(ref submenu);
                        skipClosed = true;
                        e.Cancel = true;
                    }
                }
                else if ((iHelp.isCommand) && (ck.Equals("Return")))
                {
                    string[,] submenu = null;
                    // Non-MSB editors do the same with the QS command table. An MSB editor with an
                    // active command never gets here, because the branch above has already
                    // matched.
                    if (iHelp.checkQSCommand(memberText.Trim(), ref submenu))
                    {
                        String prefix = iHelp.intelli_extToken;
                        syntaxEditor.SelectedView.Selection.StartOffset = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1;
                        syntaxEditor.SelectedView.Selection.EndOffset = syntaxEditor.SelectedView.Selection.StartOffset + prefix.Length;
                        syntaxEditor.SelectedView.ReplaceSelectedText(DocumentModificationType.NoMerge, memberText);
                        syntaxEditor.SelectedView.Selection.StartOffset = syntaxEditor.SelectedView.Selection.EndOffset
                            = iHelp.intelli_baseTokenStartOffset + iHelp.intelli_baseToken.Length + 1 + memberText.Length;
                        ck = "";
                        iHelp.intelli_baseSubCommand = memberText;
                        iHelp.addSubCommandMenu(ref submenu);
                        skipClosed = true;
                        e.Cancel = true;
                    }
                }
            }
        }

        private void editor_IntelliPromptMemberListClosed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The Closed events of all three editors are forwarded to
            // IntelliPromptMemberListClosed, with the arguments passed by ref.
            IntelliPromptMemberListClosed(sender, ref e);
        }

        private void syntaxEditor1_IntelliPromptMemberListClosed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IntelliPromptMemberListClosed(sender, ref e);
        }

        private void syntaxEditor2_IntelliPromptMemberListClosed(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IntelliPromptMemberListClosed(sender, ref e);
        }

        #endregion INTELLI-PROMPT EVENT HANDLING
    }
}
