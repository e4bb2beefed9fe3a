/*
 * Declares the handler signature for events that carry PropertySpecEventArgs.
 */
#region Using directives

using System.Windows.Forms;

#endregion

namespace Util
{
	public delegate void PropertySpecEventHandler (object sender, PropertySpecEventArgs e);
}
