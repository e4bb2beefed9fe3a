/*
 * Holds the instance state of the QS4Translate translator. It has 256-slot per-channel scale,
 * offset and setting tables for analog inputs and outputs, per-event lists of slave reads and
 * writes, and eight TxPDO and eight RxPDO lists. It also keeps step-start entries and two
 * comparers that sort register description strings by a numeric key. A single shared Translator
 * instance is created when the class loads. debugDumpIPO walks the compiled blocks of an IPO.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows.Forms;

using Northwoods.Go;

//Using Statements

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Columns;

using QuickBuilder;
using QuickBuilder.Util;
using QuickBuilder.ProjectResources;
using QuickBuilder.Project;
using QuickBuilder.QS;
using QuickBuilder.SFC;

using ActiproSoftware.SyntaxEditor;



namespace QuickBuilder.QS
{
	/// <summary>
	/// Summary description for QS4Translate.
	/// </summary>
	public partial class QS4Translate
	{
		private ArrayList currentLineArray = new ArrayList();
		private int MAX_EVENTS = 96;

		/// <summary>
		/// Each channel table is indexed from 0 to 255, and a larger index throws
		/// IndexOutOfRangeException.
		/// </summary>
		private double[] aiScale = new double [256];
		private double[] aiOffset = new double[256];
		private int[] aiCT = new int[256];
		private int[] aiRS = new int[256];
		private int[] aiEtherCAT = new int[256];

		private double[] aoScale = new double[256];
		private double[] aoOffset = new double[256];
		private int[] aoCM = new int[256];
		private int[] aoEtherCAT = new int[256];

		// for each event
		private ArrayList e_slave_read_DIN = new ArrayList();
		private ArrayList e_slave_read_DOUT = new ArrayList();
		private ArrayList e_slave_read_AIN = new ArrayList();
		private ArrayList e_slave_read_AOUT = new ArrayList();
		private ArrayList e_slave_read_REG_INT = new ArrayList();
		private ArrayList e_slave_read_REG_FLOAT = new ArrayList();
		private ArrayList e_slave_read_REG_DOUBLE = new ArrayList();

		private ArrayList _e_slave_mapping_R  = new ArrayList();
		private ArrayList _e_slave_mapping_W  = new ArrayList();

		/// <summary>
		/// All eight lists exist from the start, so any index from 0 to 7 can be added to without a
		/// null check.
		/// </summary>
		private ArrayList[] _e_slave_TxPDO = new ArrayList[8]{ new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList(), 
			new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList()};
		private ArrayList[] _e_slave_RxPDO = new ArrayList[8]{ new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList(), 
			new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList()};

		private ArrayList e_slave_write_DOUT = new ArrayList();
		private ArrayList e_slave_write_AOUT = new ArrayList();
		private ArrayList e_slave_write_REG_INT = new ArrayList();
		private ArrayList e_slave_write_REG_FLOAT = new ArrayList();
		private ArrayList e_slave_write_REG_DOUBLE = new ArrayList();
		private bool firstLine = true ;


        /// <summary>
        /// The fields have no accessors, so an entry only records its values at construction, for
        /// storage in stepStartEntries.
        /// </summary>
        private class stepEntry
        {
            string name;
            int atableOffset;
            int id;

            public stepEntry(string name, int aCount, int id)
            {
                this.name = name;
                this.atableOffset = aCount;
                this.id = id;
            }
        }
        private ArrayList stepStartEntries = new ArrayList();

       public class sortRegs : IComparer
        {
            public sortRegs() { }
            /// <summary>
            /// Orders comma-separated strings by their sixth field read as an integer. For example,
            /// a string ending ",7" sorts before one ending ",12".
            /// </summary>
            public int Compare(Object x, Object y)
            {
                string[] x1 = ((string)x).Split(',');
                string[] x2 = ((string)y).Split(',');

                // A string with fewer than six fields throws IndexOutOfRangeException, and a
                // non-numeric sixth field throws FormatException.
                int i1 = System.Convert.ToInt32(x1[5].Trim());
                int i2 = System.Convert.ToInt32(x2[5].Trim());

                if (i1 < i2) return -1;
                else if (i1 > i2) return 1;
                else return 0;
            }
        }
        public class xml_sortRegs : IComparer
        {
            public xml_sortRegs() { }
            /// <summary>
            /// Orders XML fragments by the integer that directly follows the first
            /// "&lt;SubIndex&gt;". A fragment without the tag, or without digits after it, compares
            /// as equal to the other fragment.
            /// </summary>
            public int Compare(Object x, Object y)
            {

                int pos1;
                int pos2;
                pos1 = ((string)x).IndexOf("<SubIndex>");
                if (pos1 == -1)
                    return (0);

                pos2 = ((string)y).IndexOf("<SubIndex>");
                if (pos2 == -1)
                    return (0);

                // The offset of 10 is the length of "<SubIndex>", so the substring starts at the
                // value. For "<SubIndex>12</SubIndex>" it starts at "12</SubIndex>".
                string a1 = ((string)x).Substring(pos1 + 10);
                string a2 = ((string)y).Substring(pos2 + 10);
                string x1 = "";
                string x2 = "";

                // Collects digits up to the first non-digit, which yields "12" in that example.
                for (int i = 0; i < a1.Length; i++)
                {
                    char ch = a1[i];

                    if (!char.IsDigit(ch))
                        break;
                    x1 = x1 + ch;
                }
                if (x1.Length > 0)
                    pos1 = int.Parse(x1);
                else
                    return (0);

                for (int i = 0; i < a2.Length; i++)
                {
                    char ch = a2[i];

                    if (!char.IsDigit(ch))
                        break;
                    x2 = x2 + ch;
                }
                if (x2.Length > 0)
                    pos2 = int.Parse(x2);
                else
                    return (0);

                if (pos1 < pos2) return -1;
                else if (pos1 > pos2) return 1;
                else return 0;

            }
        }



		private bool keep_QS2_files = true;
		private string C_Optimization = "";


		public  QS4Translate()
		{
			// Instantiate new Translator
		}

		/// <summary>
		/// Created once when the class loads and shared by every caller that uses
		/// QS4Translate.Translator.
		/// </summary>
		public static QS4Translate Translator=new QS4Translate();


        internal static void debugDumpIPO(QuickBuilder.Project.ControllerNode controller, QuickBuilder.ProjectResources.IPO ipo)
		{
			foreach (KeyValuePair<string, List<QMQCStatement>> ips in ipo.compiledSBs)
			{
				// Restarts at zero for each compiled block and adds SizeInBytes for every MOP in
				// that block's statements.
				int size = 0;
				foreach (QMQCStatement qx in ips.Value)
				{
					QMOP q = qx.ilist;
					foreach (MOP m in q.ilist)
					{
						size += m.SizeInBytes;
					}	
				}
			}
			return;

		}
			
	}
}
