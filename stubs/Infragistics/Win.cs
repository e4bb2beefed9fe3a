// Stand-in for the Infragistics Windows Forms suite's shared parts: Appearance, ValueList, change
// notifications, and the enums the designers set. Built on plain .NET.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Infragistics.Win
{
	public enum DefaultableBoolean { Default, True, False }
	public enum UIElementBorderStyle { Default, None, Solid, Dotted }
	public enum GradientStyle { Default, None, Vertical, Horizontal }
	public enum GradientAlignment { Default, Element }
	public enum DropDownStyle { Default, DropDown, DropDownList }
	public enum TextTrimming { Default, None, EllipsisCharacter }
	public enum HeaderStyle { Default, Standard, WindowsVista }

	/// <summary>
	/// Colours, font and image of an element. The image is an index into the owner's image list or
	/// an Image; the owner (changed) redraws when one of them is set.
	/// </summary>
	public class Appearance
	{
		internal Action changed;
		private object image;
		private Color foreColor, backColor;
		private FontData fontData;

		public object Image
		{
			get { return image; }
			set { image = value; Changed(); }
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; Changed(); }
		}

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; Changed(); }
		}

		public Color BackColor2 { get; set; }
		public Color BorderColor { get; set; }
		public GradientStyle BackGradientStyle { get; set; }
		public GradientAlignment BackGradientAlignment { get; set; }
		public TextTrimming TextTrimming { get; set; }
		public string TextHAlignAsString { get; set; }

		public FontData FontData
		{
			get { return fontData ?? (fontData = new FontData(this)); }
		}

		internal void Changed()
		{
			if (changed != null)
				changed();
		}

		/// <summary>
		/// The image as one of list's images (or itself when it is an Image), null when it has none.
		/// </summary>
		internal Image GetImage(System.Windows.Forms.ImageList list)
		{
			if (image is int && list != null && (int)image >= 0 && (int)image < list.Images.Count)
				return list.Images[(int)image];
			return image as Image;
		}
	}

	public class FontData
	{
		private readonly Appearance owner;
		private DefaultableBoolean bold;

		internal FontData(Appearance owner)
		{
			this.owner = owner;
		}

		public DefaultableBoolean Bold
		{
			get { return bold; }
			set { bold = value; owner.Changed(); }
		}

		public float SizeInPoints { get; set; }
	}

	/// <summary>
	/// The list a combo box tool offers. Serializable: the search history is saved as its bytes.
	/// </summary>
	[Serializable]
	public class ValueList
	{
		public ValueListItemsCollection ValueListItems = new ValueListItemsCollection();
		public int SelectedIndex = -1;

		public ValueList()
		{
		}

		public ValueList(int key)
		{
		}
	}

	[Serializable]
	public class ValueListItem
	{
		public object DataValue;
		private string displayText;

		public ValueListItem()
		{
		}

		public ValueListItem(object dataValue, string displayText)
		{
			DataValue = dataValue;
			this.displayText = displayText;
		}

		/// <summary>
		/// The text shown; the value's text when none was given.
		/// </summary>
		public string DisplayText
		{
			get { return displayText ?? Convert.ToString(DataValue); }
			set { displayText = value; }
		}

		public override string ToString()
		{
			return DisplayText;
		}
	}

	[Serializable]
	public class ValueListItemsCollection : List<ValueListItem>
	{
		public ValueListItem Insert(int index, object dataValue, string displayText)
		{
			ValueListItem item = new ValueListItem(dataValue, displayText);
			Insert(index, item);
			return item;
		}
	}

	public class PropertyChangedEventArgs : EventArgs
	{
		public Infragistics.Shared.PropChangeInfo ChangeInfo;

		public PropertyChangedEventArgs(Infragistics.Shared.PropChangeInfo changeInfo)
		{
			ChangeInfo = changeInfo;
		}
	}

	public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
}

namespace Infragistics.Shared
{
	/// <summary>
	/// Names the property that changed ("Text", "Nodes").
	/// </summary>
	public class PropChangeInfo
	{
		public object PropId;

		public PropChangeInfo(object propId)
		{
			PropId = propId;
		}
	}

	public delegate void SubObjectPropChangeEventHandler(PropChangeInfo propChange);

	public abstract class KeyedSubObjectsCollectionBase
	{
		public abstract int IndexOf(string key);
	}
}

namespace Infragistics.Win.AppStyling.Runtime
{
	/// <summary>
	/// Applies an application style library; no style is loaded, so it changes nothing.
	/// </summary>
	public class AppStylistRuntime : Component
	{
		public AppStylistRuntime(IContainer container)
		{
			container.Add(this);
		}
	}
}

namespace Infragistics.Win.UltraWinScrollBar
{
	public enum ScrollBarViewStyle { Default, Office2007 }

	public class ScrollBarLook
	{
		public ScrollBarViewStyle ViewStyle { get; set; }
	}
}

namespace Infragistics.Win.UltraWinProgressBar
{
	public enum ProgressBarStyle { Default, Segmented, Continuous }
}

namespace Infragistics.Win.UltraWinTabs
{
	public enum TabOrientation { Default, TopLeft, RightTop, LeftTop, BottomLeft }
}
