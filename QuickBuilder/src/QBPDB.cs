using System.Collections;
using System.Data;
using C1.C1Report;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;

namespace QuickBuilder
{
    /// <summary>
    /// The project's resources as tables for the cross-reference report. projds holds
    /// "project" (one row: name), "resources" (id, controller, module, name, type, channel, group,
    /// dtype, assignment, description, refs, image: the icon index in the main form's resource
    /// images) for every named resource object, and "xref" (id, page, object, code) for every step
    /// that uses one, related to "resources" on id by "resources_xref". A report definition picks
    /// its table by its record source.
    /// </summary>
    public class QBPDB
    {
        public DataSet projds = new DataSet("QBPDB");

        public QBPDB()
        {
            DataTable t = projds.Tables.Add("project");
            t.Columns.Add("name");
            t = projds.Tables.Add("resources");
            t.Columns.Add("id", typeof(int));
            foreach (string c in new string[] { "controller", "module", "name", "type", "channel", "group", "dtype", "assignment", "description" })
                t.Columns.Add(c);
            t.Columns.Add("refs", typeof(int));
            t.Columns.Add("image", typeof(int));
            t = projds.Tables.Add("xref");
            t.Columns.Add("id", typeof(int));
            t.Columns.Add("page");
            t.Columns.Add("object");
            t.Columns.Add("code");
            projds.Relations.Add("resources_xref", projds.Tables["resources"].Columns["id"], t.Columns["id"]);
            build();
        }

        /// <summary>
        /// Fills the tables again from the current project.
        /// </summary>
        public void build()
        {
            projds.Clear();
            QBProject p = QBProject.Instance;
            projds.Tables["project"].Rows.Add(new object[] { p.ProjectName });
            ArrayList nodes = new ArrayList(p.Controllers.ResObjCollection);
            nodes.AddRange(p.UnassignedResources.ResObjCollection);
            int id = 0;
            foreach (ResourceObjectNode n in nodes)
            {
                if (!n.IsNamed)
                    continue;
                id++;
                projds.Tables["resources"].Rows.Add(id, n.ControllerName, n.ModuleName, n.FriendlyName, n.TypeName, n.LogicalName, n.Group,
                    n.TypeAndStorageAsString, n.QS2RegisterNumber, n.Description, n.References.Count, n.IconIndex);
                foreach (object o in n.References.Keys)
                {
                    SFCBase s = o as SFCBase;
                    if (s != null)
                        projds.Tables["xref"].Rows.Add(id, s.Page == null ? "" : s.Page.Text, s.FullName, s.getCodeAsText(false));
                }
            }
        }

        /// <summary>
        /// Gives report, and every subreport in it, the table its record source names ("project"
        /// when it names none).
        /// </summary>
        public void ConnectDataSetToReport(C1Report report)
        {
            string source = report.DataSource.RecordSource;
            DataTable t = string.IsNullOrEmpty(source) ? null : projds.Tables[source];
            report.DataSource.Recordset = t ?? projds.Tables["project"];
            foreach (Field f in report.Fields)
            {
                if (f.Subreport != null)
                    ConnectDataSetToReport(f.Subreport);
            }
        }
    }
}
