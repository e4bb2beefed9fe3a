using System.Data;

namespace QuickBuilder
{
    /// <summary>
    /// The catalogue's axis variables (table vtableQM): one row per variable an axis has on the
    /// controller, with its number, name, group, access and whether and how it shows in the grid.
    /// </summary>
    public class DS_QMVar : DataSet
    {
        private readonly vtableDataTable table = new vtableDataTable();

        public DS_QMVar()
        {
            DataSetName = GetType().Name;
            Tables.Add(table);
        }

        public vtableDataTable vtable
        {
            get { return table; }
        }

        public class vtableDataTable : DataTable
        {
            public vtableDataTable() : base("vtable")
            {
                Columns.Add("vnum", typeof(int));
                Columns.Add("vname", typeof(string));
                Columns.Add("descr", typeof(string));
                Columns.Add("group", typeof(string));
                Columns.Add("showpw", typeof(bool));
                Columns.Add("defval", typeof(double));
                Columns.Add("vacc", typeof(string));
                Columns.Add("vtype", typeof(string));
            }
        }
    }

    /// <summary>
    /// The catalogue's IPM variables (table vtableQC), in the same shape as DS_QMVar.
    /// </summary>
    public class DS_QCVar : DS_QMVar
    {
    }

    /// <summary>
    /// The main form's project data set; nothing is stored in it.
    /// </summary>
    public class DS_Project : DataSet
    {
    }
}
