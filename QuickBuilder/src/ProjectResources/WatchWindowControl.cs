using System;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
	/// Attributes a QS4 object property can carry to steer the debug watch window.
	/// </summary>
	public class WatchWindowControl : Attribute
	{
		/// <summary>
		/// The property gets no row in the watch window.
		/// </summary>
		public static readonly WatchWindowControl Hide = new WatchWindowControl();
	}
}
