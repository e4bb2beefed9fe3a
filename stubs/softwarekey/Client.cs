// Stand-in for the licensing SDK com.softwarekey.Client (Gui, Licensing, Utils): the types the licence
// code names. It activates nothing: its licence dialog refuses, and no licence validates through it.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace com.softwarekey.Client.Gui
{
	public enum LicensingGuiDialog
	{
		ActivationDialog
	}

	public class LicenseManagementActionCompleteEventArgs : EventArgs
	{
	}

	public class ManualActionLoadRequestedEventArgs : EventArgs
	{
		public string Contents;
	}

	public class ManualActionSaveRequestedEventArgs : EventArgs
	{
		public string Contents;
	}

	/// <summary>
	/// The licence management dialogs. With no licence server there is nothing to activate.
	/// </summary>
	public class LicensingGui
	{
		public object ApplicationLicense;
		public bool AllowOnlineDeactivation;
		public int InitialLicenseID;
		public string InitialPassword;
		public int LicenseManagementActionsAllowed;
		public int TriggerCodeSeed;
		public int RegKey2Seed;

#pragma warning disable 67
		// no licence action is ever carried out, so these never fire
		public event EventHandler<LicenseManagementActionCompleteEventArgs> LicenseManagementActionComplete;
		public event EventHandler<ManualActionLoadRequestedEventArgs> ManualActionLoadRequested;
		public event EventHandler<ManualActionSaveRequestedEventArgs> ManualActionSaveRequested;
		public event EventHandler<EventArgs> SplashDoWork;
#pragma warning restore 67

		public void ShowDialog(LicensingGuiDialog dialog, IWin32Window owner, FormStartPosition position)
		{
			MessageBox.Show(owner, "Activation is refused: there is no licence server.", dialog.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}

namespace com.softwarekey.Client.Licensing
{
	public class LicenseError
	{
		public readonly int ErrorNumber;

		public LicenseError(int errorNumber)
		{
			ErrorNumber = errorNumber;
		}
	}

	public class LicenseProductOption
	{
		public enum ProductOptionType
		{
			None,
			VolumeLicense
		}

		public ProductOptionType OptionType;
	}

	/// <summary>
	/// The key for licence files, as base64 modulus and exponent; LastError tells whether they decode.
	/// </summary>
	public class AuthorEncryptionKey
	{
		public readonly LicenseError LastError = new LicenseError(0);

		public AuthorEncryptionKey(string modulus, string exponent, bool isPrivate)
		{
			try
			{
				Convert.FromBase64String(modulus);
				Convert.FromBase64String(exponent);
			}
			catch (FormatException e)
			{
				LastError = new LicenseError(e.HResult);
			}
		}
	}

	// Licence aliases and system identifiers: only constructed, never evaluated, since no licence
	// is ever read.
	public class LicenseAlias
	{
	}

	public class LicenseFileSystemAlias : LicenseAlias
	{
		public LicenseFileSystemAlias(string path, AuthorEncryptionKey key, bool isPrimary)
		{
		}
	}

	public enum HardDiskVolumeSerialFilterType
	{
		Fixed
	}

	public enum ProcessorIdentifierAlgorithmTypes
	{
		ModelName,
		FamilyModelStepping,
		Architecture
	}

	public class SystemIdentifierAlgorithm
	{
	}

	public class NicIdentifierAlgorithm : SystemIdentifierAlgorithm
	{
	}

	public class ComputerNameIdentifierAlgorithm : SystemIdentifierAlgorithm
	{
	}

	public class BiosUuidIdentifierAlgorithm : SystemIdentifierAlgorithm
	{
	}

	public class LicenseIDIdentifierAlgorithm : SystemIdentifierAlgorithm
	{
	}

	public class HardDiskVolumeSerialIdentifierAlgorithm : SystemIdentifierAlgorithm
	{
		public HardDiskVolumeSerialIdentifierAlgorithm(HardDiskVolumeSerialFilterType filter)
		{
		}
	}

	public class ProcessorIdentifierAlgorithm : SystemIdentifierAlgorithm
	{
		public ProcessorIdentifierAlgorithm(ProcessorIdentifierAlgorithmTypes[] types)
		{
		}
	}
}

namespace com.softwarekey.Client.Utils
{
	public static class IOHelper
	{
		public static string GetAssemblyFileVersion(Assembly assembly)
		{
			return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
		}
	}
}
