using System;
using System.IO;
using com.softwarekey.Client.Gui;
using com.softwarekey.Client.Licensing;

namespace com.softwarekey.Client.Sample
{
    /// <summary>
    /// The application's licence. There is nothing here that can prove a licence, so it never
    /// validates: InitializeLicense and Validate always fail with NotValidated, and the program
    /// stays unlicensed.
    /// </summary>
    internal class QuickBuilderLicense
    {
        /// <summary>
        /// The error of every validation: no licence could be validated.
        /// </summary>
        public const int NotValidated = 1;

        public LicenseError LastError = new LicenseError(NotValidated);
        public readonly LicenseProductOption ProductOption = new LicenseProductOption();

        public static QuickBuilderLicense CreateNewLicense(LicensingGui gui)
        {
            return new QuickBuilderLicense();
        }

        public bool IsWritable
        {
            get { return false; }
        }

        public LicenseTypes TypeOfLicense
        {
            get { return LicenseTypes.Unlicensed; }
        }

        public DateTime EffectiveEndDate
        {
            get { return DateTime.MinValue; }
        }

        public bool InitializeLicense()
        {
            return Validate();
        }

        public bool Validate()
        {
            LastError = new LicenseError(NotValidated);
            return false;
        }

        /// <summary>
        /// Deletes the licence file, if any.
        /// </summary>
        public void RemoveLicense()
        {
            File.Delete(QuickBuilder_LicenseConfiguration.LicenseFilePath);
        }

        public string GenerateLicenseErrorString()
        {
            return "No valid licence (error " + LastError.ErrorNumber + ").";
        }

        public string GenerateLicenseStatusString(bool valid)
        {
            return valid ? "Licensed." : "Not licensed.";
        }

        public void InitializeLicenseStatusEntries(bool valid, LicensingGui gui)
        {
        }

        /// <summary>
        /// True when the clock now reads earlier than lastValidation by more than the allowed
        /// threshold.
        /// </summary>
        public static bool IsClockBackdatedAtRuntime(DateTime lastValidation)
        {
            return DateTime.UtcNow.AddSeconds(QuickBuilder_LicenseConfiguration.RuntimeBackdateThresholdSeconds) < lastValidation;
        }

        public static string LoadManualActionSessionState()
        {
            string path = QuickBuilder_LicenseConfiguration.ManualActionSessionStateFilePath;
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static void SaveManualActionSessionState(string contents)
        {
            File.WriteAllText(QuickBuilder_LicenseConfiguration.ManualActionSessionStateFilePath, contents);
        }

        /// <summary>
        /// After a licence action the licence is made again and validated again.
        /// </summary>
        public static void PostProcessingUpdates(ref QuickBuilderLicense license, ref LicensingGui gui, ref LicenseManagementActionCompleteEventArgs e, out bool valid)
        {
            license = CreateNewLicense(gui);
            gui.ApplicationLicense = license;
            valid = license.InitializeLicense();
        }
    }
}
