/*
 * Static version strings for the minimum and recommended controller firmware and for the bounds on
 * the realtime runtime, plus an earliest supported date. Other code reads these fields when
 * checking compatibility; nothing here performs a comparison.
 */
using System;

namespace QuickBuilder
{
    public class QBRequirements
    {
        public static string MinFirmwareVersionLegacy = "V05.00.90R48";
        public static string MinFirmwareVersionOptimized = "V05.00.90R69.24";
        public static string MinFirmwareVersionNewThreadX = "V05.00.90R69.80"; //First R69 we will work with for the ThreadX Rewrite
        public static string MaxINtimeVersion_PC_Realtime = "6.1.17004.1";
        public static string MinINtimeVersion_PC_Realtime6_3 = "6.3.18220.1";
        public static string MinINtimeVersion_PC_Realtime7_0 = "7.0.22350.1";	
        public static string RecommendedFirmwareVersionLegacy = "V05.00.90R69";
        public static string RecommendedFirmwareVersionOptimized = "V05.00.90R69.80";
        public static DateTime MinQBSupportDate = new DateTime(2007, 10, 23);
    }
}
