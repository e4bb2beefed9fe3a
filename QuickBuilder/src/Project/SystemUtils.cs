using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace QuickBuilder.Project
{
    public static class SystemUtils
    {
        /// <summary>
        /// The small icon the system shows for files named like fname, or null when it has none.
        /// </summary>
        public static Icon FindAssocIcon(string fname)
        {
            try
            {
                SHFILEINFO info = new SHFILEINFO();
                // 0x80 is a plain file and 0x10 (use file attributes) asks by name only.
                Win32.SHGetFileInfo(fname, 0x80, ref info, (uint)Marshal.SizeOf(info), Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON | 0x10);
                return info.hIcon == IntPtr.Zero ? null : Icon.FromHandle(info.hIcon);
            }
            catch (Exception)
            {
                // no shell to ask (not Windows)
                return null;
            }
        }

        /// <summary>
        /// Cuts the file at path to length bytes; false when that fails.
        /// </summary>
        public static bool TruncateFile(string path, long length)
        {
            try
            {
                using (FileStream f = new FileStream(path, FileMode.Open, FileAccess.Write))
                    f.SetLength(length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
