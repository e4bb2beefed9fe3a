namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// Type bits of an IPO, OR-ed with its number to address it on the controller. A network axis
	/// is an axis like any other there, so it shares the axis code.
	/// </summary>
	public enum IPOTypes
	{
		Axis = 0,
		ECAT_Axis = 0,
		IPM = 0x10000
	}
}
