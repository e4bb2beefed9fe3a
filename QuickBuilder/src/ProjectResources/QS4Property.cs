/*
 * Describes one property of a resource object: its name, help text, optional value type, read-only
 * flag, an initial value and a set of attributes. The constructors all fill the same fields and
 * differ only in whether an initial value or attributes are given. InitialValue and HasAttribute
 * read the result back.
 */
using System;
using System.Windows.Forms;

using QuickBuilder.ProjectResources;

namespace QuickBuilder.ProjectResources {
    public class QS4Property {
        public string name;
        public string description;
        public ResourceObjectNode.oType? type;
        public bool isReadOnly;

        public QS4Property(String name, String description, ResourceObjectNode.oType? type, bool isReadOnly) {
            this.name = name;
            this.description = description;
            this.type = type;
            this.isReadOnly = isReadOnly;
            this.hasInitialValue = false;
        }

        public QS4Property(String name, String description, ResourceObjectNode.oType? type, bool isReadOnly, Attribute[] attr) {
            this.name = name;
            this.description = description;
            this.type = type;
            this.isReadOnly = isReadOnly;
            this.hasInitialValue = true;
            this.attr= attr;
        }

        /// <summary>
        /// Whatever object is passed as ival is what InitialValue later returns.
        /// </summary>
        public QS4Property(String name, String description, ResourceObjectNode.oType? type, bool isReadOnly, object ival) {
            this.name = name;
            this.description = description;
            this.type = type;
            this.isReadOnly = isReadOnly;
            this.hasInitialValue = true;
            this.initialValue = ival;
        }

        /// <summary>
        /// Named-argument form: a property given no DefaultValue starts at 0.
        /// </summary>
        public QS4Property(String name, String description, ResourceObjectNode.oType? type, bool IsReadOnly, object DefaultValue = null, Attribute[] Attributes = null) {
            this.name = name;
            this.description = description;
            this.type = type;
            this.isReadOnly = IsReadOnly;
            this.hasInitialValue = DefaultValue != null;
            this.initialValue = DefaultValue;
            // A null Attributes keeps the empty array from the field initialiser, so HasAttribute
            // never walks a null array.
            if (Attributes != null)
                this.attr = Attributes;
        }

        private readonly bool hasInitialValue;
        private readonly object initialValue;
        /// <summary>
        /// Returns a boxed int 0 when no initial value was given, whatever the property's declared
        /// type.
        /// </summary>
        public object InitialValue {
            get {
                if (this.hasInitialValue)
                    return this.initialValue;
                else
                    return 0;
            }
        }

        private readonly Attribute[] attr = new Attribute[0];

        /// <summary>
        /// A linear search using Attribute.Equals, which compares attribute type and field values.
        /// So a new ReadOnlyAttribute(true) matches a stored ReadOnlyAttribute(true), and with no
        /// attributes the result is always false.
        /// </summary>
        public bool HasAttribute(Attribute a) {
            foreach (Attribute myattr in attr) {
                if (a.Equals(myattr)) {
                    return true;
                }
            }
            return false;
        }
    }
}
