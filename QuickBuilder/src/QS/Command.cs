/*
 * Deletes a file by running cmd.exe's del on the given path, optionally with the runas verb, and
 * blocks until the shell exits.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;

namespace QuickBuilder.QS
{
    public class Command
    {
        public static void ExecuteDelCmd(string arguments, bool admin)
        {
            System.Diagnostics.Process cmd = new System.Diagnostics.Process();
            cmd.StartInfo.FileName = "cmd.exe";
            // Null becomes empty, and embedded quotes are removed so the path stays one quoted
            // argument: a"b.txt becomes "ab.txt".
            string path = (arguments ?? "").Replace("\"", "");
            cmd.StartInfo.Arguments = string.Format("/c del \"{0}\"", path);
            if (admin == true)
            {
                cmd.StartInfo.Verb = "runas";
            }
            cmd.Start();
            cmd.WaitForExit();
        }
    }
}
