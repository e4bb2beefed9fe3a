/*
 * Lets a property grid edit values that are not real properties. Each PropertySpec describes one
 * row, and the bag, as an ICustomTypeDescriptor, turns the specs into PropertyDescriptors each
 * time GetProperties is called. Reads and writes go through the bag's GetValue and SetValue
 * events, so the owner keeps the values and the bag stores none. The remaining descriptor methods
 * defer to the standard TypeDescriptor answers for the bag object itself.
 */
namespace Util
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing.Design;

	/// <summary>
	/// One row of a PropertyBag: a named, typed property the bag's owner serves through the
	/// GetValue/SetValue events. Attributes (ReadOnly, Browsable, RefreshProperties...) may be
	/// replaced at any time; the grid sees them the next time it asks for the properties.
	/// </summary>
	public class PropertySpec
	{
		public string Name;
		/// <summary>
		/// Assembly-qualified (or, for framework types, full) name of the value's type.
		/// </summary>
		public string TypeName;
		public string Category;
		public string Description;
		public object DefaultValue;
		public string EditorTypeName;
		public string ConverterTypeName;
		/// <summary>
		/// Starts empty so that GetProperties can always copy it into a list.
		/// </summary>
		public Attribute[] Attributes = new Attribute[0];

		public PropertySpec(string name, string type, string category, string description)
		{
			Name = name;
			TypeName = type;
			Category = category;
			Description = description;
		}

		public PropertySpec(Attribute attribute, string name, string type, string category, string description)
			: this(name, type, category, description)
		{
			// Replaces the empty array, so the spec carries exactly this one attribute.
			Attributes = new Attribute[] { attribute };
		}

		/// <summary>
		/// Stores the assembly-qualified name, which Type.GetType can resolve later without being
		/// told the assembly.
		/// </summary>
		public PropertySpec(string name, Type type, string category, string description)
			: this(name, type.AssemblyQualifiedName, category, description)
		{
		}

		public PropertySpec(string name, Type type, string category, string description, object defaultValue)
			: this(name, type, category, description)
		{
			DefaultValue = defaultValue;
		}

		public PropertySpec(Attribute attribute, string name, Type type, string category, string description, object defaultValue, Type editor, Type converter)
			: this(name, type, category, description, defaultValue)
		{
			Attributes = new Attribute[] { attribute };
			// The editor and converter are kept as type names. They become attributes only in
			// GetProperties.
			EditorTypeName = editor.AssemblyQualifiedName;
			ConverterTypeName = converter.AssemblyQualifiedName;
		}
	}

	public class PropertySpecEventArgs : EventArgs
	{
		private readonly PropertySpec property;

		public PropertySpecEventArgs(PropertySpec property, object value)
		{
			this.property = property;
			Value = value;
		}

		public PropertySpec Property
		{
			get { return property; }
		}

		/// <summary>
		/// A public field so that GetValue handlers can overwrite the default placed in it.
		/// </summary>
		public object Value;
	}

	/// <summary>
	/// Presents a list of PropertySpecs to a PropertyGrid as if they were the properties of an
	/// object: values are fetched and stored through the GetValue and SetValue events.
	/// </summary>
	public class PropertyBag : ICustomTypeDescriptor
	{
		public class PropertySpecCollection : List<PropertySpec>
		{
			public bool Contains(string name)
			{
				return IndexOf(name) >= 0;
			}

			public int IndexOf(string name)
			{
				// Matches by exact, case-sensitive name and returns the first match. With
				// duplicate names only the first spec is found, and the result is -1 when nothing
				// matches.
				return FindIndex(delegate (PropertySpec p) { return p.Name == name; });
			}
		}

		private readonly PropertySpecCollection properties = new PropertySpecCollection();

		public event PropertySpecEventHandler GetValue;
		public event PropertySpecEventHandler SetValue;

		/// <summary>
		/// The object whose properties the bag shows.
		/// </summary>
		public object ParentObject;

		public PropertySpecCollection Properties
		{
			get { return properties; }
		}

		/// <summary>
		/// Does nothing when no handler is attached, which leaves the event's Value unchanged.
		/// </summary>
		protected virtual void OnGetValue(PropertySpecEventArgs e)
		{
			if (GetValue != null)
				GetValue(this, e);
		}

		protected virtual void OnSetValue(PropertySpecEventArgs e)
		{
			if (SetValue != null)
				SetValue(this, e);
		}

		private class PropertySpecDescriptor : PropertyDescriptor
		{
			private readonly PropertyBag bag;
			/// <summary>
			/// Kept so that GetValue and SetValue can pass the spec, and its DefaultValue, to the
			/// bag's handlers.
			/// </summary>
			private readonly PropertySpec spec;

			public PropertySpecDescriptor(PropertySpec spec, PropertyBag bag, Attribute[] attributes)
				: base(spec.Name, attributes)
			{
				this.bag = bag;
				this.spec = spec;
			}

			public override Type ComponentType
			{
				// The bag, not the displayed object, is the component type, matching
				// GetPropertyOwner.
				get { return bag.GetType(); }
			}

			public override bool IsReadOnly
			{
				// Read-only only when the spec's attributes include ReadOnly(true).
				get { return Attributes.Contains(ReadOnlyAttribute.Yes); }
			}

			public override Type PropertyType
			{
				// A type name that cannot be resolved falls back to object instead of throwing.
				get { return Type.GetType(spec.TypeName) ?? typeof(object); }
			}

			public override object GetValue(object component)
			{
				// The event starts with the spec's default. With no GetValue handler, or one that
				// leaves Value alone, the default is what the grid shows.
				PropertySpecEventArgs e = new PropertySpecEventArgs(spec, spec.DefaultValue);
				bag.OnGetValue(e);
				return e.Value;
			}

			public override void SetValue(object component, object value)
			{
				// The value is passed on unchanged; the bag keeps no copy.
				bag.OnSetValue(new PropertySpecEventArgs(spec, value));
			}

			public override bool CanResetValue(object component)
			{
				// Reset is never offered, so ResetValue has nothing to do.
				return false;
			}

			public override void ResetValue(object component)
			{
			}

			public override bool ShouldSerializeValue(object component)
			{
				// False for every row, so no value is reported as changed from its default.
				return false;
			}
		}

		/// <summary>
		/// The attribute filter passed in is not applied. Every spec without Browsable(false) is
		/// returned, in list order.
		/// </summary>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			foreach (PropertySpec p in properties)
			{
				List<Attribute> a = new List<Attribute>(p.Attributes);
				// A spec whose attributes include Browsable(false) is left out of the grid
				// entirely.
				if (a.Contains(BrowsableAttribute.No))
					continue;
				// Category and description always come from the spec, and are added after the
				// spec's own attributes.
				a.Add(new CategoryAttribute(p.Category));
				a.Add(new DescriptionAttribute(p.Description));
				// A null default adds no DefaultValue attribute.
				if (p.DefaultValue != null)
					a.Add(new DefaultValueAttribute(p.DefaultValue));
				// The editor is named by a type string with UITypeEditor as its base type, so the
				// type is loaded only when the grid asks for it.
				if (p.EditorTypeName != null)
					a.Add(new EditorAttribute(p.EditorTypeName, typeof(UITypeEditor)));
				if (p.ConverterTypeName != null)
					a.Add(new TypeConverterAttribute(p.ConverterTypeName));
				list.Add(new PropertySpecDescriptor(p, this, a.ToArray()));
			}
			return new PropertyDescriptorCollection(list.ToArray());
		}

		public PropertyDescriptorCollection GetProperties()
		{
			// Same as calling with an empty filter.
			return GetProperties(new Attribute[0]);
		}

		public AttributeCollection GetAttributes()
		{
			// Passing true makes TypeDescriptor skip this class's own ICustomTypeDescriptor
			// methods, which would otherwise call back here without end.
			return TypeDescriptor.GetAttributes(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			// No property is marked as the default one.
			return null;
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			// The bag itself is the component handed to the descriptors' GetValue and SetValue.
			return this;
		}
	}
}
