/*
 * Turns the assignment and condition statements held in atable and ctable into calls that read and
 * write numbered registers, and gives physical I/O resources their register numbers.
 * allocatePhysical derives a register from the number in a resource's logical name, attaches a
 * QS2Resource to the resource and records it in rtable. getResourceForString and its wrappers
 * resolve names against rtable, system variables and the parent TFE's locals. rewriteATable,
 * rewriteCTable and rewriteAssign use those lookups to produce write calls such as _IW or _DW.
 * handleStepNameReWrite then replaces step-label markers in lines that were already rewritten.
 * Every failure is reported to QS4ErrorDS.Instance; no exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using Northwoods.Go;
using QuickBuilder.ProjectResources;
using System.Web;
using System.Collections;
using QuickBuilder.QS.QS4;
using QuickScope;
using QuickBuilder.SFC;
using System.Linq;
using QuickBuilder;
using QuickBuilder.Project;

namespace QuickBuilder.QS
{
	public partial class QS4Translate
	{
		#region declaration and assignment of variables



        /// <summary>
        /// Gives an I/O resource a register from the number after the first space in its
        /// LogicalName, plus a base that depends on its kind. For example, a DigitalInput "din 5"
        /// gets 2000 + 5 = 2005. Returns false if there is no space, the number does not parse, the
        /// number is out of range or the kind is unsupported. An out-of-range resource whose
        /// ToString starts with "?" returns true but gets no assignment. On success it sets
        /// resource.Assignment and registers the friendly name in rtable.
        /// </summary>
        private bool allocatePhysical(ControllerNode controller,  ResourceObjectNode resource)
        {
            // Set in every branch that reaches the QS2Resource constructor; the final else returns
            // first.
            ResourceObjectNode.oType type;
            int expectedSize;
            // Only the first space counts, so "din 12" yields the text " 12". TryParse accepts the
            // leading space.
            int index = resource.LogicalName.IndexOf(" ");
            if (index < 0)
            {
                return false;
            }
            if (!Int32.TryParse(resource.LogicalName.Substring(index), out expectedSize))
            {
                return false;
            }
            int reg;
            if (resource is DigitalInput)
            {
                // Digital inputs occupy 2001..3024, so numbers 1..1024 are accepted; "din 1025"
                // gives 3025 and fails.
                reg = 2000 + expectedSize;
                type = ResourceObjectNode.oType.boolean;
                if (reg > 3024)
                {
                    if (resource.ToString().StartsWith("?"))
                        return true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2017));
                    return false;
                }
                // EtherCAT slave direction decides which e_slave list the register joins. In
                // TwinCAT QB mode the register is passed to addEtherCAT_RegReference instead.
                if (((DigitalInput)resource).EtherCAT_Slave == DigitalInput.EtherCAT_SlaveEnum.Read)
                {
                    // Reads resource.Assignment as it stands on entry, because the new assignment
                    // is only attached at the end of the method.
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                        this.e_slave_read_DIN.Add(reg);
                }
            }
            else if (resource is DigitalOutput)
            {
                // Digital outputs occupy 1001..1999, so numbers up to 999 are accepted.
                reg = 1000 + expectedSize;
                type = ResourceObjectNode.oType.boolean;
                if (reg > 1999)
                {
                    if (resource.ToString().StartsWith("?"))
                        return true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2018));
                    return false;
                }
                // Outputs can be Read, Write or Read_Write. Read_Write puts the same register in
                // both the read and the write list.
                if (((DigitalOutput)resource).EtherCAT_Slave == DigitalOutput.EtherCAT_SlaveEnum.Read)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                        this.e_slave_read_DOUT.Add(reg);
                }
                else if (((DigitalOutput)resource).EtherCAT_Slave == DigitalOutput.EtherCAT_SlaveEnum.Write)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                        this.e_slave_write_DOUT.Add(reg);
                }
                else if (((DigitalOutput)resource).EtherCAT_Slave == DigitalOutput.EtherCAT_SlaveEnum.Read_Write)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                    {
                        this.e_slave_read_DOUT.Add(reg);
                        this.e_slave_write_DOUT.Add(reg);
                    }
                }
            }
            else if (resource is AnalogInput)
            {
                // Analog inputs are stored as float64 in registers 8501..8756, so numbers 1..256
                // are accepted.
                reg = 8500 + expectedSize;
                type = ResourceObjectNode.oType.float64;
                if (reg > 8756)
                {
                    if (resource.ToString().StartsWith("?"))
                        return true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2019));
                    return false;
                }
                // Thermocouple and temperature settings are only checked for referenced inputs, on
                // compilers other than the three PC_Realtime variants and on modules whose name
                // lacks "M3-41A".
                if (resource.References.Count > 0 && this.activeController.Controller.Compiler != ControllerResource.compilerTypes.PC_Realtime && this.activeController.Controller.Compiler != ControllerResource.compilerTypes.PC_Realtime6_3 && this.activeController.Controller.Compiler != ControllerResource.compilerTypes.PC_Realtime7_0 && !resource.ModuleName.Contains("M3-41A"))
                {
                    if (((AnalogInput)resource).ThermocoupleType == AnalogInputThermocoupleEnum.NA && ((AnalogInput)resource).IsThermocouple)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Thermocouple input 'type' must be specified: " + resource, 100));
                        return false;
                    }
                    if (((AnalogInput)resource).TemperatureFormat == AnalogInputTemperatureEnum.NA && ((AnalogInput)resource).IsTemperature)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Temperature format must be specified: " + resource, 100));
                        return false;
                    }
                }
                // save the Scale & Offset info off for config code generator to use.
                aiScale[expectedSize - 1] = ((AnalogInput)resource).Scale;
                // The per-channel arrays are indexed from zero, so "ain 1" fills slot 0 and "ain
                // 256" fills slot 255.
                aiOffset[expectedSize - 1] = ((AnalogInput)resource).Offset;
                aiCT[expectedSize - 1] = ((AnalogInput)resource).ConversionType;
                aiRS[expectedSize - 1] = ((AnalogInput)resource).RangeSelect;
                // Stored as 1 or 0 rather than bool, alongside the other per-channel configuration
                // values.
                aiEtherCAT[expectedSize - 1] = ((AnalogInput)resource).IsEtherCAT ? 1 : 0;
                if (((AnalogInput)resource).EtherCAT_Slave == AnalogInput.EtherCAT_SlaveEnum.Read)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                        this.e_slave_read_AIN.Add(reg);
                }
            }
            else if (resource is AnalogOutput)
            {
                // Analog outputs are float64 registers 8001..8256, so numbers 1..256 are accepted.
                reg = 8000 + expectedSize;
                type = ResourceObjectNode.oType.float64;
                if (reg > 8256)
                {
                    if (resource.ToString().StartsWith("?"))
                        return true;
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2020));
                    return false;
                }

                // save the Scale & Offset info off for config code generator to use.
                aoScale[expectedSize - 1] = ((AnalogOutput)resource).Scale;
                aoOffset[expectedSize - 1] = ((AnalogOutput)resource).Offset;
                // Current mode is kept as 1 and voltage mode as 0 for the configuration generator.
                aoCM[expectedSize - 1] = ((AnalogOutput)resource).IsCurrent ? 1 : 0;
                aoEtherCAT[expectedSize - 1] = ((AnalogOutput)resource).IsEtherCAT ? 1 : 0;

                if (((AnalogOutput)resource).EtherCAT_Slave == AnalogOutput.EtherCAT_SlaveEnum.Read)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                        this.e_slave_read_AOUT.Add(reg);
                }
                else if (((AnalogOutput)resource).EtherCAT_Slave == AnalogOutput.EtherCAT_SlaveEnum.Write)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                        this.e_slave_write_AOUT.Add(reg);
                }
                else if (((AnalogOutput)resource).EtherCAT_Slave == AnalogOutput.EtherCAT_SlaveEnum.Read_Write)
                {
                    if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_QBMode)
                        this.addEtherCAT_RegReference(resource, resource.Assignment.QS2RegNum);
                    else
                    {
                        this.e_slave_read_AOUT.Add(reg);
                        this.e_slave_write_AOUT.Add(reg);
                    }
                }              
            }
            else
            {
                // Any resource that is not one of the four I/O kinds is rejected here.
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Cannot handle resource: " + resource, 100));
                return false;
            }
  
            // Physical I/O is always scalar. The resource keeps a link to its own assignment so
            // later lookups can reach the register number.
            QS2Resource v = new QS2Resource(type, ResourceObjectNode.oArray.scalar, reg, resource);
            resource.Assignment = v;
            // Resources with a blank friendly name get a register but cannot be found by name. A
            // repeated friendly name overwrites the earlier rtable entry.
            if (resource.FriendlyName.Trim().Length > 0)
            {
                rtable[resource.FriendlyName] = v;
            }
            return true;
        }
	
		/// <summary>
		/// Looks up the QS4 object named by the text before the first '.', so "obj.prop.x" looks up
		/// "obj". Returns null when no object has that name.
		/// </summary>
		private IQS4Object getQS4Object(String name)
		{
			// strip off ('.' + anything)
			int index = name.IndexOf('.');
			if (index >= 0)
			{
				name = name.Substring(0, index);
			}

			if (QS4Objects.ContainsKey(name))
			{
				return QS4Objects[name];
			}
			return null;
		}
		/// <summary>
		/// Passes the lookup to the object. It yields the rewritten variable name and its type, or
		/// false if the object does not know the property.
		/// </summary>
		private static bool processQS4Resource(IQS4Object obj, string var, out string mvar, out ResourceObjectNode.oType type)
		{
			return obj.processQS4Resource(var, out mvar, out type);
		}
		private void rewriteATable(int index)
		{
			String assignment = atable[index];
			if (assignment.StartsWith("/* "))
			{
				return;
			}
            
			string operation = "";

			// parse var = expresion into left, operand, expression
			string left;
			// The first '=' splits the text, so "cnt+=3" gives left "cnt+" and right "3"; the
			// trailing '+' is then moved into operation.
			int idx = assignment.IndexOf("=");
			if (idx < 0)
			{
				idx = assignment.IndexOf("<-");
				if (idx < 0)
				{
					return;
				}
				// For "a<-b", idx is 1 and left is "a". The idx++ below skips the two-character
				// operator, so right becomes "b".
				left = assignment.Substring(0, idx);
				operation = "<-";
				// extra offset
				idx++;
			}
			else
			{
				left = assignment.Substring(0, idx);
				if (left.EndsWith("+") || left.EndsWith("-") || left.EndsWith("|") || left.EndsWith("&"))
				{
					operation = left.Substring(left.Length - 1);
					left = left.Substring(0, left.Length - 1);
				}
			}
			string right = assignment.Substring(idx + 1);

			
			// resource is the bare name used for lookups; left keeps any indexes and suffix for
			// rewriteAssign.
			string resource = (string)left.Clone();
			// strip off any array indexes
			int arrayStart = resource.IndexOf('[');
			// Everything from the first '[' on is dropped, so in "arr[2].f" the suffix goes too
			// and resource becomes "arr".
			if (arrayStart >= 0)
			{
				resource = resource.Substring(0, arrayStart);
			}
			bool asString = false;
			bool asFloat = false;
			bool asDouble = false;
			bool asBoolean = false;
			bool asInt = false;
			ResourceObjectNode.oType type = ResourceObjectNode.oType.@int;
			// A type suffix forces how the right side is evaluated. ".f" and ".f64" both mean
			// float64, and ".f32" means float32. "__emptyStep" is always treated as int.
			if (resource.EndsWith(".s"))
			{
				resource = resource.Substring(0, resource.Length - 2);
				asString = true;
			}
			else if (resource.EndsWith(".f"))
			{
				resource = resource.Substring(0, resource.Length - 2);
				asDouble = true;
			}
			else if (resource.EndsWith(".f32"))
			{
				resource = resource.Substring(0, resource.Length - 4);
				asFloat = true;
			}
			else if (resource.EndsWith(".f64"))
			{
				resource = resource.Substring(0, resource.Length - 4);
				asDouble = true;
			}
			else if (resource.EndsWith(".b"))
			{
				resource = resource.Substring(0, resource.Length - 2);
				asBoolean = true;
			}
			else if (resource.EndsWith(".i"))
			{
				resource = resource.Substring(0, resource.Length - 2);
				asInt = true;
			}
			else if (resource.Equals("__emptyStep"))
            {
                asInt = true;
            }

			// A right side starting with "____" is copied verbatim and is not passed through
			// rewriteExpr.
			bool leftAside = right.StartsWith("____");


			bool ipo = false;
			IPO ipoObject = null;
			string ipoObjectVarName = null;
			IQS4Object obj = getQS4Object(resource);
			if (!resource.Equals("__emptyStep"))
            {
                // Names that are not QS4 objects default to float64. A dotted name whose prefix is
                // a known IPO is handled as an IPO variable; any other name must be a defined
                // resource.
                if (obj == null)
                {
                    // local, IPO or IPM(=IPO) resource; get type from resource
                    type = ResourceObjectNode.oType.float64;
                    if (resource.Contains("."))
                    {
                        int pointPos = resource.IndexOf('.');
                        String obName = resource.Substring(0, pointPos);
                        if (ipos.ContainsKey(obName))
                        {
                            ipoObject = ipos[obName];
                            ipoObjectVarName = resource.Substring(pointPos + 1);
                            if (ipoObject.SystemVariables.Contains(ipoObjectVarName))
                            {
                                // this is a system variable
                                if (arrayStart > 0 && !ipoObject.varsUsedInQS4.ContainsKey(ipoObjectVarName))
                                {
                                    ipoObject.varsUsedInQS4.Add(ipoObjectVarName, new QS4ErrorInfo(translatingObject, translatingStatement, "Array access attempted on non-array property or variable: " + resource));
                                }
                            }
                            else
                            {
                                // non-system variable
                                if (!ipoObject.varsUsedInQS4.ContainsKey(ipoObjectVarName))
                                {
                                    ipoObject.varsUsedInQS4.Add(ipoObjectVarName, new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown or invalid resource/property (if MSB variable define in started MSB): " + resource));
                                }
                            }

                            ipo = true;
                        }
                    }
                    if (!ipo)
                    {
                        if (!isResourceDefined(resource))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown/invalid resource: " + resource)); return;
                        }
                        else
                        {
                            // The resource's declared type replaces the float64 default and drives
                            // the choice of writer in rewriteAssign.
                            type = getResourceForString(resource).type;
                        }
                    }
                }
                else
                {
                    // processQS4Resource replaces resource with the object's own variable name and
                    // gives its type.
                    if (!processQS4Resource(obj, resource, out resource, out type))
                    { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown or invalid resource/property: " + resource)); return; }
                    if (operation.Equals("<-"))
                    { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "'<-' is invalid for QS4 Objects")); return; }

                    string suffix = "";
                    if (obj is XVar && ((XVar)obj).isReadOnly())
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Attempting to write to a constant: " + left));
                        return;
                    }
                    // String XVars cannot use an operator assignment, so they are written as
                    // strcpy(target, expr). suffix closes the call after the right side has been
                    // added.
                    if (obj is XVar && type == ResourceObjectNode.oType.@string)
                    {
                        Parser p = new Parser();
                        if (!p.IsStringExpression(right))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Type mismatch - not a string expression: " + right));
                            return;
                        }
                        atable[index] = " /* " + assignment + " */ strcpy(" + resource + ",";
                        suffix = ")";
                    }
                    else
                    {
                        // Other QS4 object targets become a direct C-style assignment. A compound
                        // operator is kept, so "x+=1" becomes "x += <expr>".
                        atable[index] = " /* " + assignment + " */ " + resource + " " + operation + "= ";
                    }
                    if (leftAside) atable[index] += right;
                    else atable[index] += rewriteExpr(obj, right, type, out asString) + suffix;
                    return;
                }
            }

            //
            // right is expression
            // a) associate and translate resource references in expression
            // b) generate code for assignment to resource
            //
            string rewritten;
            // Each branch evaluates the right side in the type forced by the suffix. If the result
            // is a string for a non-string target, it is reported as an error.
            if (leftAside) rewritten = right;
            else if (asString)
            {
                rewritten = rewriteExpr(obj, right, ResourceObjectNode.oType.@string, out asString);
                type = ResourceObjectNode.oType.@string;
                // expression must be a string expression
                Parser p = new Parser();
                if (!p.IsStringExpression(right))
                { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Type mismatch - not a string expression: " + right)); return; }
            }
            else if (asDouble)
            {
                rewritten = rewriteExpr(obj, right, ResourceObjectNode.oType.float64, out asString);
                type = ResourceObjectNode.oType.float64;
                if (asString) { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot convert 'any' string to float64: " + resource)); return; }
            }
            else if (asFloat)
            {
                rewritten = rewriteExpr(obj, right, ResourceObjectNode.oType.float32, out asString);
                type = ResourceObjectNode.oType.float32;
                if (asString) { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot convert 'any' string to float32: " + resource)); return; }
            }
            else if (asBoolean)
            {
                rewritten = rewriteExpr(obj, right, ResourceObjectNode.oType.boolean, out asString);
                type = ResourceObjectNode.oType.boolean;
                if (asString) { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot convert 'any' string to boolean: " + resource)); return; }
            }
            else if (asInt)
            {
                rewritten = rewriteExpr(obj, right, ResourceObjectNode.oType.@int, out asString);
                type = ResourceObjectNode.oType.@int;
                if (asString) { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot convert 'any' string to int: " + resource)); return; }
            }
            else
            {
                // With no suffix, the resource's own type is used. A string result is only
                // accepted when that type is string.
                rewritten = rewriteExpr(obj, right, type, out asString);
                if (asString && type != ResourceObjectNode.oType.@string)
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Type mismatch - not a string expression: " + right)); return;
                }
                if (type == ResourceObjectNode.oType.@string)
                {
                    Parser p = new Parser();
                    if (!p.IsStringExpression(right))
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Type mismatch - not a string expression: " + right)); return;
                    }
                }
            }
            // The original statement is kept as a comment before the generated call.
            atable[index] = " /* " + assignment + " */ ";
            if (operation.Equals("<-"))
            {
                // '<-' is invalid for Axis or IPO/IPM objects
                if (ipo)
                { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "'<-' is invalid for Axis/IPM Objects")); return; }
                // '<-' always uses the indirect writer, _AW, with the right side evaluated as int.
                atable[index] += rewriteAssign(left, "task", ResourceObjectNode.oType.@int, rewritten, true);
            }
            else if (operation.Length > 0)
            {
                // these are invalid for Axis or IPO/IPM objects
                if (ipo)
                { QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "'+=' and '-=' are invalid for Axis/IPM Objects")); return; }
                // Compound operators read the current value and write back the combined result.
                // For "n+=2", the right-hand side passed on is "(<read of n>)+(2)".
                atable[index] += rewriteAssign(left, "task", type, "(" + rewriteExpr(null, left, type, out asBoolean) + ")" + operation + "(" + rewritten + ")", false);
            }
            else
            {
                //for IPM access, generate code based also on IPM Number, which is unknown at wirting QS2. IPM is IPOType!!!
                if (ipo)
                {
                    //SPECIAL CASE FOR SYSTEM VARIABLES
                    if (ipoObject.SystemVariables.Contains(ipoObjectVarName))
                    {
                        // A system variable is addressed by its position in SystemVariables, and
                        // other IPO variables by a generated __IPMVAR_ name. Both go through _DW
                        // on the IPO's __axisMap slot.
                        int ipmSystVarIdx = ipoObject.SystemVariables.IndexOf(ipoObjectVarName);
                        string ipmSystVarIdxStr = ipmSystVarIdx.ToString();
                        atable[index] += "_DW(task," + 36822 + ",__axisMap[" + (ipoObject.IPONumber | ipoObject.IPOType) + "]-1," + ipmSystVarIdxStr + "," + rewritten + ")";
                    }
                    else
                    {
                        string varname = "__IPMVAR_" + controllerName + "_" + ipoObject.FriendlyName + "_" + ipoObjectVarName;
                        atable[index] += "_DW(task," + 36822 + ",__axisMap[" + (ipoObject.IPONumber | ipoObject.IPOType) + "]-1," + varname + "," + rewritten + ")";
                    }
                }
                else
                {
                    atable[index] += rewriteAssign(left, "task", type, rewritten, false);
                }
            }
        }

		private void rewriteCTable(int index)
		{
			bool tmp;
			String cond = ctable[index];
			if (cond.StartsWith("/* "))
			{
				// skip
				return;
            }
			ctable[index] = "/* " + cond + " */ return " + rewriteExpr(null, cond, ResourceObjectNode.oType.@int, out tmp) + ";";
		}

		/// <summary>
		/// Runs the label replacement over both tables. It must follow rewriteATable and
		/// rewriteCTable, since only entries already rewritten are touched.
		/// </summary>
		private void handleStepNameReWrite()
		{
			handleStepNameReWrite(atable);
			handleStepNameReWrite(ctable);
		}
		private void handleStepNameReWrite(IList<String> list)
		{
			for(int i = 0; i < list.Count; i++)
			{
				string line = list[i];
				if (line.StartsWith("/* "))
				{
					list[i] = handleStepNameReWrite(line) + ";";
				}
			}
		}
		private String handleStepNameReWrite(String stepName)
		{
			while (true)
			{
				int index = stepName.IndexOf('\u0001');
				
				if (index < 0)
				{
					return stepName;
				}
				int i2 = stepName.IndexOf('\u0001', index + 1);
				// An unpaired marker or an unknown label is reported. The string is returned as
				// far as it was rewritten.
				if (i2 < 0)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Invalid syntax in statement or internal error in 'handleStepNameReWrite'"));
					return stepName;
				}
				String head = stepName.Substring(0, index);
				String tail = stepName.Substring(i2 + 1);
				String label = stepName.Substring(index + 1, i2 - index - 1);
				if (QS2Labels.ContainsKey(label))
				{
					stepName = head + QS2Labels[label] + tail;
				}
				else
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Missing task label: " + label));
					return stepName;
				}
			}
		}
		/// <summary>
		/// Resolves a resource name to its QS2Resource, or throws QS4SemanticException if it is not
		/// found. "$name" checks system variables under "name" first, then the parent TFE's locals.
		/// "#name" only matches TFE parameters. Other names lose a known type prefix and are looked
		/// up in rtable.
		/// </summary>
		internal QS2Resource getResourceForString(String resourceName)
		{
			if (resourceName.StartsWith("$"))
			{
				// for StaticMaps access to system variables
				if (QS4SystemVariables.system.ContainsKey(resourceName.Substring(1)))
				{
					return QS4SystemVariables.system[resourceName.Substring(1)];
				}
				// for other access to local resources in TFEs and IPOs
				if (parentTFE == null)
					throw new QS4SemanticException();
				// Both the local and the parameter forms need a parent TFE and the matching
				// isLocal or isParameter flag. Otherwise the name is rejected.
				if (parentTFE.LocalResources.ContainsKey(resourceName) && parentTFE.LocalResources[resourceName].isLocal)
					return parentTFE.LocalResources[resourceName];
				throw new QS4SemanticException();
			}
			if (resourceName.StartsWith("#"))
			{
				// only for resources of IPO parameters
				if (parentTFE == null)
					throw new QS4SemanticException();
				if (parentTFE.LocalResources.ContainsKey(resourceName) && parentTFE.LocalResources[resourceName].isParameter)
					return parentTFE.LocalResources[resourceName];
				throw new QS4SemanticException();
			}
			int index = resourceName.IndexOf('.');
			if (index > 0)
			{
				// handle prefixes
				String prefix = resourceName.Substring(0, index + 1);
				// Only the listed prefixes are stripped: "din.Start" is looked up as "Start". An
				// unlisted prefix such as "foo.bar" is looked up whole.
				switch (prefix)
				{
					case "var.":
					case "nvar.":
					case "ain.":
					case "aout.":
					case "din.":
					case "dout.":
					case "axis.":
					case "enc.":
                    case "xvar.":
						// The prefix length is index + 1, so the length passed here takes exactly
						// the rest of the name.
						resourceName = resourceName.Substring(index + 1, resourceName.Length - prefix.Length);
						break;
				}
			}
			if (rtable.ContainsKey(resourceName))
			{
				return rtable[resourceName];
			}
			throw new QS4SemanticException();
		}
		/// <summary>
		/// Cleans the name, then maps a failed lookup, thrown or null, to false.
		/// </summary>
		public bool isResourceDefined(String resourceName)
		{
			try
			{
				QS2Resource r = getResourceForString(clean(resourceName));
				if (r == null)
					return false;
				return true;
			}
			catch (QS4SemanticException)
			{
				return false;
			}
		}
		/// <summary>
		/// True only for a defined resource whose storage is vector or table. Unknown names give
		/// false.
		/// </summary>
		public bool isArray(String resourceName)
		{
			try
			{
				QS2Resource r = getResourceForString(clean(resourceName));
				if (r == null)
					return false;
				return r.storage != ResourceObjectNode.oArray.scalar;
            }
			catch (QS4SemanticException)
			{
				return false;
			}
		}
		/// <summary>
		/// Returns the resource's register number. Unknown names give 0, the same value as a
		/// resource whose register is 0.
		/// </summary>
		public int getResourceNumber(String resourceName)
		{
			try
			{
				QS2Resource r = getResourceForString(clean(resourceName));
				if (r == null)
					return 0;
				return r.QS2RegNum;
			}
			catch (QS4SemanticException)
			{
				return 0;
			}
		}
		private String rewriteAssign(String expression, String taskVar, ResourceObjectNode.oType t, String rightHandSide, bool indirect)
		{
			string rw_expression;
			Parser p = new Parser();
			bool as_String;
			String expr = p.ParseExpression(expression, out as_String);
			String i1, i2;
			// The first index found makes the access a vector and a second makes it a table. A
			// missing index is written as 0.
			i1 = getArrayReference(expr, out expr);
			i2 = getArrayReference(expr, out expr);
			int index = expr.IndexOf('\u1000');
			if (index < 0)
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Invalid syntax in statement or internal error in 'rewriteAssign' (1)"));
				return expression;
			}
			int i2d = expr.IndexOf('\u1002', index + 1);
			if (i2d < 0)
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Invalid syntax in statement or internal error in 'rewriteAssign' (2)"));
				return expression;
			}
			expr = expr.Substring(index + 1, i2d - index - 1);
			index = expr.IndexOf('[');
			if (index >= 0)
				expr = expr.Substring(0, index);
			bool asString = false;
			bool asFloat = false;
			bool asDouble = false;
			bool asBoolean = false;
			bool asInt = false;
			// Unlike rewriteATable, these checks are separate ifs, so more than one suffix can be
			// stripped from the same name.
			if (expr.EndsWith(".s"))
			{
				expr = expr.Substring(0, expr.Length - 2);
				asString = true;
			}
			if (expr.EndsWith(".f"))
			{
				expr = expr.Substring(0, expr.Length - 2);
				asDouble = true;
			}
			if (expr.EndsWith(".f32"))
			{
				expr = expr.Substring(0, expr.Length - 4);
				asFloat = true;
			}
			if (expr.EndsWith(".f64"))
			{
				expr = expr.Substring(0, expr.Length - 4);
				asDouble = true;
			}
			if (expr.EndsWith(".b"))
			{
				expr = expr.Substring(0, expr.Length - 2);
				asBoolean = true;
			}
			if (expr.EndsWith(".i"))
			{
				expr = expr.Substring(0, expr.Length - 2);
				asInt = true;
			}
			IQS4Object obj = getQS4Object(expr);
			if (obj != null)
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "QS4 Objects are not valid here: " + expr));
				return "";
			}
			// An undefined "__emptyStep" gets a plain C assignment instead of a register write.
			if (!isResourceDefined(expr))
			{
				if (expr.Equals("__emptyStep"))
				{
					rw_expression = expression + "=" + rightHandSide;
					return rw_expression;
				}
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Unknown/invalid resource: " + expr));
				return "";
			}
			QS2Resource type = getResourceForString(expr);
			ResourceObjectNode.oArray scarrT = ResourceObjectNode.oArray.scalar;
			if (i1 == null)
			{
				i1 = "0";
			}
			else
			{
				scarrT = ResourceObjectNode.oArray.vector;
			}
			if (i2 == null)
			{
				i2 = "0";
			}
			else
			{
				scarrT = ResourceObjectNode.oArray.table;
			}
			// The index count must match the declared storage. Indexing a scalar, or using a table
			// with one index, is rejected.
			if (scarrT != type.storage)
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Storage access mismatch: " + expr + " is " + type.storage));
				return "";
			}
			// If getArrayReference yields "3" for a vector at register 5000 written as int, this
			// becomes "_IW(task,5000,(int)(3),(int)(0),rhs)".
			String rw1 = "(" + taskVar + "," + type.QS2RegNum + ",(int)(" + i1 + "),(int)(" + i2 + ")," + rightHandSide + ")";
			if (indirect)
			{
				// any* allowed
				rw_expression = "_AW" + rw1;
				// A type suffix is only allowed on resources declared as 'any'. For those, t still
				// chooses the writer unless t itself is 'any'.
				if ((asString || asDouble || asFloat || asBoolean || asInt) && type.type != ResourceObjectNode.oType.any)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .f32, .f64, .b, or .i' to non-'any' type"));
					return "";
				}
			}
			else if (t == ResourceObjectNode.oType.@int)
			{
				// any, int allowed
				rw_expression = "_IW" + rw1;
				if ((asString || asDouble || asFloat || asBoolean || asInt) && type.type != ResourceObjectNode.oType.any)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .f32, .f64, .b, or .i' to non-'any' type"));
					return "";
				}
			}
			else if (t == ResourceObjectNode.oType.float64)
			{
				// any, double allowed
				rw_expression = "_DW" + rw1;
				if ((asString || asDouble || asFloat || asBoolean || asInt) && type.type != ResourceObjectNode.oType.any)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .f32, .f64, .b, or .i' to non-'any' type"));
					return "";
				}
			}
			else if (t == ResourceObjectNode.oType.float32)
			{
				// any, float allowed
				rw_expression = "_FW" + rw1;
				if ((asString || asDouble || asFloat || asBoolean || asInt) && type.type != ResourceObjectNode.oType.any)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .f32, .f64, .b, or .i' to non-'any' type"));
					return "";
				}
			}
			else if (t == ResourceObjectNode.oType.boolean)
			{
				// any, boolean allowed
				rw_expression = "_BW" + rw1;
				if ((asString || asDouble || asFloat || asBoolean || asInt) && type.type != ResourceObjectNode.oType.any)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .f32, .f64, .b, or .i' to non-'any' type"));
					return "";
				}
			}
			else if (t == ResourceObjectNode.oType.@string)
			{
				// any, string allowed
				rw_expression = "_SW" + rw1;
				if ((asString || asDouble || asFloat || asBoolean || asInt) && type.type != ResourceObjectNode.oType.any)
				{
					QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot use '.s, .f, .f32, .f64, .b, or .i' to non-'any' type"));
					return "";
				}
			}
			else if (t == ResourceObjectNode.oType.any)
			{
				// For 'any' the suffix alone picks the writer. Without one the write cannot be
				// typed and is rejected.
				if (asString) return "_SW" + rw1;
				if (asDouble) return "_DW" + rw1;
				if (asFloat) return "_FW" + rw1;
				if (asBoolean) return "_BW" + rw1;
				if (asInt) return "_IW" + rw1;

				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot handle 'any' type without '.'-property"));
				return "";
			}
			else
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo(translatingObject, translatingStatement, "Cannot handle data type: " + t));
				return "";
			}
			return rw_expression;
		}

		#endregion
	}
}
