using System;

namespace LorriRio
{
	/// <summary>
	/// One entry of the controller's symbol table: a register, or a property of an object or axis.
	/// </summary>
	public class Symbol
	{
		public int RegisterOrObjectNumber;
		public int PropertyNumber;
		/// <summary>
		/// VARIANT_* type bits with the ISAXISREG/ISREGISTER/ISTABLE/ISVECTOR flags.
		/// </summary>
		public int SymbolType;
		public string Name;

		public bool IsRegister
		{
			get { return (SymbolType & BinaryConnection.ISREGISTER) != 0; }
		}

		public bool IsAxisRegister
		{
			get { return (SymbolType & BinaryConnection.ISAXISREG) != 0; }
		}

		public bool IsString
		{
			get { return (VariantType & BinaryConnection.VARIANT_STRING) != 0; }
		}

		public int VariantType
		{
			get { return SymbolType & (0x1F | BinaryConnection.VARIANT_BYTE); }
		}

		/// <summary>
		/// How the controller captures the symbol: 0 register, 1 object property, 2 axis register.
		/// </summary>
		public int CaptureType
		{
			get { return IsAxisRegister ? 2 : (IsRegister ? 0 : 1); }
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
