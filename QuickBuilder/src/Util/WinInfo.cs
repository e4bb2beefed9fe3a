/*
 * Reports the platform name, the version and whether the operating system is 64-bit, all read from
 * the runtime's Environment class.
 */
using System;

namespace QuickBuilder.Util
{
    /// <summary>
    /// The operating system the program runs on.
    /// </summary>
    public static class WinInfo
    {
        public static string Name
        {
            // The PlatformID enum name, for example Win32NT.
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        public static string VersionString
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }

        public static bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
