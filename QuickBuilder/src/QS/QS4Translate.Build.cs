/*
 * Builds the target program and download archive for one controller from the QuickScope statements
 * held in all. Two line lists are filled by running dumpTranslation over every statement: CSL gets
 * the step listing and CSF gets C source. They are written to qs2.txt and qs4.c in a
 * per-controller debug directory. Listing mode then compiles qs2.txt with qscompiler, while C mode
 * splices the listing into a generated taskloop function in qs4.c. qs4.c is then built with cl.exe
 * and link.exe or with the arm-elf gcc tools and packed with a manifest into a gzip archive; any
 * failure records an error and returns.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using QuickBuilder.Project;
using Microsoft.Win32;
using QuickBuilder.Util;
using QuickBuilder.ProjectResources;
using LorsaLia;
using Xceed.FileSystem;
using Xceed.Zip;
using TXTextControl;
using Xceed.GZip;

namespace QuickBuilder.QS
{
    public partial class QS4Translate
    {
        /// <summary>
        /// Runs the whole translation for controller. model selects the "cfg"+model resource that
        /// becomes qs2-cfg.txt, and callback, when not null, gets a progress range and text at each
        /// phase. Nothing is returned: results are files in the debug directory, the
        /// translatedArchive field, updated controller CRC and QB_Version, and entries in
        /// QS4ErrorDS. Without a project name, debugdir stays null and neither output file is
        /// written, so the compile and archive stages are skipped.
        /// </summary>
        public void dumpTranslation(ControllerNode controller, string model, IProgressCallback callback)
        {
            // Once set, this ends with a directory separator, so later code appends bare file
            // names to it.
            string debugdir = null;

            // Later code appends names such as "h" and "qs4RSL" straight onto this path, so it is
            // expected to end with a separator.
            string QUICKBUILDPATH = QBMain.MainForm.QuickBuilderSupportDirectory;

            // Byte span of the linked image, measured from the map file in the arm-elf branch and
            // checked against the program-area limit before archiving.
            int DEBUG_STRING_LENGTH = 0;
            TextWriter slaveTxt = null;
            TextWriter slaveXml = null;

            int i;
            string line;
            string secCryptKey;
            bool bSecurity;
            string manfile;

            // Registry settings are read once per instance, because checkedRegistry stays true
            // afterwards. If the key is missing, the keep flags and C_Optimization keep whatever
            // values they already had.
            if (!checkedRegistry)
            {
                checkedRegistry = true;
                RegistryKey QBreg = Registry.CurrentUser.OpenSubKey(QBMain.registryLocation);

                if (QBreg != null)
                {
                    // The value "1" turns on every keep flag plus ELF output. Any other value
                    // still keeps the C and pre-archive files but leaves generateELF and
                    // keep_QS2_files as they were.
                    string currentKeepFiles = QBreg.GetValue("KeepGeneratedFiles", "0") as string;
                    if (currentKeepFiles.Equals("1"))
                    {
                        generateELF = keep_QS2_files = keep_C_files = keep_PreArchive_files = true;
                    }
                    else
                    {
                        keep_C_files = keep_PreArchive_files = true;
                    }

                    // Passed verbatim into the gcc command line; defaults to "-O2" when the value
                    // is absent.
                    C_Optimization = QBreg.GetValue("Optimization", "-O2") as string;
                }
            }

            // The debug directory is <project dir>\<project name without extension>\<controller
            // FriendlyName>\. A project at C:\Work\Demo.qbp with controller "Axis 1" gives
            // C:\Work\Demo\Axis 1\. CreateSubdirectory also succeeds when the folder exists, so
            // repeated builds reuse it.
            if (QBProject.Instance.ProjectName != null && QBProject.Instance.ProjectName.Length > 0)
            {
                FileInfo projInfo = new FileInfo(QBProject.Instance.ProjectName);
                DirectoryInfo projdir = projInfo.Directory.CreateSubdirectory(projInfo.Name.Substring(0, projInfo.Name.Length - projInfo.Extension.Length));
                if (projdir != null)
                {
                    projdir = projInfo.Directory.CreateSubdirectory(projInfo.Name.Substring(0, projInfo.Name.Length - projInfo.Extension.Length) + Path.DirectorySeparatorChar + controller.Controller.FriendlyName);
                    if (projdir != null)
                    {
                        debugdir = projdir.FullName + Path.DirectorySeparatorChar;

                        // Pull qs2-cfg from resources put into debug dir:
                        StringStream cfgStream = new StringStream(Properties.Resources.ResourceManager.GetString("cfg" + model));
                        // The configuration text from resources is copied byte for byte into
                        // qs2-cfg.txt beside qs2.txt. The file is overwritten on each build.
                        Stream outStream = File.Create(debugdir + "qs2-cfg.txt");
                        BinaryReader cfgreader = new BinaryReader(cfgStream);
                        BinaryWriter cfgwriter = new BinaryWriter(outStream);
                        cfgwriter.Write(cfgreader.ReadBytes((int)cfgStream.Length));
                        cfgwriter.Flush();
                        cfgwriter.Close();
                        cfgreader.Close();
                    }
                }
            }

            // CSL collects the step listing, written in QS2 text syntax or as C labels and gotos
            // depending on Optimization. CSF collects the C source that becomes qs4.c. Lines are
            // written out in the order they are added.
            List<string> CSL = new List<string>();
            List<string> CSF = new List<string>();

            // The first C line tells the generated code, as 1 or 0, whether EtherCAT devices are
            // added automatically.
            if (controller.Controller.AutoAddEtherCAT_Devices == true)
                CSF.Add("#define __IPMVAR_TEST_IPMs 1");
            else
                CSF.Add("#define __IPMVAR_TEST_IPMs 0");


            foreach (KeyValuePair<string, IPO> IPOpair in ipos)
            {
                // Each IPO variable gets a negative define from its list position: position 0 maps
                // to (-1) and position 1 to (-2). For controller "Main Ctl", IPO "X" and first
                // variable "Pos", the line is "#define __IPMVAR_Main_Ctl_X_Pos (-1)". Spaces in
                // the controller name become underscores; those in the IPO name do not. IndexOf
                // returns the first match, so a repeated variable name gets the number of its
                // first occurrence.
                string ipoName = "#define __IPMVAR_" + controller.Controller.FriendlyName.Replace(' ', '_') + "_" + IPOpair.Value.FriendlyName + "_";
                
                foreach (var var in IPOpair.Value.vars)
                {
                    CSF.Add(ipoName + var + " (" + (-(IPOpair.Value.vars.IndexOf(var))-1) + ")");
                }
                // An IPO with more than 48 variables records an error; otherwise an informational
                // count is recorded, so every IPO shows its usage in the error list.
                if (IPOpair.Value.vars.Count > 48)
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(IPOpair.Value, QS4ErrorType.error, IPOpair.Value + ": " + IPOpair.Value.vars.Count + " out of 48 max variables used"));
                }
                else
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(IPOpair.Value, QS4ErrorType.informational, IPOpair.Value + ": " + IPOpair.Value.vars.Count + " out of 48 max variables used"));
                }
            }

            // A blank line separates the IPO defines from the C code added later.
            CSF.Add("");

            foreach (KeyValuePair<string, IPO> IPOpair in ipos) 
            {
                debugDumpIPO(controller, IPOpair.Value);
            }

            //////////////////////////////////////
            // Task Manager Table
            //
            //  *) Location of All tasks and the start task
            //  *) Also of notable note is the line: if (...state != TASK_DONE)
            //     ... this is unique to this file based on the usage being per task, unlike a single
            //     thread which per cycle is multiple tasks
            //

            if ((int)activeController.Controller.Optimization >= 1 )
            {
                // With Optimization 1 or higher, the start block is written as C: a label, then a
                // goto to the first step. activeController, not the controller argument, decides
                // the mode everywhere in this method. When startStep is null, the placeholder
                // "<first task>" is written and error 2002 is recorded, but the build goes on.
                CSL.Add("// [0001]\r\nX__START__X:");
                CSL.Add("\t\t/*-----------------------------------------------------------------*/");
                CSL.Add("\t\t/*-----------------------------------------------------------------*/");
                line = "\t\tgoto ";
                if (startStep == null)
                {
                    line = line + "<first task>;";
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller,QS4ErrorType.error, 2002));
                }
                else
                {
                    line = line + startStep.ID + ";";
                }
            }
            else
            {
                // Below optimization 1, the same start block is written in QS2 listing syntax.
                // Here the jump to the first step is a conditional GOTO on a register test rather
                // than an unconditional goto.
                CSL.Add("[0001]\tX__START__X");
                CSL.Add("\t\t---------------------------------------------------------------------");
                CSL.Add("\t\t---------------------------------------------------------------------");
                line = "\t\tIF REG#36990>0 GOTO ";
                if (startStep == null)
                {
                    line = line + "<first task>";
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(controller, QS4ErrorType.error, 2002));
                }
                else
                {
                    line += startStep.ID;
                }
            }
            // line holds the jump built by whichever branch ran; it lands after the two separator
            // lines.
            CSL.Add(line);

            if ((int)activeController.Controller.Optimization >= 1)
            {
                // After the start jump, control falls to X__DONE__X, which calls stepDone(task) in
                // C mode and ends with DONE in listing mode.
                CSL.Add("\t\t// GOTO X__DONE__X\r\n\t\tgoto X__DONE__X;");
            }
            else
            {
                CSL.Add("\t\tGOTO X__DONE__X");
            }

            if ((int)activeController.Controller.Optimization >= 1)
            {
                CSL.Add("// [0002]\r\nX__DONE__X:");
                CSL.Add("\t\t/*-----------------------------------------------------------------*/");
                CSL.Add("\t\t/*-----------------------------------------------------------------*/");
                CSL.Add("\t\t// DONE\r\n\t\tstepDone(task);");
            }
            else
            {
                CSL.Add("[0002]\tX__DONE__X");
                CSL.Add("\t\t---------------------------------------------------------------------");
                CSL.Add("\t\t---------------------------------------------------------------------");
                CSL.Add("\t\tDONE");
            }

            // The progress range allows one tick per statement plus one.
            if (callback!=null)
            {
                callback.StepTo(0);
                callback.SetRange(0, all.Values.Count + 1);
            }
            int iStep = 0;
            // Evaluate each of the QuickScope statements
            foreach (QS4Statement statement in all.Values)
            {
                if (callback!=null)
                {
                    callback.StepTo(iStep++);
                    callback.SetText("Compiling step (QS): " + statement.stepname);
                }
                // With CSL and true, each statement adds its step listing. The later pass calls
                // the same method with CSF and false to add its C form.
                dumpTranslation(CSL, statement, true);
            }

            // The listing is optimized only after every statement is in it: the extended routine
            // runs in C mode and the plain one in listing mode. handleStepNameReWrite and then
            // addGeneratedCCode run before the C pass.
            if ((int)activeController.Controller.Optimization >= 1)
            {
                optimizeQS2TranslationExtended(CSL, callback);
            }
            else
            {
                optimizeQS2Translation(CSL, callback);
            }
            handleStepNameReWrite();
            addGeneratedCCode(controller,debugdir, CSF);
            if (callback!=null)
            {
                callback.StepTo(0);
                callback.SetRange(0, all.Values.Count + 1);
            }

            foreach (QS4Statement statement in all.Values)
            {
                if (callback!=null)
                {
                    callback.StepTo(iStep++);
                    callback.SetText("Compiling step (C): " + statement.stepname);
                }
                dumpTranslation(CSF, statement, false);
            }
            // Each of the cunique fragments in ccode becomes a function __F_<n>(TASK *task). For
            // cunique 2 the output holds __F_0 and __F_1, surrounded by blank lines. With cunique
            // 0, nothing is added, not even the blank lines.
            if (cunique>0)
            {
                CSF.Add("");
            }

            for (int i2 = 0; i2 < cunique;i2++)
            {
                CSF.Add("void __F_" + i2 + "(TASK *task) {");
                CSF.Add(ccode[i2]);
                CSF.Add("}\n");
            }

            if (cunique > 0)
            {
                CSF.Add("");
            }

            // qs2.txt is written as ASCII with a 64 KB buffer, so any non-ASCII character in the
            // listing is stored as '?'.
            StreamWriter qs2_out = null;
            if (debugdir != null)
            {
                qs2_out = new StreamWriter(debugdir + "qs2.txt", false, System.Text.Encoding.ASCII, 65536);
            }
            if (callback!=null)
            {
                callback.StepTo(0);
                callback.SetRange(0, CSL.Count + 1);
                callback.SetText("Compiling (QS)...");
            }
            int i3 = 0;
            foreach (string s in CSL)
            {
                if (qs2_out != null) { qs2_out.WriteLine(s); };
                if (callback!=null) { callback.StepTo(i3++); }
            }
            bool doFinalClean = false;
            // doFinalClean gates the qscompiler pass. It becomes true only when qs2.txt was
            // written in listing mode.
            if (qs2_out != null)
            {
                qs2_out.Flush(); qs2_out.Close();
                if ((int)activeController.Controller.Optimization >= 1)
                {
                    doFinalClean = false; // qs4 optimized doesn't make this file
                }
                else
                {
                    doFinalClean = true;
                }
            }

            //----------------------------------
            // QS4 code
            StreamWriter qs4_out = null;
            // qs4.c receives CSF line by line; the task loop and line table below are appended
            // through the same open writer.
            if (debugdir != null)
            {
                qs4_out = new StreamWriter(debugdir + "qs4.c", false, System.Text.Encoding.ASCII, 65536);
            }
            if (callback!=null)
            {
                callback.StepTo(0);
                callback.SetRange(0, CSF.Count + 1);
                callback.SetText("Compiling (C)...");
            }
            i3 = 0;
            foreach (string s in CSF)
            {
                if (qs4_out != null) { qs4_out.WriteLine(s); };
                if (callback!=null) { callback.StepTo(i3++); }
            }
            
            // Set once qs4.c is fully written; the compile and archive stage below runs only when
            // it is true.
            bool didPartialWin32Compiler = false;

            // handle new threadtable branching
            if (qs4_out != null)
            {
                // Flushed so that all CSF text is in the file before the task loop is appended.
                qs4_out.Flush();
                if ((int)activeController.Controller.Optimization >= 1)
                {
                    // In C mode a taskloop(parameter) function is generated around the listing.
                    // Without ABSTRACT_INTIME it declares steptable, an array of label addresses
                    // built with &&label and entered with goto *steptable[...], both gcc
                    // extensions. The cl.exe command line below defines ABSTRACT_INTIME, so a
                    // switch is used there instead.
                    qs4_out.WriteLine("\r\n// Main program task loop\r\nvoid taskloop(unsigned long parameter)\r\n{\r\nTASK *task;\r\nint start_of_step_timeout_flag=0;\r\nextern OPTIMIZED_LINE_ENTRY currentLine[];\r\nTASK_THREAD *thrd;\r\nint stepUnlocked, R36991;\r\n#ifndef ABSTRACT_INTIME\r\nstatic void *steptable[] = {");
                    qs4_out.Write("\t");
                    // ebranch collects every key of QS2Labels as "&&name, ". The first row holds
                    // 10 entries and each later row holds 11, because i is reset to 0 on the entry
                    // that opens a new row.
                    string ebranch = "";
                    i = 0;
                    foreach (KeyValuePair<string,int> kvp in QS2Labels)
                    {
                        if (i == 10) 
                        {
                            ebranch += "\r\n\t";
                            i = 0; 
                        }
                        else i++;
                        ebranch += "&&" + kvp.Key + ", ";
                    }
                    // Drops the ", " after the last label; this expects QS2Labels to hold at least
                    // one entry.
                    ebranch = ebranch.Substring(0,ebranch.Length-2);
                    // The prologue clears the per-call locals and takes the task from
                    // TASK_THREADS[parameter]. It leaves through ___exitThread when Q4T(task) is
                    // NULL. Unless the task is already TASK_DONE, it moves TASK_START to
                    // TASK_RUNSTEP and sets step_num to 1.
                    ebranch += " };\r\n#endif\r\n\r\n\t\t// set not locked and branch table init\r\n\t\tstepUnlocked = 1;\r\n\t\tstart_of_step_timeout_flag = 0;\r\n\t\tR36991 = 0;\r\n\t\t// get thread block pointer\r\n\t\tthrd = &TASK_THREADS[parameter];\r\n\t\ttask = thrd->task;\r\n\t\t// Branch to start of requested step\r\n#if 0\r\n\t\twhile(TASK_THREADS[parameter].initialized == 0)\r\n\t\t{\r\n\t\t\ttaskSetBranch(task,-1); // Yield\r\n\t\t};\r\n#endif\r\n\t\tif (Q4T(task) == NULL) {\r\n\t\t\t/* ERROR */\r\n\t\t\t_IW(NULL, 202, 0, 0, 8888);\r\n\t\t\tstepDone(task);\r\n\t\t\tgoto ___exitThread;\r\n\t\t}\r\n\r\n\t\tif (task->state != TASK_DONE) {\r\n\t\t\tif (task->state == TASK_START) { task->state = TASK_RUNSTEP; } \r\n\t\t\ttask->step_num = 1;\r\n\t\t};";
                    ebranch += "\r\n\t\t" + debugHeaderUpdate("MODULE(++++++):LINE 1->*** STARTING ****", -1);
                    // The switch maps thrd->stepStart - 1 to labels in the same QS2Labels order
                    // used for steptable, so both builds pick the same label. stepStart 1 goes to
                    // the first label and 2 to the second; any value outside the table exits the
                    // thread.
                    ebranch += "\r\n#ifdef ABSTRACT_INTIME\r\n\t\tswitch(thrd->stepStart - 1)\r\n\t\t{";//this goto's the next state
                    i = 0;
                    foreach (KeyValuePair<string,int> kvp in QS2Labels)
                    {
                        ebranch += "\r\n\t\tcase " + i + ":\r\n";
                        ebranch += "\t\t\tgoto " + kvp.Key + ";";
                        i++;
                    }
                    ebranch += "\r\n\t\tdefault:\r\n\t\t\tgoto ___exitThread;\r\n\t\t}\r\n#else\r\n\t\tgoto *steptable[thrd->stepStart-1];\r\n#endif";
                    qs4_out.WriteLine(ebranch);

                    if (debugdir != null)
                    {
                        // The C-form listing already written to qs2.txt becomes the body of
                        // taskloop, which is why qs2.txt had to be closed first. A read exception
                        // silently ends the copy. The ___exitThread label and closing brace are
                        // written after it.
                        TextReader qs2_in = new StreamReader(debugdir + "qs2.txt", Encoding.ASCII);
                        try
                        {
                            while (true)
                            {
                                string line2 = qs2_in.ReadLine();
                                if (line2 == null) break;
                                if (qs4_out != null) { qs4_out.WriteLine(line2); };
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        qs2_in.Close();
                        qs4_out.WriteLine("___exitThread:\r\n\t\t//TASK_THREADS[parameter].task = NULL;\r\n\t\treturn;\r\n}\r\n");
                    }
                }

                // The line table is written in both modes and ends with a {0,""} entry marking its
                // end. Each entry's text goes between quotes as it stands, so it must already be
                // valid inside a C string literal.
                qs4_out.WriteLine("OPTIMIZED_LINE_ENTRY currentLine[] = {\r\n");
                foreach (object o in currentLineArray)
                {
                    OPTIMIZED_LINE_ENTRY ol = (OPTIMIZED_LINE_ENTRY)o; 
                    qs4_out.WriteLine("{"+ol.type+",\""+ol.line+"\"},");
                }
                qs4_out.WriteLine("{0,\"\"}");
                qs4_out.WriteLine("};");

                qs4_out.Close();
                didPartialWin32Compiler = true;
            }
            if (callback!=null)
            {
                callback.StepTo(0);
                callback.SetRange(0, 3);
                callback.SetText("Compiling (Final)...");
            }
            // Old log and error files are removed first, because after qscompiler runs, the mere
            // presence of qs2-erz.txt counts as failure. A stale copy would fail every later
            // build. FileInfo.Delete does nothing for a missing file.
            if (doFinalClean)
            {
                try
                {
                    new FileInfo(debugdir + "\\qs2-log.txt").Delete();
                    new FileInfo(debugdir + "\\qs2-erz.txt").Delete();
                }
                catch
                {
                    // A full collection lets finalizers release file handles still held by
                    // unclosed streams. After half a second each delete is retried once, and a
                    // second failure is not caught here. The same pattern recurs throughout the
                    // method.
                    GC.Collect();
                    System.Threading.Thread.Sleep(500);
                    new FileInfo(debugdir + "\\qs2-log.txt").Delete();
                    new FileInfo(debugdir + "\\qs2-erz.txt").Delete();
                }
                string qs2cfg = debugdir + "qs2-cfg.txt";
                // A debug directory of 117 characters plus the 11 of "qs2-cfg.txt" gives 128,
                // which records error 1501 and stops before qscompiler runs.
                if (qs2cfg.Length > 127)
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Shorten file path + name to < 127 characters, currently " + qs2cfg.Length + ".", 1501));
                    return;
                }
                try
                {
                    if (callback!=null)
                    {
                        callback.StepTo(1);
                        callback.SetText("Compiling (Final)...Pass 1");
                    }
                    // Compiles the listing with the config file and logs to qs2-log.txt. Any
                    // exception records error 1501, removes the four qs2 files unless
                    // keep_QS2_files is set, and returns.
                    qscompiler(debugdir + "qs2.txt", debugdir + "qs2-cfg.txt", debugdir + "qs2-log.txt");
                }
                catch (System.Exception)
                {
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "QS2/4 compiler internal failure", 1501));
                    if (!keep_QS2_files)
                    {
                        try
                        {
                            new FileInfo(debugdir + "\\qs2.txt").Delete();
                            new FileInfo(debugdir + "\\qs2-cfg.txt").Delete();
                            new FileInfo(debugdir + "\\qs2-log.txt").Delete();
                            new FileInfo(debugdir + "\\qs2-erz.txt").Delete();
                        }
                        catch
                        {
                            GC.Collect();
                            System.Threading.Thread.Sleep(500);
                            new FileInfo(debugdir + "\\qs2.txt").Delete();
                            new FileInfo(debugdir + "\\qs2-cfg.txt").Delete();
                            new FileInfo(debugdir + "\\qs2-log.txt").Delete();
                            new FileInfo(debugdir + "\\qs2-erz.txt").Delete();
                        }
                    }
                    return;
                }

                // Each line containing "Problem:" yields one error, with the text starting two
                // characters after the colon: "Problem:  Bad label" reports "Bad label". If the
                // file exists but has no such line, an unknown-error entry is added instead.
                // Either way the build stops here.
                FileInfo erzFile = new FileInfo(debugdir + "\\qs2-erz.txt"); ;
                if (erzFile.Exists)
                {
                    try
                    {
                        StreamReader erzReader = new StreamReader(debugdir + "\\qs2-erz.txt");

                        bool anyErrors = false;
                        while (!erzReader.EndOfStream)
                        {
                            string erzLine = erzReader.ReadLine();
                            int i5 = erzLine.IndexOf("Problem:");
                            if (i5 >= 0)
                            {
                                erzLine = erzLine.Substring(i5 + 10);
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "QS2/4 compiler translation error: " + erzLine, 1501));
                                anyErrors = true;
                            }
                        }

                        erzReader.Close();

                        if (!anyErrors)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Unknown QS2/4 compiler translation error", 1502));
                        }
                    }
                    catch (IOException exc)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Unexpected QS2/4 compiler translation error: " + exc.Message, 1503));
                    }
                    return;
                }

                // After a clean listing compile, the intermediate qs2 files are removed unless
                // keep_QS2_files is set.
                if (!keep_QS2_files)
                {
                    try
                    {
                        new FileInfo(debugdir + "\\qs2.txt").Delete();
                        new FileInfo(debugdir + "\\qs2-cfg.txt").Delete();
                        new FileInfo(debugdir + "\\qs2-log.txt").Delete();
                        new FileInfo(debugdir + "\\qs2-erz.txt").Delete();
                    }
                    catch
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(500);
                        new FileInfo(debugdir + "\\qs2.txt").Delete();
                        new FileInfo(debugdir + "\\qs2-cfg.txt").Delete();
                        new FileInfo(debugdir + "\\qs2-log.txt").Delete();
                        new FileInfo(debugdir + "\\qs2-erz.txt").Delete();
                    }
                }
            }

            if (!didPartialWin32Compiler)
            {
                /* nothing */
            }
            else
            {
                // The symbol table is written under the controller's SYMName before either
                // toolchain runs.
                dumpSymbolTable(controller, debugdir + controller.Controller.SYMName);
                if (callback!=null)
                {
                    callback.StepTo(1);
                    callback.SetText("Compiling (Final)...Pass 2a");
                }
                // Quoted include directories in the application's Patches folder. The gcc command
                // uses BINPATH_OLD for CAB_Main and BINPATH for every other compiler type.
                string BINPATH = @"""" + Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "Patches" + Path.DirectorySeparatorChar + "ThreadX5_5" + @"""";


                string BINPATH_OLD = @"""" + Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "Patches" + Path.DirectorySeparatorChar + "oldThreadX" + @"""";
                String incBaseDir = QUICKBUILDPATH + "h" + Path.DirectorySeparatorChar;
                try
                {
                    // If either tx_api.h or tx_port.h is present in the support h directory, both
                    // are deleted. Checking tx_api.h afterwards decides between error 3001 with
                    // return and an upgrade notice. If deleting throws, newer Windows first tries
                    // a command-line delete of tx_*, then both files are checked.
                    if (File.Exists(incBaseDir + "tx_api.h") || File.Exists(incBaseDir + "tx_port.h"))
                    {
                        File.Delete(incBaseDir + "tx_api.h");
                        File.Delete(incBaseDir + "tx_port.h");

                        if (File.Exists(incBaseDir + "tx_api.h"))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "UPGRADE:  Could not delete tx_api.h or tx_port.h from QB Support directory, please do it manually: \n" + incBaseDir, 3001));
                            return;
                        }
                        else
                        {
                            QBMain.MainForm.priorityInfo("The QuickBuilder Support Package has been automatically upgraded.\nIf you uninstall and install an older revision of QuickBuilder please replace the Support Package as well.");
                        }
                    }
                }
                catch (Exception)
                {
                    if (QBMain.IsWinVistaOrHigher())
                    {
                        Command.ExecuteDelCmd(incBaseDir + @"tx_*", true);
                    }
                    if (File.Exists(incBaseDir + "tx_api.h") || File.Exists(incBaseDir + "tx_port.h"))
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "FAILED UPGRADE QB Support Package:  Could not delete tx_api.h or tx_port.h from QB Support directory, \r\nplease do it manually or try 'run as administrator for first compile (UAC can block as well)': \n" + incBaseDir, 3001));
                        return;
                    }
                    else
                    {
                        QBMain.MainForm.priorityInfo("The QuickBuilder Support Package has been automatically upgraded.\nIf you uninstall and install an older revision of QuickBuilder please replace the Support Package as well.");
                    }
                }

                String firstPart = QUICKBUILDPATH;
                string cmdLine = "";
                string resultFile;
                DialogResult autoVersionIncrement = DialogResult.No;
                
                // These three compiler types build a DLL with cl.exe and link.exe; every other
                // type takes the arm-elf gcc branch below.
                bool pcRealtimeTarget = activeController.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime
                    || activeController.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime6_3
                    || activeController.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime7_0;

                if (pcRealtimeTarget)
                {
                    // When no install path is found, findVC.bat is run and the first line of its
                    // output, stripped of surrounding quotes, is used. A path shorter than 10
                    // characters, a non-zero exit code, or a parse exception each record error
                    // 1001 and return. A short but non-empty path also shows a message box.
                    string vcDir = GetVisualStudioInstallationPath();

                    if (vcDir == null)
                    {
                        string findVCPath = Path.GetDirectoryName(Application.ExecutablePath) + Path.DirectorySeparatorChar + "findVC.bat";

                        // runProcess leaves its result in the shared pr field. exitCode, outStream
                        // and errStream must be read before the next runProcess call replaces
                        // them.
                        runProcess("", findVCPath, "", true, false);
                        if (pr.exitCode == 0)
                        {
                            try
                            {
                                vcDir = pr.outStream.Split(new char[] { '\n' })[0].TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                                if (vcDir.Length < 10)
                                {
                                    if (vcDir.Length != 0) MessageBox.Show("Report to tech support:" + vcDir);
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Please install Visual Studio 2015 C++ Tools.", 1001));
                                    return;
                                }
                                
                            }
                            catch (Exception)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Please install Visual Studio 2015 C++ Tools.", 1001));
                                return;
                            }
                        }
                        else
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Please install Visual Studio 2015 C++ Tools.", 1001));
                            return;
                        }
                    }

                    // firstPart becomes the support directory plus "qs4RSL". The include paths and
                    // source path below add another "\qs4RSL", so the source sits at
                    // <support>qs4RSL\qs4RSL\qs4RSL.c. The three compiler types differ only in
                    // their versioned include folders.
                    firstPart += "qs4RSL";

                    if (activeController.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime)
                    {
                        cmdLine = "/c /I\"" + firstPart + @"\INtime\rt\include\network7"" /I""" + firstPart + @"\INtime\rt\include"" /I""" + firstPart + @"\qs4RSL""";
                    }
                    else if (activeController.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime6_3)
                    {
                        cmdLine = "/c /I\"" + firstPart + @"\INtime6_3\rt\include\network7"" /I""" + firstPart + @"\INtime6_3\rt\include"" /I""" + firstPart + @"\qs4RSL    """;
                    }
                    else if (activeController.Controller.Compiler == ControllerResource.compilerTypes.PC_Realtime7_0)
                    {
                        cmdLine = "/c /I\"" + firstPart + @"\INtime7_0\rt\include\network7"" /I""" + firstPart + @"\INtime7_0\rt\include"" /I""" + firstPart + @"\qs4RSL    """;
                    }

                    // /c compiles without linking. ABSTRACT_INTIME selects the switch dispatch in
                    // taskloop. /Fo and /Fd send the objects and pdb into the debug directory,
                    // where the link step expects qs4.obj and qs4RSL.obj.
                    cmdLine += " /Zi /nologo /W3 /WX- /Od /Oy- /D ABSTRACT_INTIME /D _USRDLL /D qs4RSL_EXPORTS /D _DEBUG /D __C99__ /D __INTIME__ "
                    + @"/X /GF /Gm- /EHa /MT /GS /Gy- /fp:precise /fp:except- /Zc:wchar_t /Zc:forScope /GR- /openmp- ";
                    cmdLine += "/Fo\"" + debugdir + "\\\" ";
                    cmdLine += "/Fd\"" + debugdir + "\\\" ";
                    string cmdLine2 = cmdLine;

                    cmdLine = cmdLine2 + "/Gd /TC /analyze- /errorReport:prompt \"" + debugdir + "qs4.c\" \"" + firstPart + "\\qs4RSL\\qs4RSL.c\"";
                    // Runs in the qs4RSL source folder and compiles qs4.c from the debug directory
                    // together with qs4RSL.c.
                    runProcess(firstPart + "\\qs4RSL", vcDir + "\\cl.exe", cmdLine, true, false);
                    if (pr.exitCode != 0)
                    {
                        // On failure, each stderr line containing "qs4.c:" or "fatal error" is
                        // reported from the match onward. If none match, the compiler and support
                        // paths and the first stderr line are reported, and the full stdout is
                        // shown. A debug path starting with a backslash adds a note that network
                        // paths must be mapped to a drive.
                        String[] errLines = pr.errStream.Split(new char[] { '\n' });
                        bool didMatchCompilation = false;
                        foreach (String errLine in errLines)
                        {
                            int matchcc = errLine.IndexOf("qs4.c:");
                            if (matchcc < 0) matchcc = errLine.IndexOf("fatal error");
                            if (matchcc >= 0)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Compiler error in " + errLine.Substring(matchcc), 1001));
                                didMatchCompilation = true;
                            }
                        }
                        if (didMatchCompilation == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Visual Studio using: " + vcDir, 1001));
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Compiler directory using: " + firstPart, 1001));
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Compiler error in " + errLines[0] + ", proper VS2015 C++ Compiler may not be installed?", 1001));
                            QBMain.MainForm.priorityInfo(pr.outStream);
                        }
                        if (debugdir.StartsWith("\\"))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Must map as local disk, remote computer reference not supported by gcc: " + debugdir, 1001));
                        }
                        return;
                    }

                    if (callback!=null)
                    {
                        callback.StepTo(1);
                        callback.SetText("Compiling (Final)...Pass 2b");
                    }

                    // Links the two objects into qs4RSL.rsl as an x86 DLL, with the import library
                    // and pdb in the debug directory and libraries taken from the support lib
                    // folder.
                    cmdLine = "/ERRORREPORT:PROMPT /OUT:\"" + debugdir + @"qs4RSL.rsl"" ";
                    cmdLine += "/VERSION:\"21076.20052\" ";
                    cmdLine += "/INCREMENTAL:NO /NOLOGO /LIBPATH:\"" + firstPart + "\\INTime\\rt\\lib\" "; 
                    cmdLine += "rt.lib pcibus.lib netlib.lib clib.lib vshelper.lib /NODEFAULTLIB /MANIFEST:NO /DEBUG /PDB:\"" + debugdir +
                               "qs4RSL.pdb\" /ASSEMBLYDEBUG:DISABLE /SUBSYSTEM:CONSOLE /TLBID:1 /DYNAMICBASE /NXCOMPAT /IMPLIB:\"" +
                               debugdir + "qs4RSL.lib\" /MACHINE:X86 /SAFESEH:NO /SAFESEH:NO /SAFESEH:NO /DLL \"" + debugdir + @"qs4.obj"" """ + debugdir + @"qs4RSL.obj""";
                    runProcess(firstPart + @"\qs4RSL", vcDir + @"\link.exe", cmdLine, true, false);
                    if (pr.exitCode != 0)
                    {
                        // A link failure reports every non-empty stdout line as error 1002 and
                        // returns.
                        String[] errLines = pr.outStream.Split(new char[] { '\n' });
                        int didMatchLinker = 0;
                        foreach (String errLine in errLines)
                        {
                            if (errLine.Length > 0)
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Link error in " + errLine, 1002));
                            didMatchLinker = 1;
                        }
                        if (didMatchLinker == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Link error:  " + errLines[0] + ".", 1002));
                        }
                        return;
                    }

                    // resultFile names a version marker file after QB_Version, formatted to three
                    // decimals in the current culture. 1.234 gives "V1.234", and with comma group
                    // separators 1234.5 gives "V1,234.500".
                    resultFile = "V" + string.Format("{0:N3}", controller.Controller.QB_Version);

                    // Link leftovers and the previous version files are cleared. resultFile is
                    // deleted under its pre-increment name, since any increment happens below.
                    try
                    {
                        new FileInfo(debugdir + "qs4.obj").Delete();
                        new FileInfo(debugdir + @"qs4RSL.exp").Delete();
                        new FileInfo(debugdir + @"qs4RSL.lib").Delete();
                        new FileInfo(debugdir + @"qs4RSL.pdb").Delete();
                        new FileInfo(debugdir + @"qs4RSL.obj").Delete();
                        new FileInfo(debugdir + "_version.ver").Delete();
                        new FileInfo(debugdir + resultFile).Delete();
                        
                    }
                    catch
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(500);
                        new FileInfo(debugdir + "qs4.obj").Delete();
                        new FileInfo(debugdir + @"qs4RSL.exp").Delete();
                        new FileInfo(debugdir + @"qs4RSL.lib").Delete();
                        new FileInfo(debugdir + @"qs4RSL.pdb").Delete();
                        new FileInfo(debugdir + @"qs4RSL.obj").Delete();
                        new FileInfo(debugdir + "_version.ver").Delete();
                        new FileInfo(debugdir + resultFile).Delete();
                    }

                    // _version.ver holds AssemblyVersion.
                    StreamWriter versionStreamVer = new StreamWriter(debugdir + "_version.ver", false, System.Text.Encoding.ASCII, 65536);
                    versionStreamVer.WriteLine(AssemblyVersion);
                    versionStreamVer.Close();

                    // When the version is above zero, the user may add .001, so 1.234 becomes
                    // "V1.235". Every failure return below in this branch subtracts .001 again
                    // when Yes was chosen. A failed build therefore leaves the version number
                    // where it started.
                    if (controller.Controller.QB_Version > 0)
                    {
                        autoVersionIncrement = QBMain.getYesNo(new Form() { TopMost = true }, "Automatically increment Version after succesful translation?");

                        if (autoVersionIncrement == DialogResult.Yes)
                        {
                            controller.Controller.QB_Version = controller.Controller.QB_Version + .001;
                            resultFile = "V" + string.Format("{0:N3}", controller.Controller.QB_Version);
                        }
                    }

                    StreamWriter versionStream = new StreamWriter(debugdir + resultFile, false, System.Text.Encoding.ASCII, 65536);
                    versionStream.WriteLine(resultFile);
                    versionStream.Close();

                    //Determine the archive security mode:
                    secCryptKey = controller.Controller.EncryptionKey;
                    // A non-empty EncryptionKey turns on encryption of the code file, the stored
                    // project and each downloadable document.
                    if (secCryptKey.Length > 0)
                        bSecurity = true;
                    else
                        bSecurity = false;

                    //Create the manifest file:
                    manfile = debugdir + "\\MANIFEST";
                    long vQS3CODE_RAW = 0;
                    long vQS4CODE_RAW = 0;
                    long ulCRC_QS3CODE = 0;
                    long ulCRC_QS4CODE = 0;
                    long ulCRC_XOR;

                    // This branch has no listing code, so the QS3 size and CRC stay 0 and the XOR
                    // equals the CRC of qs4RSL.rsl. The manifest stores the sizes and this
                    // combined CRC, which is also saved on the controller.
                    vQS4CODE_RAW = new FileInfo(debugdir + "qs4RSL.rsl").Length;

                    ulCRC_QS4CODE = LorsaLia.CRC32.CRC(new FileStream(debugdir + "qs4RSL.rsl", FileMode.Open));
                    ulCRC_XOR = (ulCRC_QS3CODE ^ ulCRC_QS4CODE);

                    bool createOK = new QS4Manifest(manfile, bSecurity).createManifest(vQS3CODE_RAW, vQS4CODE_RAW, ulCRC_XOR, controller.Controller.StoreSourceProject);
                    controller.Controller.CRC = ulCRC_XOR;

                    if (!createOK)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Could not create the archive MANIFEST", 1011));
                        if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                        {
                            controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                        }
                        return;
                    }
                    //If Archive is to be secured, encrypt components
                    if (bSecurity == true)
                    {
                        // The encrypted copy qs4RSL.rsle is archived in place of the plain DLL.
                        BlowfishECB.encodeFile(secCryptKey, debugdir + "qs4RSL.rsl", debugdir + "qs4RSL.rsle", true, "ecb");
                    }

                    if (callback!=null)
                    {
                        callback.StepTo(2);
                        callback.SetText("Archiving...Pass 2");
                    }
                    //----------------------
                    // Build Archive 
                    try
                    {
                        // The archive is built in memory in translatedArchive. Entries go in this
                        // order: MANIFEST, the version marker, _version.ver, the code file, then
                        // the optional project and downloadable documents. Only after every entry
                        // succeeds is it copied to the controller's FileName in the debug
                        // directory.
                        translatedArchive = new MemoryFile();
                        GZipArchive gfa = new GZipArchive(translatedArchive);
                        new DiskFile(manfile).CopyTo(gfa, false);
                        new DiskFile(debugdir + resultFile).CopyTo(gfa, false);
                        new DiskFile(debugdir + "_version.ver").CopyTo(gfa, false);
                        new DiskFile(debugdir + (bSecurity == true ? "qs4RSL.rsle" : "qs4RSL.rsl")).CopyTo(gfa, false);

                        //Project Storage:
                        if (controller.Controller.StoreSourceProject == true)
                        {
                            // The project is serialized into a memory file named after the project
                            // path, and its CRC is taken. When CRCMode is "common", the project
                            // CRC replaces the code CRC saved on the controller; the manifest
                            // already holds the code CRC.
                            MemoryFile memFileProj = new MemoryFile(QBProject.Instance.ProjectName);
                            Stream streamProj = memFileProj.CreateWrite();
                            // Convert object
                            Persist.SaveToStream(streamProj, QBProject.Instance);
                            streamProj.Close();

                            Stream streamProj2 = memFileProj.OpenRead();
                            long uiCRC_Proj = LorsaLia.CRC32.CRC(streamProj2);
                            streamProj2.Close();
                            if (controller.Controller.CRCMode.ToString().Equals("common"))
                                controller.Controller.CRC = uiCRC_Proj;


                            //If Archive is to be secured, encrypt file.  Generate the contents to memory, encode to regular file,
                            //delete the memory file, move regular file to memory file.
                            //The memory file will then be consumed by the archive.
                            if (bSecurity == true)
                            {
                                // In-place encryption needs a copy. The plain bytes are copied to
                                // a temporary memory file, encoded from there back over the
                                // project file, and the copy is deleted.
                                MemoryFile memFileEncoded = new MemoryFile();
                                memFileEncoded.Create();
                                memFileProj.CopyTo(memFileEncoded, true);
                                BlowfishECB.encodeStream(secCryptKey, memFileEncoded.OpenRead(), memFileProj.OpenWrite(true), "ecb");
                                memFileEncoded.Delete();
                            }
                            memFileProj.CopyTo(gfa, false); 
                            memFileProj.Delete();
                        }


                        // Documents marked Download are added under their bare file names.
                        // Extensions of the code and project entries, and the name "manifest", are
                        // refused because the build writes entries of those kinds itself. A
                        // refusal rolls back the version increment and returns.
                        foreach (DocumentNode docNode in QBProject.Instance.DocPages.Nodes)
                        {
                            if (docNode.Download == true)
                            {
                                string lowerDocExt = System.IO.Path.GetExtension(docNode.FileReference).ToLower();
                                if (lowerDocExt.Equals(".dso") || lowerDocExt.Equals(".cex") || lowerDocExt.Equals(".cexe") || lowerDocExt.Equals(".qbp") || lowerDocExt.Equals(".rsl") || lowerDocExt.Equals(".rsle"))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Cannot archive files with .DSO, .CEX, .CEXE, .RSL, .RSLE or .QBP extensions: " + docNode.FileReference, 1012));
                                    if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                                    {
                                        controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                                    }
                                    return;
                                }

                                if (System.IO.Path.GetFileName(docNode.FileReference).ToLower().Equals("manifest"))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Cannot archive files named 'manifest': " + docNode.FileReference, 1013));
                                    if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                                    {
                                        controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                                    }
                                    return;
                                }

                                //The DOCUMENT: object will be stored from link file path/name, to  plain file name (no path) in the archive.
                                //This will ensure proper retrieval and support the Search Path.

                                try
                                {

                                    //If Archive is to be secured, encrypt file.
                                    if (bSecurity == true)
                                    {
                                        // An encrypted document is written to the debug directory
                                        // under its bare name, added to the archive, then deleted.
                                        string strNewDownloadFile = debugdir + "\\" + System.IO.Path.GetFileName(docNode.FileReference);

                                        BlowfishECB.encodeFile(secCryptKey, docNode.FileReference, strNewDownloadFile, false, "ecb");
                                        new DiskFile(strNewDownloadFile).CopyTo(gfa, false);
                                        new DiskFile(strNewDownloadFile).Delete();
                                    }
                                    else
                                    {
                                        new DiskFile(docNode.FileReference).CopyTo(gfa, false);
                                    }

                                }
                                catch (System.Exception)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Unable to archive the 'downloadable' file: " + docNode.FileReference, 1010));
                                    if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                                    {
                                        controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                                    }
                                    return;
                                }
                            }
                        }

                        translatedArchive.CopyTo(new DiskFile(debugdir + @"\" + controller.Controller.FileName), true);
                        // MANIFEST is removed only after the archive file is saved. Any exception
                        // in this block records error 1008, rolls back the version and returns.
                        new FileInfo(manfile).Delete();
                    }
                    catch (System.Exception exc)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Build Archive error: " + exc.Message, 1008));
                        if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                        {
                            controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                        }
                        return;
                    }
                }
                else
                {
                    // gcc runs in the support directory with -c and no -o, so qs4.o lands there.
                    // C_Optimization comes from the registry, and -DMODEL5200 and -DLITTLE_ENDIAN
                    // are always defined.
                    cmdLine = "-pass-exit-codes -g " + C_Optimization + @" -Wall -Wno-trigraphs -fno-builtin -I" + (activeController.Controller.Compiler == ControllerResource.compilerTypes.CAB_Main ? BINPATH_OLD : BINPATH) + @" -I""./h"" -I""./usr/arm-elf/include"" -DLITTLE_ENDIAN -DMODEL5200 -c """ + debugdir + @"qs4.c""";
                    runProcess(QUICKBUILDPATH, ".\\bin\\arm-elf-gcc.exe", cmdLine, false, false);
                    if (pr.exitCode != 0)
                    {
                        // Lines containing "qs4.c:" or "error" are classified. "warning" anywhere
                        // gives a warning, otherwise "error" gives an error, otherwise an
                        // informational entry. With no match, the first stderr line is reported
                        // with a note about duplicate runtime DLLs.
                        String[] errLines = pr.errStream.Split(new char[] { '\n' });
                        bool didMatchCompilation = false;
                        foreach (String errLine in errLines)
                        {
                            int matchcc = errLine.IndexOf("qs4.c:");
                            if (matchcc < 0) matchcc = errLine.IndexOf("error");
                            if (matchcc >= 0)
                            {
                                if (errLine.IndexOf("warning") >= 0)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.warning, "Compiler warning in " + errLine.Substring(matchcc), 1001));
                                }
                                else if (errLine.IndexOf("error") >= 0)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Compiler error in " + errLine.Substring(matchcc), 1001));
                                }
                                else
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.informational, "Compiler info in " + errLine.Substring(matchcc), 1001));
                                }
                                didMatchCompilation = true;
                            }
                        }
                        if (didMatchCompilation == false)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Compiler error in " + errLines[0] + ", possible multiple cygwin1.dll's on system.", 1001));
                        }
                        if (debugdir.StartsWith("\\"))
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Must map as local disk, remote computer reference not supported by gcc: " + debugdir, 1001));
                        }
                        return;
                    }

                    if (callback!=null)
                    {
                        callback.StepTo(1);
                        callback.SetText("Compiling (Final)...Pass 2b");
                    }

                    //Get Operating System's name and version info:
                    string windowsOSName = QuickBuilder.Util.WinInfo.Name;
                    string windowsOSVersion = QuickBuilder.Util.WinInfo.VersionString;

                    //Parameter Justification by Items:  
                    string parmOUTFILE = @"""" + debugdir;      //Overall output path.
                    // The linker also runs in the support directory and links every *.o there
                    // using the 5300.txt script, writing 5300.abs and 5300.map to the debug
                    // directory. This is why qs4.o is deleted from there later, so an old object
                    // is not linked into the next build.
                    cmdLine = @"-o " + parmOUTFILE + @"5300.abs"" *.o -T5300.txt -Map=" + parmOUTFILE + @"5300.map"" -L./lib/gcc-lib/arm-elf/3.4.0/ -L./usr/arm-elf/lib -lc -lgcc -lstdc++ -lm";
                    runProcess(QUICKBUILDPATH, ".\\bin\\arm-elf-ld.exe", cmdLine, false, false);
                    if (pr.exitCode != 0)
                    {
                        // Only lines where "qs4.c:" is followed by a digit, such as "qs4.c:120:
                        // undefined reference", count as link errors. Otherwise the first stderr
                        // line is reported.
                        String[] errLines = pr.errStream.Split(new char[] { '\n' });
                        int didMatchLinker = 0;
                        foreach (String errLine in errLines)
                        {
                            int matchcc = errLine.IndexOf("qs4.c:");
                            if (matchcc >= 0)
                            {
                                if (char.IsDigit(errLine[matchcc + 6]))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Link error in " + errLine.Substring(matchcc), 1002));
                                    didMatchLinker = 1;
                                }
                            }
                        }
                        if (didMatchLinker == 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Link error:  " + errLines[0] + ".", 1002));
                        }
                        return;
                    }

                    // qs4.c is removed unless keep_C_files is set. The registry read above sets
                    // that flag whenever the key exists.
                    if (keep_C_files == false)
                    {
                        try
                        {
                            // try and delete the inital compiler file, clean at the end
                            new FileInfo(debugdir + "qs4.c").Delete();
                        }
                        catch
                        {
                            GC.Collect();
                            System.Threading.Thread.Sleep(500);
                            new FileInfo(debugdir + "qs4.c").Delete();
                        }
                    }

                    // The old S-record file is removed so objcopy writes a fresh one.
                    try
                    {
                        new FileInfo(debugdir + "5300.sr").Delete();
                    }
                    catch
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(500);
                        new FileInfo(debugdir + "5300.sr").Delete();
                    }

                    // objcopy drops the .comment section and the symbols (-S) and writes 5300.sr
                    // as S-records. In this branch firstPart equals the support directory.
                    runProcess(firstPart, ".\\bin\\arm-elf-objcopy.exe", @"-R .comment -S -O srec " + parmOUTFILE + @"5300.abs"" " + parmOUTFILE + @"5300.sr""", false, false);
                    if (pr.exitCode != 0)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Objcopy (SR) error: " + pr.errStream, 1003));
                        return;
                    }

                    // An ELF copy is produced only with generateELF. Otherwise a leftover 5300.elf
                    // is removed so it cannot be renamed into qs4.elf below.
                    if (generateELF)
                    {
                        runProcess(firstPart, ".\\bin\\arm-elf-objcopy.exe", @"-R .comment -O elf32-little " + parmOUTFILE + @"5300.abs"" " + parmOUTFILE + @"5300.elf""", false, false);

                        if (pr.exitCode != 0)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Objcopy (ELF) error: " + pr.errStream, 1004));
                            return;
                        }
                    }
                    //Handle the case where the ELF file should not be included, and delete it.
                    else
                    {
                        if (new FileInfo(debugdir + "5300.elf").Exists == true)
                        {
                            try
                            {
                                File.Delete(debugdir + "5300.elf");
                            }
                            catch
                            {
                                GC.Collect();
                                System.Threading.Thread.Sleep(500);
                                File.Delete(debugdir + "5300.elf");
                            }
                        }
                    }

                    //--------------------
                    // Local endian converter
                    //

                    try
                    {
                        // A stale 5300.cex is removed before specmem writes it from 5300.sr.
                        // specmem runs in the debug directory, so both names are relative to it.
                        new FileInfo(debugdir + "5300.cex").Delete();
                    }
                    catch
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(500);
                        new FileInfo(debugdir + "5300.cex").Delete();
                    }

                    runProcess(debugdir, firstPart + @"bin\specmem.exe", @"5300.sr 5300.cex", true, false);
                    if (pr.exitCode != 0)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "SPECMEM error: " + pr.errStream, 1005));
                        return;
                    }

                    if (callback!=null)
                    {
                        callback.StepTo(2);
                        callback.SetText("Archiving...Pass 1");
                    }

                    //Remove stray dependency files:
                    try
                    {
                        // qs4.cex and qs4.elf must not exist before the renames below, because
                        // FileInfo.MoveTo throws when the destination exists.
                        new FileInfo(debugdir + "qs4.cex").Delete();
                        new FileInfo(debugdir + "qs4.elf").Delete();

                    }
                    catch
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(500);
                        new FileInfo(debugdir + "qs4.cex").Delete();
                        new FileInfo(debugdir + "qs4.elf").Delete();
                    }

                    FileInfo fiCEX = null;
                    try
                    {
                        // The .abs image is dropped and 5300.cex is renamed to qs4.cex, the name
                        // used in the manifest and the archive; a failure records error 1006.
                        new FileInfo(debugdir + "5300.abs").Delete();
                        fiCEX = new FileInfo(debugdir + "5300.cex");
                        fiCEX.MoveTo(debugdir + "qs4.cex");
                    }
                    catch (Exception exc)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Copy (CEX) error: " + exc.Message, 1006));
                        return;
                    }

                    if (generateELF == true)
                    {
                        try
                        {
                            FileInfo fiELF = new FileInfo(debugdir + "5300.elf");
                            fiELF.MoveTo(debugdir + "qs4.elf");
                        }
                        catch (Exception exc)
                        {
                            QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Copy (ELF) error: " + exc.Message, 1007));
                            return;
                        }
                    }
                    else
                    {
                        if (new FileInfo(debugdir + "qs4.elf").Exists == true)
                            new FileInfo(debugdir + "qs4.elf").Delete();
                    }

                    //----------------------
                    // Build Archive 
                    resultFile = "V" + string.Format("{0:N3}", controller.Controller.QB_Version);
                    // Link leftovers are cleared here, including qs4.o in the support directory,
                    // along with the previous version marker. As in the DLL branch, resultFile is
                    // deleted under its pre-increment name.
                    try
                    {
                        //Remove stray dependency files:
                        new FileInfo(debugdir + "5300.abs").Delete();
                        new FileInfo(debugdir + "5300.sr").Delete();
                        new FileInfo(firstPart + @"\qs4.o").Delete();

                        new FileInfo(debugdir + "_version.ver").Delete();
                        new FileInfo(debugdir + resultFile).Delete();
                    }
                    catch
                    {
                        GC.Collect();
                        System.Threading.Thread.Sleep(500);
                        new FileInfo(debugdir + "5300.abs").Delete();
                        new FileInfo(debugdir + "5300.sr").Delete();
                        new FileInfo(firstPart + @"\qs4.o").Delete();

                        new FileInfo(debugdir + "_version.ver").Delete();
                        new FileInfo(debugdir + resultFile).Delete();
                    }

                    StreamWriter versionStreamVer = new StreamWriter(debugdir + "_version.ver", false, System.Text.Encoding.ASCII, 65536);
                    versionStreamVer.WriteLine(AssemblyVersion);
                    versionStreamVer.Close();

                    if (controller.Controller.QB_Version > 0)
                    {
                        autoVersionIncrement = QBMain.getYesNo(new Form() { TopMost = true }, "Automatically increment Version after succesful translation?");

                        if (autoVersionIncrement == DialogResult.Yes)
                        {
                            controller.Controller.QB_Version = controller.Controller.QB_Version + .001;
                            resultFile = "V" + string.Format("{0:N3}", controller.Controller.QB_Version);
                        }
                    }

                    StreamWriter versionStream = new StreamWriter(debugdir + resultFile, false, System.Text.Encoding.ASCII, 65536);
                    versionStream.WriteLine(resultFile);
                    versionStream.Close();

                    //
                    // Find size of program
                    //          
                    try
                    {
                        // Image size comes from the map file. The first hex number on the ".reset"
                        // line is the start, and each later ".common" line gives address plus size
                        // as the end, with the last one winning. With the sample values,
                        // 0x210a8000 + 0x44 - 0x20000000 is 0x010a8044, or 17465412 bytes. Only
                        // I/O errors are ignored, which leaves the length at 0.
                        StreamReader output = new StreamReader(debugdir + @"\5300.map");
                        while (!output.EndOfStream)
                        {
                            string input = output.ReadLine();
                            if (input.StartsWith(@".reset"))
                            {
                                /* .reset           0x20000000      0x27cb6 */
                                int ofs = input.IndexOf(@"0x");
                                if (ofs < 0) break;
                                // Exactly eight hex digits are read after "0x", which matches
                                // addresses printed to eight digits.
                                string addresStart = input.Substring(ofs + 2, 8);
                                int addresStartHex = Convert.ToInt32(addresStart, 16);
                                while (!output.EndOfStream)
                                {
                                    string input2 = output.ReadLine();
                                    if (input2.StartsWith(@".common"))
                                    {
                                        /* .common          0x210a8000        0x44 */
                                        int ofs2 = input2.IndexOf(@"0x");
                                        if (ofs2 < 0) break;
                                        string addresStart2 = input2.Substring(ofs2 + 2, 8);
                                        ofs2 = input2.IndexOf(@"0x", ofs2 + 2);
                                        if (ofs2 < 0) break;
                                        int addresStart2Hex = Convert.ToInt32(addresStart2, 16);

                                        // The size is everything after the second "0x" on the
                                        // line.
                                        string addressSize2 = input2.Substring(ofs2 + 2);
                                        int addressSize2Hex = Convert.ToInt32(addressSize2, 16);

                                        addresStart2Hex = addresStart2Hex + addressSize2Hex;
                                        DEBUG_STRING_LENGTH = addresStart2Hex - addresStartHex;
                                    }
                                }
                                break;
                            }
                        }
                        output.Close();
                    }
                    catch (IOException)
                    {
                    }



                    //Project Storage:
                    string secCryptKey_MEMOH = controller.Controller.EncryptionKey;
                    // As in the DLL branch, a non-empty key turns on encryption of the code file,
                    // project and documents.
                    bool bSecurity_DEPRECIATED = secCryptKey_MEMOH.Length > 0;

                    //Create the manifest file:
                    manfile = debugdir + "\\MANIFEST";

                    // In listing mode, qs2.dso from the listing pass is also part of the program.
                    // Its size and CRC go into the manifest, and the two CRCs are XOR-combined. In
                    // C mode its values stay 0, so the XOR is just the qs4.cex CRC.
                    long vQS3CODE_RAW = 0;
                    if ((int)activeController.Controller.Optimization < 1)
                    {
                        vQS3CODE_RAW = new FileInfo(debugdir + "qs2.dso").Length;
                    }
                    long vQS4CODE_RAW = new FileInfo(debugdir + "qs4.cex").Length;

                    long ulCRC_QS3CODE = 0;
                    if ((int)activeController.Controller.Optimization < 1)
                    {
                        ulCRC_QS3CODE = CRC32.CRC(new FileStream(debugdir + "qs2.dso", FileMode.Open));
                    }
                    long ulCRC_QS4CODE = CRC32.CRC(new FileStream(debugdir + "qs4.cex", FileMode.Open));
                    long ulCRC_XOR = (ulCRC_QS3CODE ^ ulCRC_QS4CODE);
                    bool createOK = new QS4Manifest(manfile, bSecurity_DEPRECIATED).createManifest(vQS3CODE_RAW, vQS4CODE_RAW, ulCRC_XOR, controller.Controller.StoreSourceProject);

                    controller.Controller.CRC = ulCRC_XOR;


                    if (!createOK)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Could not create the archive MANIFEST", 1011));
                        if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                        {
                            controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                        }
                        return;
                    }

                    // The program area is the space between the kernel overhead and this image
                    // limit.
                    int ABS_SIZE = 6291456;

                    //
                    //  restrict to lower than 6 MB:
                    //  

                    // kernel overhead
                    int KERNEL_IMAGE = 1191024;

                    // A length below the kernel size is raised to KERNEL_IMAGE + 1000 = 1192024;
                    // this includes 0 when the map was not parsed. That value reports as 0.02%
                    // used. Any length at or above ABS_SIZE is an error and rolls back the
                    // version.
                    if (DEBUG_STRING_LENGTH < KERNEL_IMAGE) DEBUG_STRING_LENGTH = KERNEL_IMAGE + 1000;
                    if (DEBUG_STRING_LENGTH >= ABS_SIZE)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Image size is too big, " + DEBUG_STRING_LENGTH + " bytes, capacity is " + ABS_SIZE, 1011));
                        if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                        {
                            controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                        }
                        return;
                    }

                    // Percentage of the program area. A 2000000-byte image gives (2000000 -
                    // 1191024) / (6291456 - 1191024) * 100 = 808976 / 5100432 * 100, rounded to
                    // 15.86.
                    double useThisMuch = (((double)DEBUG_STRING_LENGTH - (double)KERNEL_IMAGE) / ((double)ABS_SIZE - (double)KERNEL_IMAGE)) * 100.0;
                    useThisMuch = Math.Round(useThisMuch, 2);
                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.informational, "Image size: " + DEBUG_STRING_LENGTH + " bytes.  " + useThisMuch + "% Program Area Used.", 0));

                    //If Archive is to be secured, encrypt components
                    if (bSecurity_DEPRECIATED == true)
                    {
                        BlowfishECB.encodeFile(secCryptKey_MEMOH, debugdir + "qs4.cex", debugdir + "qs4.cexe", true, "ecb");
                    }

                    if (callback!=null)
                    {
                        callback.StepTo(2);
                        callback.SetText("Archiving...Pass 2");
                    }

                    //
                    //---- Completed compile, now compress and pack object with manifest for download ----
                    //
                    try
                    {
                        // Same layout as the DLL branch with three differences: CAB_Main omits the
                        // two version files, listing mode adds qs2.dso, and the code entry is
                        // qs4.cex or qs4.cexe.
                        translatedArchive = new MemoryFile();
                        GZipArchive gzipArchive = new GZipArchive(translatedArchive);

                        new DiskFile(manfile).CopyTo(gzipArchive, false);

                        if (activeController.Controller.Compiler != ControllerResource.compilerTypes.CAB_Main)
                        {
                            new DiskFile(debugdir + resultFile).CopyTo(gzipArchive, false);
                            new DiskFile(debugdir + "_version.ver").CopyTo(gzipArchive, false);
                        }

                        if ((int)activeController.Controller.Optimization < 1)
                        {
                            new DiskFile(debugdir + "qs2.dso").CopyTo(gzipArchive, false);
                        }
                        new DiskFile(debugdir + (bSecurity_DEPRECIATED == true ? "qs4.cexe" : "qs4.cex")).CopyTo(gzipArchive, false);

                        //Project Storage:
                        if (controller.Controller.StoreSourceProject == true)
                        {
                            MemoryFile memFileProj = new MemoryFile(QBProject.Instance.ProjectName);
                            Stream streamProj = memFileProj.CreateWrite();
                            // Convert object
                            Persist.SaveToStream(streamProj, QBProject.Instance);
                            streamProj.Close();

                            //If Archive is to be secured, encrypt file.  Generate the contents to memory, encode to regular file,
                            //delete the memory file, move regular file to memory file.
                            //The memory file will then be consumed by the archive.
                            if (bSecurity_DEPRECIATED == true)
                            {
                                MemoryFile memFileEncoded = new MemoryFile();
                                memFileEncoded.Create();
                                memFileProj.CopyTo(memFileEncoded, true);
                                BlowfishECB.encodeStream(secCryptKey_MEMOH, memFileEncoded.OpenRead(), memFileProj.OpenWrite(true), "ecb");
                                memFileEncoded.Delete();
                            }
                            memFileProj.CopyTo(gzipArchive, false);
                            memFileProj.Delete();
                        }


                        // Documents follow the same rules as in the DLL branch, but only .dso,
                        // .cex, .cexe and .qbp extensions are refused here.
                        foreach (DocumentNode docNode in QBProject.Instance.DocPages.Nodes)
                        {
                            if (docNode.Download == true)
                            {
                                string lowerDocExt = System.IO.Path.GetExtension(docNode.FileReference).ToLower();
                                if (lowerDocExt.Equals(".dso") || lowerDocExt.Equals(".cex") || lowerDocExt.Equals(".cexe") || lowerDocExt.Equals(".qbp"))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Cannot archive files with .DSO, .CEX, .CEXE or .QBP extensions: " + docNode.FileReference, 1012));
                                    return;
                                }

                                if (System.IO.Path.GetFileName(docNode.FileReference).ToLower().Equals("manifest"))
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Cannot archive files named 'manifest': " + docNode.FileReference, 1013));
                                    if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                                    {
                                        controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                                    }
                                    return;
                                }

                                //The DOCUMENT: object will be stored from link file path/name, to  plain file name (no path) in the archive.
                                //This will ensure proper retrieval and support the Search Path.

                                try
                                {

                                    //If Archive is to be secured, encrypt file.
                                    if (bSecurity_DEPRECIATED == true)
                                    {
                                        string strNewDownloadFile = debugdir + "\\" + System.IO.Path.GetFileName(docNode.FileReference);

                                        BlowfishECB.encodeFile(secCryptKey_MEMOH, docNode.FileReference, strNewDownloadFile, false, "ecb");
                                        new DiskFile(strNewDownloadFile).CopyTo(gzipArchive, false);
                                        new DiskFile(strNewDownloadFile).Delete();
                                    }
                                    else
                                    {
                                        new DiskFile(docNode.FileReference).CopyTo(gzipArchive, false);
                                    }

                                }
                                catch (Exception)
                                {
                                    QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Unable to archive the 'downloadable' file: " + docNode.FileReference, 1010));
                                    if (controller.Controller.QB_Version > 0 && autoVersionIncrement == DialogResult.Yes)
                                    {
                                        controller.Controller.QB_Version = controller.Controller.QB_Version - .001;
                                    }
                                    return;
                                }
                            }
                        }
                        // After the archive is saved, qs2.dso and whichever code file was archived
                        // are removed unless keep_PreArchive_files is set.
                        translatedArchive.CopyTo(new DiskFile(debugdir + @"\" + controller.Controller.FileName), true);
                        new FileInfo(manfile).Delete();

                        if (keep_PreArchive_files == false)
                        {
                            if ((int)activeController.Controller.Optimization < 1)
                            {
                                new FileInfo(debugdir + @"\qs2.dso").Delete();
                            }

                            if (bSecurity_DEPRECIATED == true)
                                new FileInfo(debugdir + @"\qs4.cexe").Delete();
                            else
                                new FileInfo(debugdir + @"\qs4.cex").Delete();
                        }
                    }
                    catch (Exception exc)
                    {
                        QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Build Archive error: " + exc.Message, 1008));
                        return;
                    }
                }


                // Progress reaches its last step before the EtherCAT slave files are written.
                if (callback!=null)
                {
                    callback.StepTo(3);
                    callback.SetText("Done");
                }

               

                if (debugdir != null)
                {
                    // QB_ECAT_Slave.txt is created here and deleted at the end if both PDO totals
                    // are zero.
                    slaveTxt = new StreamWriter(debugdir + "QB_ECAT_Slave.txt", false, System.Text.Encoding.ASCII, 65536);
                }
                // Reported sizes add the fixed header size to each PDO total; the first mode also
                // labels them "(+IO)".
                if (controller.Controller.ECATMode == ControllerResource.ecatModeTypes.TwinCAT_Standalone)
                {
                    if (PDO_READ_TOTAL_SIZE > 0) QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.informational, "(" + controller.Controller.ECATMode + ") " + (pcRealtimeTarget ? "EtherCAT" : "ECAT") + " Master Read TxPDO (+IO) " + (PDO_READ_TOTAL_SIZE + PDO_READ_HEADER_SIZE) + " bytes.", 0));
                    if (PDO_WRITE_TOTAL_SIZE > 0) QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.informational, "(" + controller.Controller.ECATMode + ") " + (pcRealtimeTarget ? "EtherCAT" : "ECAT") + " Master Write RxPDO (+IO) " + (PDO_WRITE_TOTAL_SIZE + PDO_WRITE_HEADER_SIZE) + " bytes.", 0));
                }
                else
                {
                    if (PDO_READ_TOTAL_SIZE > 0) QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.informational, "(" + controller.Controller.ECATMode + ") ECAT Master Read TxPDO " + (PDO_READ_TOTAL_SIZE + PDO_READ_HEADER_SIZE) + " bytes.", 0));
                    if (PDO_WRITE_TOTAL_SIZE > 0) QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.informational, "(" + controller.Controller.ECATMode + ") " + (pcRealtimeTarget ? "ECAT" : "EtherCAT") + " Master Write RxPDO " + (PDO_WRITE_TOTAL_SIZE + PDO_WRITE_HEADER_SIZE) + " bytes.", 0));
                }
                // Both mapping lists are sorted with sortRegs before writing, so the sort decides
                // which module group each register falls into.
                _e_slave_mapping_R.Sort(new sortRegs());
                _e_slave_mapping_W.Sort(new sortRegs());

                if (e_slave_read_REG_INT.Count > 0 || e_slave_read_REG_FLOAT.Count > 0 || e_slave_read_REG_DOUBLE.Count > 0)
                {
                    // Registers are written in groups of 16, each preceded by "ModuleIdent, N",
                    // where N is the group number plus the controller's ModuleIdent. With
                    // ModuleIdent 2 and 20 entries, "ModuleIdent, 2" precedes entry 0 and
                    // "ModuleIdent, 3" precedes entry 16. At entry 128, which would start a ninth
                    // group, an error is recorded and writing stops.
                    i = 0;
                    foreach (string s in _e_slave_mapping_R)
                    {
                        if (i % 16 == 0) 
                        {
                            if (i / 16 >= 8)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Too many public read EtherCAT registers, only 8 virtual M3-REG modules available.", 1001));
                                break;
                            }
                            slaveTxt.WriteLine("ModuleIdent, " + ((i / 16) + controller.Controller.ModuleIdent)); 
                        }
                        if (slaveTxt != null) slaveTxt.WriteLine(s);
                        i++;
                    }
                }

                if (e_slave_write_REG_INT.Count > 0 || e_slave_write_REG_FLOAT.Count > 0 || e_slave_write_REG_DOUBLE.Count > 0)
                {
                    // Write registers restart numbering at 0, so their groups reuse the same
                    // ModuleIdent values as the read groups.
                    i = 0;
                

                    foreach (string s in _e_slave_mapping_W)
                    {
                        if (i % 16 == 0)
                        {
                            if (i / 16 >= 8)
                            {
                                QS4ErrorDS.Instance.addError(new QS4ErrorInfo(QS4ErrorType.error, "Too many public write EtherCAT registers, only 8 virtual M3-REG modules available.", 1001));
                                break;
                            }
                            slaveTxt.WriteLine("ModuleIdent, " + ((i / 16) + controller.Controller.ModuleIdent)); 
                        }
                        if (slaveTxt != null) slaveTxt.WriteLine(s);
                        i++;
                    }
                }
                // The text file is closed before it may be deleted.
                if (slaveTxt != null) { slaveTxt.Flush(); slaveTxt.Close(); }
                if (PDO_READ_TOTAL_SIZE == 0 && PDO_WRITE_TOTAL_SIZE == 0 && debugdir != null) System.IO.File.Delete(debugdir + "QB_ECAT_Slave.txt");
                
                if (debugdir != null)
                {
                    slaveXml = new StreamWriter(debugdir + "QB_ECAT_Slave.xml", false, System.Text.Encoding.ASCII, 65536);
                }

                if (e_slave_read_REG_INT.Count > 0 || e_slave_read_REG_FLOAT.Count > 0 || e_slave_read_REG_DOUBLE.Count > 0
                    || e_slave_write_REG_INT.Count > 0 || e_slave_write_REG_FLOAT.Count > 0 || e_slave_write_REG_DOUBLE.Count > 0)
                {
                    if (slaveXml != null)
                    {
                        // The XML describes up to 8 modules, one for each index j whose TxPDO or
                        // RxPDO list is non-empty. Each uses j plus the controller's ModuleIdent
                        // as eight hex digits, so ModuleIdent 2 and j 1 give "#x00000003",
                        // matching the numbers in the text file.
                        string module_comment = "<Modules>\r\n" +
                            "      <!--Each group of registers needs its own module with up to 16/module.  -->\r\n" +
                            "      <!--The ModuleIdent must be unique in the range of #x00000002 to #x00009999 -->\r\n" +
                            "      <!--and match that used but the 5300 controller it is assigned to.  A single -->\r\n" +
                            "      <!--controller can use up to 8 unique register modules assuming enough PDO space.-->";
                        slaveXml.WriteLine(module_comment);
                        for (int modIdent_j = 0; modIdent_j != 8; modIdent_j++)
                        {
                            if (_e_slave_TxPDO[modIdent_j].Count > 0 || _e_slave_RxPDO[modIdent_j].Count > 0)
                            {
                                string moduleHead = "      <Module>\r\n" +
                                    "        <Type ModuleClass=\"5300-Registers\" ModuleIdent=\"#x" + (modIdent_j + controller.Controller.ModuleIdent).ToString("X8") + "\" ModulePdoGroup=\"1\">M3-REG Registers<!--ModuleIdent must be unique across all 5300 controllers and modules on the network --><!--and match that in the controllers QB_ECAT_Slave.txt file.--></Type>\r\n" +
                                    "        <Name>M3-REG Registers</Name>";
                                slaveXml.WriteLine(moduleHead);
                                if (_e_slave_TxPDO[modIdent_j].Count > 0)
                                {
                                    // Entries in each PDO list are sorted with xml_sortRegs before
                                    // being written inside their TxPdo or RxPdo element.
                                    _e_slave_TxPDO[modIdent_j].Sort(new xml_sortRegs());
                                    if (slaveXml != null) slaveXml.WriteLine("        <TxPdo Fixed=\"1\" Mandatory=\"1\" Sm=\"3\">\r\n" +
                                        "          <Index DependOnSlot=\"1\">#x1a00</Index>\r\n" +
                                        "          <Name>Register Read</Name>");
                                    foreach (string str in _e_slave_TxPDO[modIdent_j]) slaveXml.WriteLine(str);
                                    slaveXml.WriteLine("        </TxPdo>");
                                }
                                if (_e_slave_RxPDO[modIdent_j].Count > 0)
                                {
                                    _e_slave_RxPDO[modIdent_j].Sort(new xml_sortRegs());
                                    if (slaveXml != null) slaveXml.WriteLine("        <RxPdo Fixed=\"1\" Mandatory=\"1\" Sm=\"2\">\r\n" +
                                        "          <Index DependOnSlot=\"1\">#x1600</Index>\r\n" +
                                        "          <Name>Register Write</Name>");
                                    foreach (string str in _e_slave_RxPDO[modIdent_j]) slaveXml.WriteLine(str);
                                    slaveXml.WriteLine("        </RxPdo>");
                                }
                                slaveXml.WriteLine("      </Module>");
                            }
                        }
                        slaveXml.WriteLine("</Modules>");
                    }
                }

                
                if (slaveXml != null) { slaveXml.Flush(); slaveXml.Close(); }
                // As with the text file, the XML is removed when both PDO totals are zero.
                if (PDO_READ_TOTAL_SIZE == 0 && PDO_WRITE_TOTAL_SIZE == 0 && debugdir != null) System.IO.File.Delete(debugdir + "QB_ECAT_Slave.xml");
            }
        }
    }
}
