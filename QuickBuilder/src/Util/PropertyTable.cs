/*
 * Backs a PropertyBag with a hashtable keyed by property name, so values stored through the
 * indexer are the ones the bag's get and set events read and write.
 */
namespace Util
{
    using System.Collections;
    using System.Drawing.Design;
    using System.Windows.Forms.Design;

    public class PropertyTable : PropertyBag
    {
        private Hashtable propValues;

        public PropertyTable()
        {
            propValues = new Hashtable();
        }

        public object this[string key]
        {
            get { return this.propValues[key]; }
            set { this.propValues[key] = value; }
        }

        protected override void OnGetValue(PropertySpecEventArgs e)
        {
            // A name that was never set yields null from the hashtable.
            e.Value = this.propValues[e.Property.Name];
            base.OnGetValue(e);
        }

        protected override void OnSetValue(PropertySpecEventArgs e)
        {
            this.propValues[e.Property.Name] = e.Value;
            base.OnSetValue(e);
        }
    }
}
