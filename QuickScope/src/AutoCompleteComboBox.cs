using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace QuickBuilder.Util
{
	/// <summary>
	/// A combo box that completes typed text from its items. With LimitToList, text that names no
	/// item raises NotInList when the box is left, for the handler to mend.
	/// </summary>
	public class AutoCompleteComboBox : ComboBox
	{
		public bool LimitToList = false;
		public event CancelEventHandler NotInList;

		public AutoCompleteComboBox() : this(false)
		{
		}

		public AutoCompleteComboBox(bool limitToList)
		{
			LimitToList = limitToList;
			AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			AutoCompleteSource = AutoCompleteSource.ListItems;
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			if (LimitToList && NotInList != null && FindStringExact(Text) < 0)
			{
				NotInList(this, new CancelEventArgs());
			}
			base.OnValidating(e);
		}
	}
}
