/*
 * Pairs a type name string with an arbitrary object, both set once by the two-argument constructor
 * and read back through Type and Data; the parameterless constructor leaves both null and nothing
 * can change them afterwards.
 */
using System;

namespace QuickBuilder
{
    class QBReportHL
    {
        [NonSerialized]
        string HLtype;

        [NonSerialized]
        object HLobject;

        public QBReportHL()
        {
        }

        public QBReportHL(string HLtype, object HLobject)
            : this()
        {
            this.HLtype = HLtype;
            this.HLobject = HLobject;
        }

        /// <summary>
        /// Associated TypeName
        /// </summary>
        public string Type
        {
            get
            {
                return HLtype;
            }
        }

        /// <summary>
        /// Associated object
        /// </summary>
        public object Data
        {
            get
            {
                return HLobject;
            }
        }
    }
}
