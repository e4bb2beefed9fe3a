/*
 * Holds the report printing options shown in a property grid, grouped by their Category attributes
 * into SFC, Code, Cross-Reference and Notes sections. Each property reads and writes a private
 * field that carries its starting value. Only ScaleSFC filters its input, and it calls back into
 * the project when it accepts a value. ReportFields and AuxFields turn the cross-reference
 * grouping, sorting and extra-field properties into fixed drop-down lists.
 */
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using QuickBuilder.Util;
using QuickBuilder.Project;

namespace QuickBuilder.Configuration
{
	public class ReportConfiguration : ConfigGridItem
	{
		#region Member Variables

		/// <summary>
		/// Shrink SFC diagrams print job to fit on page
		/// </summary>
		private bool shrinkSFCDiagrams = false;

		private bool printSFCDiagrams = true;
		/// <summary>
		/// Scale factor starts at 1, and the ScaleSFC setter keeps it above zero.
		/// </summary>
		private double scaleSFC = 1;
		
		private bool code = true;
		private Font codeFont = new Font("Courier New", 8);
		private bool codeIcons = false;

		private bool resourceXREF = true;
		/// <summary>
		/// The group defaults are entries of the ReportFields list, so the grid's exclusive
		/// drop-down offers them as valid choices.
		/// </summary>
		private string group1 = "controller";
		private string group2 = "module";
		private string sort1 = "";
		private string sort2 = "";
		/// <summary>
		/// Starting value equals the first entry of AuxFields; the escaped quotes are part of the
		/// text, so the string holds dtype+" "+assignment.
		/// </summary>
		private string aux = "dtype+\" \"+assignment";
		private bool showXREFCode = false;

		private bool printNotes;
		/// <summary>
		/// Limits how many notes print when PrintNotes is on; PrintNotes has no initializer and so
		/// starts false.
		/// </summary>
		private int printNotesDepth = 50;

		#endregion
		#region Constructors
		public ReportConfiguration() : base("Configuration") {
		}

		#endregion
		#region ConfigItem Interface	
		/// <summary>
		/// The icon for the a configuration option
		/// </summary>
		/// <returns></returns>
		public override Image getIconImage() {
			// A new ResourceManager is built on each call to look up the image named "tables" in
			// the executing assembly's resources; GetObject returns null for an absent name, and
			// the cast passes that null on.
			ResourceManager resources = new ResourceManager("QuickBuilder.Properties.Resources", Assembly.GetExecutingAssembly());
			return (Image)resources.GetObject("tables");
		}

		#endregion
		#region  Configuration

		/// <summary>
		/// Print SFC Diagrams as part of the print job
		/// </summary>
		[Category("SFC"), DisplayName("Print SFC Diagrams"), Description("Print SFC diagrams")]
		public bool PrintSFCDiagrams { get { return printSFCDiagrams; } set { printSFCDiagrams = value; } }
		
		/// <summary>
		/// Shrink SFC diagrams print job to fit on page
		/// </summary>
		[Category("SFC"), DisplayName("Shrink SFC Diagrams"), Description("Shrink SFC diagrams to fit to page")]
		public bool ShrinkSFCDiagrams { get { return shrinkSFCDiagrams; } set { shrinkSFCDiagrams = value; } }
        /// <summary>
        /// Values of zero or less are dropped, and the old scale is kept. Any accepted value, even
        /// a repeat, calls NotifyPageSettingsChange. For example, setting 0.5 stores it and
        /// notifies, and then setting -1 leaves 0.5 with no call.
        /// </summary>
        [Category("SFC"), DisplayName("SFC Diagram Scale Factor"), Description("SFC Diagram print scale-factor")]
        public double ScaleSFC { get { return scaleSFC; } set { if (value > 0) { scaleSFC = value; QBProject.Instance.NotifyPageSettingsChange(); } } }

		[Category("Code"), DisplayName("SFC Step Source Code"), Description("Print the source code for each step in each SFC diagram")]
		public bool Code { get { return code; } set {code = value;} } 
		/// <summary>
		/// Font used in the Source Code printout
		/// </summary>
		[Category("Code"), DisplayName("Font"), Description("Font used to print the Source Code")]
		public Font CodeFont { get { return codeFont; } set { codeFont = value; } }

		[Category("Code"), DisplayName("Code Icons"), Description("Show SFC diagram icons when printing the Source Code")]
		public bool CodeIcons { get { return codeIcons; } set { codeIcons = value; } }
		
		[Category("Cross-Reference"), DisplayName("Cross-reference"), Description("Print the cross-reference report")]
		public bool ResourceXREF { get { return resourceXREF; } set { resourceXREF = value; } }
		/// <summary>
		/// ReportFields limits the choice in the grid to its fixed list, but the setter itself
		/// stores any string.
		/// </summary>
		[TypeConverter(typeof(ReportFields)), Category("Cross-Reference"), DisplayName("Group By (1)"), Description("Group first by")]
		public string Group1 { get { return group1; } set { group1 = value; } }

		[TypeConverter(typeof(ReportFields)), Category("Cross-Reference"), DisplayName("Group By (2)"), Description("Group second by")]
		public string Group2 { get { return group2; } set { group2 = value; } }
		[TypeConverter(typeof(ReportFields)), Category("Cross-Reference"), DisplayName("Sort By (1)"), Description("Sort first by")]
		public string Sort1 { get { return sort1; } set { sort1 = value; } }
		[TypeConverter(typeof(ReportFields)), Category("Cross-Reference"), DisplayName("Sort By (2)"), Description("Sort second by")]
		public string Sort2 { get { return sort2; } set { sort2 = value; } }
		/// <summary>
		/// Show the code fragements
		/// </summary>
		[Category("Cross-Reference"), DisplayName("Show Code"), Description("Show cross-reference report code fragements")]
		public bool ShowXREFCode { get { return showXREFCode; } set { showXREFCode = value; } }
		/// <summary>
		/// AuxFields offers combined expressions as well as single fields; like ReportFields, it
		/// limits grid entry, not assignment from code.
		/// </summary>
		[TypeConverter(typeof(AuxFields)), Category("Cross-Reference"), DisplayName("Additional field"), Description("Additional field(s) to display")]
		public string Aux { get { return aux; } set { aux = value; } }
		
		/// <summary>
		/// Print project notes on report
		/// </summary>
		[Category("Notes"), DisplayName("Print Project Notes"), Description("Print Project Notes in report")]
		public bool PrintNotes { get { return printNotes; } set { printNotes = value; } }

		[Category("Notes"), DisplayName("Number of Notes to print"), Description("The number of Notes to print in the report")]
		public int PrintNotesDepth { get {return printNotesDepth; } set { printNotesDepth = value; } }
		#endregion
	}

	/// <summary>
	/// Supported returning true makes the grid show a drop-down, and Exclusive returning true
	/// rejects typed values that are not in the list.
	/// </summary>
	public class ReportFields : StringConverter {
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)	{
			return true; 
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			return new TypeConverter.StandardValuesCollection(new string[] {"", "controller", "module", "name", "type", "channel", "group"});
		}
	}
	/// <summary>
	/// Same drop-down behaviour as ReportFields, with its own list.
	/// </summary>
	public class AuxFields : StringConverter {
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)	{
			return true; 
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			return new TypeConverter.StandardValuesCollection(new string[] {"dtype+\" \"+assignment", "controller+\".\"+module", "controller", "module", "name", "type", "channel", "group"});
		}
	}

}
