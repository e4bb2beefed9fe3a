/*
 * Builds both tables and their relation in code rather than from a schema. Each table tells
 * DataTable its row class through GetRowType and NewRowFromBuilder, so NewRow returns
 * ResourceTableRow or PropertyTableRow, and the Add helpers cast it and fill every column by
 * position. The row classes expose typed getters over the untyped column values.
 */
using System;
using System.Collections;
using System.Data;

/// <summary>
/// The watch window's data: one ResourceTable row per watched resource and, for a QS4 object or an
/// IPO, one PropertyTable row per property, linked to it by GUID through the relation
/// ResourceTable_PropertyTable (the grid's detail level).
/// </summary>
public class DebugWatch : DataSet
{
    public DebugWatch()
    {
        DataSetName = "DebugWatch";
        ResourceTableDataTable resources = new ResourceTableDataTable();
        PropertyTableDataTable properties = new PropertyTableDataTable();
        Tables.Add(resources);
        Tables.Add(properties);
        // Relations.Add also creates a unique constraint on ResourceTable.GUID and a foreign key
        // on PropertyTable.GUID. As a result, adding a second resource with the same GUID, or a
        // property whose GUID no resource has, throws. Removing a resource row deletes its
        // property rows, because the key's delete rule is Cascade.
        Relations.Add("ResourceTable_PropertyTable", resources.Columns["GUID"], properties.Columns["GUID"]);
    }

    public class ResourceTableDataTable : DataTable, IEnumerable
    {
        public ResourceTableDataTable()
        {
            TableName = "ResourceTable";
            // The column order is fixed, because AddResourceTableRow fills the columns by
            // position.
            Columns.Add("Resource", typeof(string));
            Columns.Add("Controller", typeof(string));
            Columns.Add("GUID", typeof(string));
            // The value columns have type object, so they accept a value of any type.
            Columns.Add("Value", typeof(object));
            Columns.Add("NewValue", typeof(object));
            Columns.Add("Type", typeof(string));
        }

        public ResourceTableRow this[int index]
        {
            // The cast holds because NewRowFromBuilder creates every row of this table as a
            // ResourceTableRow.
            get { return (ResourceTableRow)Rows[index]; }
        }

        public ResourceTableRow AddResourceTableRow(string resource, string controller, string guid, object value, object newValue, string type)
        {
            ResourceTableRow row = (ResourceTableRow)NewRow();
            // Sets all six columns at once in column order. The row joins the table only with
            // Rows.Add.
            row.ItemArray = new object[] { resource, controller, guid, value, newValue, type };
            Rows.Add(row);
            return row;
        }

        public void RemoveResourceTableRow(ResourceTableRow row)
        {
            Rows.Remove(row);
        }

        protected override Type GetRowType()
        {
            return typeof(ResourceTableRow);
        }

        /// <summary>
        /// DataTable calls this whenever it makes a row, which is how NewRow returns the typed
        /// class.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ResourceTableRow(builder);
        }

        public IEnumerator GetEnumerator()
        {
            // foreach over the table yields its rows as object, each a ResourceTableRow.
            return Rows.GetEnumerator();
        }
    }

    public class ResourceTableRow : DataRow
    {
        internal ResourceTableRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string GUID
        {
            get { return (string)this["GUID"]; }
        }

        public object Value
        {
            get { return this["Value"]; }
        }

        public object NewValue
        {
            get { return this["NewValue"]; }
            // Only NewValue has a setter here; the other columns can still be set by name through
            // the indexer.
            set { this["NewValue"] = value; }
        }
    }

    public class PropertyTableDataTable : DataTable, IEnumerable
    {
        public PropertyTableDataTable()
        {
            TableName = "PropertyTable";
            Columns.Add("GUID", typeof(string));
            Columns.Add("Name", typeof(string));
            Columns.Add("Value", typeof(object));
            Columns.Add("NewValue", typeof(object));
            Columns.Add("Type", typeof(string));
            // ObjIndex, ObjOffset and ReadOnly have fixed types, so their getters unbox the stored
            // value directly.
            Columns.Add("ObjIndex", typeof(int));
            Columns.Add("ObjOffset", typeof(int));
            Columns.Add("ReadOnly", typeof(bool));
        }

        /// <summary>
        /// A property row of parent; objIndex and objOffset address the property on the
        /// controller, type is its value type.
        /// </summary>
        public PropertyTableRow AddPropertyTableRow(ResourceTableRow parent, string name, object value, object newValue, string type, int objIndex, int objOffset, bool readOnly)
        {
            PropertyTableRow row = (PropertyTableRow)NewRow();
            // parent.GUID is copied in so the relation links this row to its resource. A GUID that
            // no ResourceTable row has makes Rows.Add throw.
            row.ItemArray = new object[] { parent.GUID, name, value, newValue, type, objIndex, objOffset, readOnly };
            Rows.Add(row);
            return row;
        }

        public void RemovePropertyTableRow(PropertyTableRow row)
        {
            Rows.Remove(row);
        }

        protected override Type GetRowType()
        {
            return typeof(PropertyTableRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            // Makes NewRow in AddPropertyTableRow return a PropertyTableRow.
            return new PropertyTableRow(builder);
        }

        public IEnumerator GetEnumerator()
        {
            return Rows.GetEnumerator();
        }
    }

    public class PropertyTableRow : DataRow
    {
        internal PropertyTableRow(DataRowBuilder builder) : base(builder)
        {
        }

        public string GUID
        {
            get { return (string)this["GUID"]; }
        }

        public string Type
        {
            // Returns the value-type name stored when the row was added.
            get { return (string)this["Type"]; }
        }

        public int ObjIndex
        {
            // Unboxes the int stored in ObjIndex, which is the address of the property on the
            // controller together with ObjOffset.
            get { return (int)this["ObjIndex"]; }
        }

        public int ObjOffset
        {
            get { return (int)this["ObjOffset"]; }
        }

        public bool ReadOnly
        {
            get { return (bool)this["ReadOnly"]; }
        }
    }
}
