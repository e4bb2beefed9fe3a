using System;

namespace LorriRio
{
	/// <summary>
	/// How far the translator optimises: None is the legacy byte-code, Basic and above C code.
	/// </summary>
	public enum OptimizationLevel
	{
		None = 0,
		Basic = 1
	}
}
