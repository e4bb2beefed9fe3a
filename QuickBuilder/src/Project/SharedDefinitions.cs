/*
 * Collects the shared contracts and small value types that link project nodes, diagram documents,
 * find results, debug windows and the script parser. The Go-based interfaces describe diagram
 * objects, links and groups that serialize themselves as XML, and documents that create objects by
 * name and hand out IDs. The enums hold fixed choices for resources and licensing. QSUnion lets
 * the same bytes be read as different numeric types.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActiproSoftware.SyntaxEditor;
using LorriRio;
using CTCThreadLib.Threading;
using CTExceptionProcessing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using Infragistics.Win.UltraWinTree;
using Northwoods.Go;
using Northwoods.Go.Layout;
using QuickBuilder.Project;
using QuickBuilder.ProjectResources;
using QuickBuilder.SFC;
using QuickBuilder.QS;
using QuickBuilder.Util;
using TXTextControl;
using System.Net.NetworkInformation;

#endregion

namespace QuickBuilder.Project
{
	/// <summary>
	/// Implemented by project nodes that own a diagram document and prepare its view for a project.
	/// </summary>
	public interface IGoDocumentNode
	{
		void initView(QBProject project);
		IVDocument getDocument();
	}

	/// <summary>
	/// Contract for nodes that can be copied to a path and may be opened after copying.
	/// </summary>
	public interface ICopyableNode
	{
		bool isOpenable();
		void doCopy(string path, bool open);
	}

	/// <summary>
	/// canDelete lets callers check a node before calling doDelete.
	/// </summary>
	public interface IDeletableNode
	{
		bool canDelete();
		void doDelete();
	}

	/// <summary>
	/// Exposes three TFE arrays: events, tasks and functions.
	/// </summary>
	public interface ITFEManager
	{
		QuickBuilder.SFC.TFE[] Events { get; }
		QuickBuilder.SFC.TFE[] Tasks { get; }
		QuickBuilder.SFC.TFE[] Functions { get; }
	}
}

namespace QuickBuilder
{
	/// <summary>
	/// A diagram object that is both a Go node and XML-serializable, with four named ports, an
	/// editable code document, parse results and a parent TFE.
	/// </summary>
	public interface IVObject : IXmlSerializable, Northwoods.Go.IGoNode, IGoGraphPart
	{
		string ID { get; set; }
		bool Named { get; }
		List<C1.C1Preview.RenderObject> generateRenderObjects (C1.C1Preview.C1PrintDocument doc, List<string> options,
		                                                       C1.C1Preview.OutlineNode parentON);
		Northwoods.Go.GoPort myBottomPort ();
		Northwoods.Go.GoPort myTopPort ();
		Northwoods.Go.GoPort myLeftSidePort();
		Northwoods.Go.GoPort myRightSidePort();

		ActiproSoftware.SyntaxEditor.Document Code {get; set;}
		
		SFCPageNode Page { get; }
		QS4Parse ParseResults { get; }
		IVObject ParentTFE { get; set; }
		string GUID { get; set; }
		string ResILIconName { get; }
	}

	public interface IVLink : IXmlSerializable, Northwoods.Go.IGoLink, IGoGraphPart
	{
		/// <summary>
		/// Called after loading so links can be connected to the objects of the given document.
		/// </summary>
		void fixUpLinks(IVDocument doc);
	}

	public interface IVGroup : IVObject, IXmlSerializable, Northwoods.Go.IGoNode, Northwoods.Go.IGoGraphPart
	{
		/// <summary>
		/// Adds the group's member objects to a view, with fixUpLinks connecting its links after
		/// loading.
		/// </summary>
		void addObjects(QBView view, IVDocument doc);
		void fixUpLinks (IVDocument doc);
	}

	public interface IVDocument : IXmlSerializable
	{
		/// <summary>
		/// Type of link to create when none is specified, alongside createObjectDefault for
		/// objects.
		/// </summary>
		Type LinkDefault { get; }
		IVObject createObjectDefault ();
		IVObject createObjectByName (string name);
		void addObject (IVObject obj);
		GoDocument Document {get;}
		/// <summary>
		/// Source of the next ID for objects added to this document.
		/// </summary>
		string NextID { get; }
		bool IsSFC {get;}
		SFCPageNode Page {get; set;}
	}
}

namespace QuickBuilder.Project
{
	/// <summary>
	/// Contract for a debug window, which carries its Data and Settings as strings.
	/// </summary>
	public interface IDebugWindow
	{
		bool Visible { get; set; }
		string Data { get; set; }
		string Settings { get; set; }
		void updateTitle (string title);
		void Close ();
		void ShowWindow ();
	}
}

namespace QuickBuilder
{
	/// <summary>
	/// One hit from a search: it can add itself as a table row, respond to selection, replace its
	/// text and report its length; bump takes another result and a delta.
	/// </summary>
	public interface FindResult
	{
		void addToTable(DataTable table);
		void handleSelection ();
		void replace(string s);
		void bump(FindResult f, int delta);
		int getLength();
	}
}

namespace QuickBuilder.ProjectResources
{
	public enum XVarTypes
	{
		/// <summary>
		/// The @ prefix lets the keywords int and string be used as member names; ToString still
		/// gives "int" and "string".
		/// </summary>
		@int,
		float32,
		float64,
		@string
	}

	public enum accessTypes
	{
		variable,
		constant
	}
	
	public enum AnalogInputTemperatureEnum
	{
		/// <summary>
		/// NA is listed first, so it is the default value of this type.
		/// </summary>
		NA,
		Fahrenheit,
		Celsius,
		Kelvin
	}
	
	public enum AnalogInputThermocoupleEnum
	{
		NA,
		K,
		J,
		T,
		E,
		R,
		S
	}
}

namespace com.softwarekey.Client.Sample
{
	public enum LicenseTypes
	{
		Unlicensed,
		FullNonExpiring,
		/// <summary>
		/// Values run 0, 1, then 10; 2 to 9 have no name.
		/// </summary>
		TimeLimited = 10
	}
}

namespace QuickBuilder.QS
{
	public interface IParser
	{
		void SemErr(int pos, int errid, string msg);
		void Parse(string NTT);
		List<string> Vars { get;}
		List<string> SBs { get;}
		List<QMQCStatement> Statements { get;}
		SortedList<string,int> Labels { get; }
		int Addr { get;}
	}

	/// <summary>
	/// A parse diagnostic: position, error id, extra info and message text.
	/// </summary>
	public struct ParseError
	{
		public int pos;
		public int errid;
		public string info;
		public string message;
	}

	public interface ParserCallBack
	{
		void SyntaxError (ParseError p);
		void SemanticError (ParseError p);
		void Error (ParseError p);
		void Error (string message);
		/// <summary>
		/// Receives each parsed instruction by type name, and each variable reference with its
		/// position.
		/// </summary>
		void ProcessInst (string type, SData stmt);
		void ProcessVar (string cmref, string vref, int pos);
	}
	
	public enum QS4ErrorType
	{
		/// <summary>
		/// Severities rise in this order, with values 0, 1 and 2.
		/// </summary>
		informational,
		warning,
		error
	}
	
	/// <summary>
	/// With explicit layout the fields overlap: i1, c and b share the first bytes of d, and i2
	/// covers bytes 4 to 7, so writing d and reading i1 and i2 yields its two 4-byte halves.
	/// </summary>
	[StructLayout (LayoutKind.Explicit)]
	internal struct QSUnion
	{
		[FieldOffset (0)]
			public int i1;
		[FieldOffset (0)]
			public double d;
		[FieldOffset (0)]
			public char c;
		[FieldOffset (0)]
			public byte b;
		[FieldOffset (4)]
			public int i2;
	}
}
