/*
 * Builds the symbol files for one controller from its assigned resource objects, and hosts three
 * helpers used during translation: jump-target lookup, start-step registration and a registry
 * search for a C++ tool folder. dumpSymbolTable turns each qualifying resource into a fixed-width
 * line for the base file and, for variables and I/O points, a tab-separated line for a second
 * "_QS2.sym" file. Both sets of lines are collected in memory, sorted and written only after every
 * resource has been seen. findDestination resolves a named or "next" jump and records problems in
 * the shared QS4ErrorDS error list instead of throwing.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
using QuickBuilder.Project;

namespace QuickBuilder.QS
{
    public partial class QS4Translate
    {
        public static void dumpSymbolTable(ControllerNode controller, string baseFullName)
        {
            // Enum codes written as the first field of the second file's lines; axis, PID and xvar
            // entries get none, so they appear only in the base file.
            string penumType = "1024";
            string menumType = "128";
            string doutenumType = "131072";
            string ainenumType = "2";
            string aoutenumType = "4";


            ProjectNode projectNode = QBProject.Instance.Pages;

            // With no project name, no files are created or written.
            if (QBProject.Instance.ProjectName != null && QBProject.Instance.ProjectName.Length > 0)
            {
                TextWriter tw = null;
                ArrayList combination = new ArrayList();

                TextWriter tw2 = null;
                ArrayList combination2 = new ArrayList();

                String sub_fullname2 = "";

                // for QS1
                tw = new StreamWriter(baseFullName, false, System.Text.Encoding.ASCII, 65536);                        

                // for QS2
                sub_fullname2 = baseFullName.Substring(0, baseFullName.Length - 4);
                sub_fullname2 = sub_fullname2 + "_QS2.sym";

                tw2 = new StreamWriter (sub_fullname2, false, System.Text.Encoding.ASCII, 65536);



                // Every project node is cast to ControllerNode, so any other node type here throws
                // InvalidCastException; only the node whose Controller equals the passed one
                // contributes lines.
                for (int i = 0; i < projectNode.Nodes.Count; i++)
                {
                    if (controller.Controller == ((ControllerNode)projectNode.Nodes[i]).Controller)
                    {
                        int index;

                        List<ResourceObjectNode> rescoll = ((ControllerNode)projectNode.Nodes[i]).Controller.ResObjCollection;
                        
                        // Leaving here skips the sort and the write below for both files.
                        if (rescoll == null)
                            return;

                        foreach (ResourceObjectNode resobj in rescoll)
                        {
                            // Resources whose display text starts with "?" or that have no
                            // Assignment are skipped entirely.
                            if (!resobj.ToString().StartsWith("?") && resobj.Assignment != null)
                            {
                            if (resobj is Variable ||
                                resobj is NVVariable ||
                                resobj is DigitalInput ||
                                resobj is AnalogInput ||
                                resobj is AnalogOutput ||
                                resobj is Axis ||
                                resobj is ECAT_Axis ||
                                resobj is PID ||
                                resobj is XVar ||
					            resobj is DigitalOutput)
                            {
                                String s = resobj.ToString();

                                // The display text carries the symbol name before the first space
                                // and a count after the last space, ending in one extra character;
                                // e.g. "Tank1 (x 12)" yields name "Tank1" and count "12".
                                index = s.IndexOf(' ');

                                // Without a space in the display text the count column stays "0".
                                string twoGooCount = "0";

                                if (index > 0)
                                {
                                    twoGooCount = s;
                                    s = s.Substring(0,index);
                                    twoGooCount = twoGooCount.Substring(index + 1).Trim();
                                    index = twoGooCount.IndexOf(' ');
                                    twoGooCount = twoGooCount.Substring(index + 1).Trim();
                                    twoGooCount = twoGooCount.Substring(0, twoGooCount.Length - 1);

                                    // Throws FormatException if the extracted text is not an
                                    // integer; converting and back normalises it, so "012" becomes
                                    // "12".
                                    int resCount = Convert.ToInt32(twoGooCount);

                                    twoGooCount = "" + resCount;
					                
                                }
								

                                String type = "";
                                String regType = "";
                                // Axis and XVar entries keep this "0" because their branches never
                                // set a register number.
                                String regNum = "0";
                                String storage = resobj.ObjectStorage.ToString();
                                String hw = "";
                                String board = "";
                                String enum_type = "";


                                if (resobj is Variable)
                                {
                                	type = "var";
                                    regType = ((Variable)resobj).Assignment.type.ToString();

					                // Both "float64" and "float" are written as double and
					                // "float32" as float; other type names pass through unchanged.
					                if (regType.Equals("float64"))
					                {
					                	regType = "double";
					                }
					                else if (regType.Equals("float"))
					                {
					                	regType = "double";
					                }
					                else if (regType.Equals("float32"))
					                {
					                	regType = "float";
					                }
					
                                    regNum = "" + ((Variable)resobj).Assignment.QS2RegNum;
                                    enum_type = penumType;
                                }
                                else if (resobj is NVVariable)
                                {
                                    type = "nvar";
                                    regType = ((NVVariable)resobj).Assignment.type.ToString();

					                if (regType.Equals("float"))
					                {
					                	regType = "double";
					                }
					                else if (regType.Equals("float64"))
					                {
					                	regType = "double";
					                }
					                else if (regType.Equals("float32"))
					                {
					                	regType = "float";
					                }
					
                                    regNum = "" + ((NVVariable)resobj).Assignment.QS2RegNum;
                                    enum_type = penumType;
                                }
                                else if (resobj is DigitalInput)
                                {
                                	type = "din";
                                    regType = ((DigitalInput)resobj).Assignment.type.ToString();
                                    regNum = "" + ((DigitalInput)resobj).Assignment.QS2RegNum;
                                    index = ((DigitalInput)resobj).ModuleName.IndexOf(' ');
                                    if (index > 0)
                                    {
                                        // Takes the module name up to the first space, so
                                        // "AB1 (slot2)" gives "AB1".
                                        hw = ((DigitalInput)resobj).ModuleName.Substring(0, index);
                                        index = ((DigitalInput)resobj).ModuleName.IndexOf('(');
                                        if (index > 0)
                                        {
                                            // Board is the text between the first '(' and the last
                                            // character, so "AB1 (slot2)" gives "slot2"; it stays
                                            // empty when there is no '('.
                                            board = ((DigitalInput)resobj).ModuleName.Substring(index + 1, ((DigitalInput)resobj).ModuleName.Length - (index + 2));
                                        }
                                    }
                                    else
                                        continue;
                                    enum_type = menumType;
                                }
                                else if (resobj is DigitalOutput)
                                {
                                	type = "dout";
                                    regType = ((DigitalOutput)resobj).Assignment.type.ToString();
                                    regNum = "" + ((DigitalOutput)resobj).Assignment.QS2RegNum;
                                    index = ((DigitalOutput)resobj).ModuleName.IndexOf(' ');
                                    if (index > 0)
                                    {
                                        hw = ((DigitalOutput)resobj).ModuleName.Substring(0, index);
                                        index = ((DigitalOutput)resobj).ModuleName.IndexOf('(');
                                        if (index > 0)
                                        {
                                            board = ((DigitalOutput)resobj).ModuleName.Substring(index + 1, ((DigitalOutput)resobj).ModuleName.Length - (index + 2));
                                        }
                                    }
                                    else
                                        continue;
                                    enum_type = doutenumType;
                                }
                                else if (resobj is AnalogInput)
                                {
                                	type = "ain";
                                    // Analog points are always written with register type "int",
                                    // whatever their assignment type.
                                    regType = "int";
                                    regNum = "" + ((AnalogInput)resobj).Assignment.QS2RegNum;
                                    index = ((AnalogInput)resobj).ModuleName.IndexOf(' ');
                                    if (index > 0)
                                    {
                                        hw = ((AnalogInput)resobj).ModuleName.Substring(0, index);
                                        index = ((AnalogInput)resobj).ModuleName.IndexOf('(');
                                        if (index > 0)
                                        {
                                            board = ((AnalogInput)resobj).ModuleName.Substring(index + 1, ((AnalogInput)resobj).ModuleName.Length - (index + 2));
                                        }
                                    }
                                    else
                                        continue;
                                    enum_type = ainenumType;
                                }

                                else if (resobj is AnalogOutput)
                                {
                                    type = "aout";
                                    regType = "int";
                                    regNum = "" + ((AnalogOutput)resobj).Assignment.QS2RegNum;
                                    index = ((AnalogOutput)resobj).ModuleName.IndexOf(' ');
                                    if (index > 0)
                                    {
                                        hw = ((AnalogOutput)resobj).ModuleName.Substring(0, index);
                                        index = ((AnalogOutput)resobj).ModuleName.IndexOf('(');
                                        if (index > 0)
                                        {
                                            board = ((AnalogOutput)resobj).ModuleName.Substring(index + 1, ((AnalogOutput)resobj).ModuleName.Length - (index + 2));
                                        }
                                    }
                                    else
                                        continue;
                                    enum_type = aoutenumType;
                                }
                                else if (resobj is Axis || resobj is ECAT_Axis)
                                {
                                    type = "axis";
                                    // Axes are written as double, with the count parsed from the
                                    // display text and no enum code.
                                    regType = "double";
                                    index = resobj.ModuleName.IndexOf(' ');
                                    if (index > 0)
                                    {
                                        hw = resobj.ModuleName.Substring(0, index);
                                        index = resobj.ModuleName.IndexOf('(');
                                        if (index > 0)
                                        {
                                            board = resobj.ModuleName.Substring(index + 1, resobj.ModuleName.Length - (index + 2));
                                        }
                                    }
                                    else
                                        continue;
                                }
                                else if (resobj is PID)
                                {
                                    type = "pid";
                                    regType = "int";

                                    // Needs at least five comma-separated fields, otherwise
                                    // indexing throws; e.g. "(a)1,(b)2,(c)3,(d)4,(e)5" gives ni
                                    // "3" and si "5". The text after the first ')' is used without
                                    // trimming.
                                    string [] prop = ((PID)resobj).SpecialPropertiesInitialization.Split(',');
                                    string ni = prop[2];
                                    int idx = ni.IndexOf(')');
                                    if (idx > 0)
                                        ni = ni.Substring(idx + 1);
                                    string si= prop[4];
                                    idx = si.IndexOf( ')');
                                    if (idx > 0)
                                        si = si.Substring(idx + 1);
									
									regNum = si;
									// For PIDs the count column holds the third property and the
									// register column the fifth, replacing any count parsed from
									// the display text.
									twoGooCount = ni;
                                }
                                else if (resobj is XVar)
                                {
                                    type = "xvar";
                                    // Drops the suffix's first character before mapping the type
                                    // name, with the same float rules as variables.
                                    string tyy  = ((XVar)resobj).Suffix.Substring(1);
                                    if (tyy.Equals("float"))
                                        regType = "double";
                                    else if (tyy.Equals("float64"))
                                        regType = "double";
                                    else if (tyy.Equals("float32"))
                                        regType = "float";
                                    else
                                        regType = tyy;

                                    // For xvars the board column holds the position in the parent
                                    // collection rather than a module board.
                                    board = "" + ((XVar)resobj).IndexInParentCollection;
                                }

                                
                                // Columns are fixed width: name 50, the rest 10 each. PadRight
                                // never truncates, so a longer value shifts every later column on
                                // that line.
                                String tuple = s.PadRight(50) + regType.PadRight(10) + type.PadRight(10) + twoGooCount.PadRight(10) + regNum.PadRight(10) + storage.PadRight(10) + hw.PadRight(10) + board.PadRight(10);
                                combination.Add(tuple);

                                if (enum_type.Length > 0)
                                {

                                    if (enum_type.Equals(penumType))
                                    {
                                        
                                        // Variables and NV variables are keyed by register number;
                                        // I/O points use the count parsed from the display text.
                                        tuple = enum_type + "\t" + regNum + "\t0\t" + s;
                                    }
                                    else
                                    {
                                        tuple = enum_type + "\t" + twoGooCount + "\t0\t" + s;
                                    }
                                    combination2.Add(tuple);

                                }
                                
                            }


                        }

                        }
                    }

                }

                // Default string sort: base-file lines order by name, second-file lines by enum
                // code as text, so "1024" sorts before "128" and "2".
                combination.Sort();
                combination2.Sort();

                // for QS1
                foreach (String line in combination)
                {
                    tw.WriteLine(line);
                }
                // Flushing and closing releases the file; only after this is the content written
                // to disk complete.
                tw.Flush();
                tw.Close();

                // for QS2 (symbol2id file generation)
                foreach (String line in combination2)
                {
                    tw2.WriteLine(line);
                }
                tw2.Flush();
                tw2.Close();
            }           
        }

        /// <summary>
        /// Resolves a jump target from the step that holds the statement; returns null after
        /// logging an error when it cannot be found.
        /// </summary>
        private static SFCBase findDestination(SFCBase sibling, QS4Statement stmt, String name)
        {
            if (name == null)
            {
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sibling, stmt, "Invalid Destination"));
                return null;
            }
            SFCBase skipTo = sibling.searchForName(name);
            if (skipTo == null)
            {
                // "next" means the step named by the last word before the first ';' of this step's
                // transition code, e.g. "goto Step5; ..." gives "Step5".
                if (name.Equals("next"))
                {
                    String transition = sibling.TransitionCodeAsText;

                    int index = transition.IndexOf(';');

                    // Position 0 counts as failure too, so transition text starting with ';' or a
                    // space reports the destination as not found.
                    if (index > 0)
                    {
                        transition = transition.Substring(0, index);
                        index = transition.LastIndexOf(' ');
                        if (index > 0)
                        {
                            transition = transition.Substring(index + 1);
                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sibling, stmt, "Cannot find Destination: " + name));
                            return null;
                        }
                    }
                    else
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sibling, stmt, "Cannot find Destination: " + name));
                        return null;
                    }
                    skipTo = sibling.searchForName(transition);
                }
                if (skipTo == null)
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sibling, stmt, "Cannot find Destination: " + name));

                    return null;
                }
            }
            // Jumping to a step under a different parent is allowed but logged as a warning; the
            // target is still returned.
            if (!sibling.ParentName.Equals(skipTo.ParentName))
            {
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(sibling, QS4ErrorType.warning, stmt, sibling.FullName + " branching to another task step: " + skipTo.FullName));
            }
            return skipTo;
        }

        /// <summary>
        /// Only the first module passed becomes the start step; every later call logs error 2001
        /// and leaves startStep unchanged.
        /// </summary>
        public void handleStartingStep(SFCModule module)
        {
            if (startStep == null)
            {
                startStep = module;
            }
            else
            {
                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(module, QS4ErrorType.error, 2001));
            }
        }

        private String GetVisualStudioInstallationPath()
        {
            String path = null, path2 = null;


            // Checks versions 12.0 to 19.0, the 32-bit registry view first, then the native one.
            // Registry.GetValue returns null when the key or value is missing. Later hits
            // overwrite earlier ones, so the highest version found wins.
            for (int i = 12; i < 20; i++)
            {
                path = (string)Microsoft.Win32.Registry.GetValue(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\VisualStudio\" +
            i + ".0\\Setup\\VC", "ProductDir", null);

                if (path != null)
                {
                    // Appends "bin" with no separator, so the result depends on how ProductDir
                    // ends.
                    path2 = path + @"bin";
                }
                else
                {
                    path = (string)Microsoft.Win32.Registry.GetValue(
            @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\" +
            i + ".0\\Setup\\VC", "ProductDir", null);

                    if (path != null)
                    {
                        path2 = path + @"bin";
                    }
                }
            }

            // Null when no version in the range has a ProductDir entry.
            return path2;
        }
    }
}
