/*
 * Defines a resource node type derived from IPO that reports a fixed type code, icon index and
 * type name. It accepts only SFCCSB blocks, hides no properties or names, and lists two QV
 * variable names. The constructor sets the node image from IconIndex.
 */
using Northwoods.Go;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

using Infragistics.Win.UltraWinTree;

using C1.C1Preview;
using QuickBuilder;
using QuickBuilder.QS;
using QuickBuilder.SFC;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.Util;

namespace QuickBuilder.ProjectResources
{
	/// <summary>
    /// Summary description for Module.
	/// </summary>
	public class IPM: IPO
    {
		//This is needed for derived class constructors

        public IPM() { Override.NodeAppearance.Image = IconIndex; }
		
		public override int IPOType
		{
			get { return 65536; }
		}

		public override bool isLegalSB(QuickBuilder.SFC.SFCSB sb)
		{
			// Compares exact types, so a subclass of SFCCSB is rejected, unlike an `is` test.
			return (sb.GetType().Equals(typeof(QuickBuilder.SFC.SFCCSB)));
		}
		
		/// <summary>
		/// Static, so one empty array is shared by every IPM; empty means no property is hidden.
		/// </summary>
		internal static ResourceObjectProperties[] _HiddenProperties = new ResourceObjectProperties[] { };
		public override ResourceObjectProperties[] HiddenProperties
		{
			get { return _HiddenProperties; }
		}
		
		internal static List<string> _HiddenNames = new List<string>(new string[]{});
		public override List<string> HiddenNames
		{
			get { return _HiddenNames; }
		}

        /// <summary>
        /// One static list is shared by all instances, so a change made through QVVars affects
        /// every IPM.
        /// </summary>
        internal static List<string> _QVVars = new List<string>(new string[] { "dins", "douts" });
        public override List<string> QVVars
        {
            get { return _QVVars; }
        }

		public override int IconIndex
		{
			get { return 73; }
		}
		
		public override string TypeName
		{
            get { return "IPM"; }
		}
	}
}
