/*
 * Lets a PropertyGrid show an arbitrary list of name/value rows as if they were the properties of
 * one object. The grid asks CustomClass, as an ICustomTypeDescriptor, for its properties.
 * GetProperties wraps each visible CustomProperty in a CustomPropertyDescriptor, which reads and
 * writes that CustomProperty's Value field directly, so edits land in the same objects the caller
 * added. The other descriptor queries fall back to TypeDescriptor's default handling.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace QuickBuilder.Project
{
    /// <summary>
    /// One row of a CustomClass in a property grid.
    /// </summary>
    public class CustomProperty
    {
        public readonly string Category;
        public readonly string Name;
        /// <summary>
        /// The only mutable field; edits made in the grid arrive here through SetValue.
        /// </summary>
        public object Value;
        public readonly bool ReadOnly;
        /// <summary>
        /// Rows with Visible false stay in the list but are never handed to the grid.
        /// </summary>
        public readonly bool Visible;

        public CustomProperty(string category, string name, object value, bool readOnly, bool visible)
        {
            Category = category;
            Name = name;
            Value = value;
            ReadOnly = readOnly;
            Visible = visible;
        }
    }

    /// <summary>
    /// A list of CustomProperty that a PropertyGrid shows as the properties of one object.
    /// </summary>
    public class CustomClass : CollectionBase, ICustomTypeDescriptor
    {
        public void Add(CustomProperty p)
        {
            List.Add(p);
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The collection is built anew on every call, so rows added later appear when the grid
            // next asks. The attributes filter is not applied.
            PropertyDescriptorCollection c = new PropertyDescriptorCollection(null);
            foreach (CustomProperty p in List)
            {
                if (p.Visible)
                    c.Add(new CustomPropertyDescriptor(p));
            }
            return c;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public AttributeCollection GetAttributes()
        {
            // Passing true skips custom descriptors, so these calls do not come back into this
            // class.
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
            // With null, no row is preselected in the grid.
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Every descriptor reports this collection as its owner. The descriptors ignore the
            // component argument and use their own CustomProperty.
            return this;
        }

        private class CustomPropertyDescriptor : PropertyDescriptor
        {
            private readonly CustomProperty p;

            /// <summary>
            /// Name becomes the row label and Category the group heading the grid sorts the row
            /// under.
            /// </summary>
            public CustomPropertyDescriptor(CustomProperty p) : base(p.Name, new Attribute[] { new CategoryAttribute(p.Category) })
            {
                this.p = p;
            }

            public override Type ComponentType { get { return typeof(CustomClass); } }
            public override bool IsReadOnly { get { return p.ReadOnly; } }
            /// <summary>
            /// The type follows the current value, so the grid's editor does too. A null value is
            /// shown as a string.
            /// </summary>
            public override Type PropertyType { get { return p.Value == null ? typeof(string) : p.Value.GetType(); } }

            public override bool CanResetValue(object component)
            {
                // The grid offers no reset, so ResetValue below is never needed.
                return false;
            }

            public override object GetValue(object component)
            {
                return p.Value;
            }

            public override void ResetValue(object component)
            {
            }

            public override void SetValue(object component, object value)
            {
                // Replaces the value in place, so the value's runtime type, and with it
                // PropertyType, can change after an edit.
                p.Value = value;
            }

            public override bool ShouldSerializeValue(object component)
            {
                // With false, the grid never shows a value as changed from its default.
                return false;
            }
        }
    }
}
