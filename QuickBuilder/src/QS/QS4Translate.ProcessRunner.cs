/*
 * Runs an external program hidden, with its standard output and error redirected, and waits for it
 * to finish. Lines from each stream are appended to pr.outStream and pr.errStream by the two
 * handlers, and the result goes to pr.exitCode: the program's own code, or -1 (Start returned
 * false), -2 (Start threw) or -3 (waiting or reading threw). AssemblyVersion separately reports
 * the executing assembly's version and its file's last write time.
 */
using LorriRio;
using CTExceptionProcessing;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinTree;
using Microsoft.Win32;
using QuickBuilder.QS;
using System;
using System.Diagnostics;
using System.Drawing.Design;
using System.IO;
using System.Resources;
using system = System.Windows.Forms;

namespace QuickBuilder.QS
{
    public partial class QS4Translate
    {
        public string AssemblyVersion
        {
            // The version and the file time are joined by two spaces.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + "  " + (new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location)).LastWriteTime; }
        }

        /// <summary>
        /// When bsysEXE is false, executable is appended to CompilerDir with no separator, so
        /// CompilerDir must already end with one.
        /// </summary>
        private void runProcess(String CompilerDir, String executable, String args, bool bsysEXE, bool admin)
        {
            Process cmd = new Process();

          
            if (bsysEXE)
            {
                cmd.StartInfo.FileName = executable;
            }
            else
            {
                cmd.StartInfo.FileName = CompilerDir + executable;
            }

            // The folder may be written with backslashes, which a Mono child can't change into.
            cmd.StartInfo.WorkingDirectory = CompilerDir.Replace('\\', Path.DirectorySeparatorChar);
            
            cmd.StartInfo.Arguments = args;
            cmd.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            cmd.StartInfo.CreateNoWindow = true;
            // Redirecting output and error requires UseShellExecute to be false.
            cmd.StartInfo.UseShellExecute = false;
            cmd.StartInfo.RedirectStandardOutput = true;
            cmd.StartInfo.RedirectStandardError = true;            
            cmd.EnableRaisingEvents = true;

            if (admin) // run as administrator?
            {
                cmd.StartInfo.Verb = "runas";
            }

            cmd.OutputDataReceived += new DataReceivedEventHandler(process_OutputDataReceived);
            cmd.ErrorDataReceived += new DataReceivedEventHandler(process_ErrorDataReceived);

            // pr.clear is called before Start, so it runs even on the -1 and -2 paths.
            pr.clear();
            try
            {
                Boolean returnVal;
                returnVal = cmd.Start();
                if (returnVal == false)
                {
                    pr.exitCode = -1;
                    return;
                }
            }
            catch (System.Exception)
            {
                pr.exitCode = -2;
                return;
            }

            try
            {
                // Asynchronous reading may only begin after Start; the handlers then run on other
                // threads while this method waits.
                cmd.BeginOutputReadLine();
                cmd.BeginErrorReadLine();

                // Polls every 100 milliseconds until the process reports it has exited.
                do
                {
                    cmd.WaitForExit(100);
                }
                while (!cmd.HasExited);

                // The untimed wait also lets the redirected output and error readers finish.
                cmd.WaitForExit();

                pr.exitCode = cmd.ExitCode;

                cmd.Close();
            }
            catch (System.Exception)
            {
                // A failure while waiting skips Close and overwrites any exit code already stored.
                pr.exitCode = -3;
            }
        }

        private void process_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data value marks the end of the stream; empty lines are dropped as well, so
            // blank lines never reach outStream.
            if (string.IsNullOrEmpty(e.Data)) return;
            pr.outStream += e.Data + "\n";
        }

        private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Data)) return;
            pr.errStream += e.Data + "\n";
        }
    }
}
