/*
 * Holds a process's exit code and captured error and output text, starting at zero and empty
 * strings.
 */
using System.IO.Pipes;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.XPath;
using Microsoft.Win32;

namespace QuickBuilder.QS
{
    public class ProcessResult
    {
        public string errStream;
        public string outStream;
        public int exitCode;

        public ProcessResult()
        {
            this.clear();
        }

        /// <summary>
        /// Public, so an existing instance can return to the state the constructor sets.
        /// </summary>
        public void clear()
        {
            this.exitCode = 0;
            this.errStream = "";
            this.outStream = "";
        }
    }
}
