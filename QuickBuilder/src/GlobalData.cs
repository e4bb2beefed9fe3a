/*
 * Holds process-wide static tables and query helpers over them: a resource table searched through
 * DataView filters, and two variable tables whose rows are cached per resource type. Callers must
 * assign restbl, QMvartbl and QCvartbl before any lookup, because every helper reads them
 * directly. Name lookups by vname always go to QMvartbl, with the name escaped before it enters a
 * filter string. Group names are derived from the cached rows for a type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace QuickBuilder
{
    public class GlobalData
    {
        public static DS_ResTbl.restblDataTable restbl;
        /// <summary>
        /// Builds a filter such as "[id] = 5" over current rows only and returns the first match
        /// under the given sort order. It expects at least one match, since indexing an empty view
        /// throws.
        /// </summary>
        public static DS_ResTbl.restblRow getRowbyID(int id, String order)
        {
            DataView foundRows = new DataView(GlobalData.restbl, "[id] = " + id, order, DataViewRowState.CurrentRows);            
            return (DS_ResTbl.restblRow)foundRows[0].Row;
        }
        public static DS_ResTbl.restblRow[] getRowsbyFilter( String filter, String order)
        {
            DataView foundRows = new DataView(GlobalData.restbl, filter, order, DataViewRowState.CurrentRows);
            DS_ResTbl.restblRow[] retRows = new DS_ResTbl.restblRow[foundRows.Count];
            for (int i = 0; i < foundRows.Count; i++)
            {
                retRows[i] = (DS_ResTbl.restblRow)foundRows[i].Row;
            }
            return retRows;
        }
        public static DS_QMVar.vtableDataTable QMvartbl;
        public static DS_QCVar.vtableDataTable QCvartbl;
        /// <summary>
        /// Caches the vnum-sorted rows of QMvartbl. It is filled on the first request for an axis
        /// type and reused afterwards, so later table changes are not picked up here.
        /// </summary>
        private static DataRow[] QMrows = null;

        private static DataRow[] QCrows = null;
        
        public static DataRow[] getRowsForType(Type t)
        {
            // Axis and ECAT_Axis share the QMvartbl cache, IPM uses the QCvartbl cache, and any
            // other type yields null. The empty filter selects every row.
            if(t.Equals(typeof(ProjectResources.Axis)))
            {
                if(QMrows == null)
                {
                    QMrows = GlobalData.QMvartbl.Select("", "vnum");
                }
                return QMrows;
            }
            if(t.Equals(typeof(ProjectResources.ECAT_Axis)))
            {
                if(QMrows == null)
                {
                    QMrows = GlobalData.QMvartbl.Select("", "vnum");
                }
                return QMrows;
            }
            else if(t.Equals(typeof(ProjectResources.IPM)))
            {
                if(QCrows == null)
                {
                    QCrows = GlobalData.QCvartbl.Select("", "vnum");
                }
                return QCrows;
            }
            else
                return null;
        }
        
        public static int getIndexForVname(String name)
        {
            // Returns -1 when nothing matches. With several matches the loop keeps the last one,
            // which under the vnum sort is the highest vnum.
            int ret = -1;
            DataRow[] vrows = GlobalData.QMvartbl.Select("vname = '" + EscapeFilterValue(name) + "'", "vnum");
            if(vrows == null)
                return ret;
            foreach(DataRow d in vrows)
            {
                ret = (int)d["vnum"];
            }
            return ret;
        }

        public static DataRow getRowForVname(String name)
        {
            DataRow[] vrows = GlobalData.QMvartbl.Select("vname = '" + EscapeFilterValue(name) + "'", "vnum");
            if (vrows == null)
                return null;
            // The filter comparison follows the table's case setting, so this exact Equals check
            // returns only the first row whose vname matches name character for character.
            foreach (DataRow d in vrows)
            {
                string nname = (string)d["vname"];
                if (name.Equals(nname))
                    return d;
            }
            return null;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside its quoted filter literal; for example,
        /// a'b becomes a''b. A null value is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(String value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        public static string[] getGroupsForType(Type t)
        {
            List<String> cats = new List<String>();
            DataRow[] q = getRowsForType(t);
            foreach(DataRow d in q)
            {
                // Group names are collected without repeats in first-seen order, then sorted, so
                // the result is alphabetical.
                String s = Convert.ToString(d["group"]);
                if ( !cats.Contains(s) )
                    cats.Add(s);
            }
            cats.Sort();
            return cats.ToArray();
        }
    }
}
