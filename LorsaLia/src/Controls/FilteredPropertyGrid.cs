using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace LorsaLia.Controls
{
	/// <summary>
	/// Marks a property that a FilteredPropertyGrid shows.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ViewableAttribute : Attribute
	{
		public bool Viewable;

		public ViewableAttribute(bool viewable)
		{
			Viewable = viewable;
		}

		public override bool Equals(object obj)
		{
			return obj is ViewableAttribute && ((ViewableAttribute)obj).Viewable == Viewable;
		}

		public override int GetHashCode()
		{
			return Viewable.GetHashCode();
		}

		public override bool IsDefaultAttribute()
		{
			return !Viewable;
		}
	}

	/// <summary>
	/// A property grid that shows only the [Viewable(true)] properties of its object.
	/// BrowsableProperties, HiddenAttributes and HiddenProperties are kept for the designer, which
	/// sets them to null; they filter nothing.
	/// </summary>
	public class FilteredPropertyGrid : PropertyGrid
	{
		public string[] BrowsableProperties;
		public AttributeCollection HiddenAttributes;
		public string[] HiddenProperties;

		public new object SelectedObject
		{
			get
			{
				// Mono's grid gives back the object itself, the framework's the wrapper
				Viewables v = base.SelectedObject as Viewables;
				return v == null ? base.SelectedObject : v.Target;
			}
			set
			{
				base.SelectedObject = value == null ? null : new Viewables(value);
			}
		}

		/// <summary>
		/// The object as the grid sees it: its viewable properties only.
		/// </summary>
		private class Viewables : CustomTypeDescriptor
		{
			public object Target;

			public Viewables(object target) : base(TypeDescriptor.GetProvider(target).GetTypeDescriptor(target))
			{
				Target = target;
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return GetProperties(null);
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				List<PropertyDescriptor> shown = new List<PropertyDescriptor>();
				foreach (PropertyDescriptor p in base.GetProperties(attributes))
				{
					if (p.Attributes.Contains(new ViewableAttribute(true))) shown.Add(p);
				}
				return new PropertyDescriptorCollection(shown.ToArray());
			}
		}
	}
}
