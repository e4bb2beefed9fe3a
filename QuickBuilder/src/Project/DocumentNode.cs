/*
 * Represents a project tree node that is one of three document kinds: an inline text document, a
 * link to an outside file, or a report. Text documents and reports keep their content in data, and
 * links keep a path in fileReference. Setting the type or the download flag refreshes the node's
 * icon and styling through updateImage. Open acts on the kind: it shows a text editor, launches
 * the linked file, or shows a report. The node serializes as a pnode element whose children
 * ReadXml expects in exactly the order WriteXml writes them.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using LorriRio;
using CTExceptionProcessing;
using Infragistics.Win.UltraWinTree;
using QuickBuilder.Project;

#endregion

namespace QuickBuilder.Project
{
	public class DocumentNode :
		ProjectNode, IXmlSerializable
	{

		#region Member Variables

		/// <summary>
		/// Starts as doc, the first enum member, until a constructor or ReadXml sets it.
		/// </summary>
		private DocumentTypeEnum docType;
		private bool download;
		private string fileReference = "";
		/// <summary>
		/// The open text editor for this node, or null; kept so that Open reuses one window.
		/// </summary>
		private QBTextEd editor = null;
		private string data = "";

		#endregion

		#region Constructors

		public DocumentNode ()
		{
			init();
		}
		
		public DocumentNode (string text) : base (text)
		{
			init();
		}
		
		/// <summary>
		/// For a link the given text is the full path, so the node shows only the file name, for
		/// example "C:\docs\spec.pdf" shows as "spec.pdf", while the whole path goes to
		/// FileReference.
		/// </summary>
		public DocumentNode (string text, DocumentTypeEnum docType) : this(text)
		{
			this.DocumentType = docType;
			switch (docType) {
			case DocumentTypeEnum.doc:
				break;
			case DocumentTypeEnum.link:
				Text = Path.GetFileName(text);
				FileReference = text;
				updateImage();
				break;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Hides the editor rather than closing it, then drops the reference.
		/// </summary>
		public override void dispose ()
		{
			base.dispose ();
			if (editor != null)
				editor.Visible = false;
			editor = null;
		}
		
		#endregion

		#region IXmlSerializable Members

		/// <summary>
		/// The order is base elements, doctype, fileref, download, optional data, nodes. Existing
		/// children are cleared first so reading again does not duplicate them, and updateImage
		/// runs last because docType was set through the field and not the property.
		/// </summary>
		public override void ReadXml (XmlReader r)
		{
			r.Read();
			readBaseElements(r);
			docType = (DocumentNode.DocumentTypeEnum) Enum.Parse(typeof (DocumentNode.DocumentTypeEnum), r.ReadElementString("doctype"));
			FileReference = r.ReadElementString("fileref");
			download = bool.Parse(r.ReadElementString("download"));
			data = readData(r);
			this.Nodes.Clear();
			readNodes("nodes", r);
			r.ReadEndElement();
			updateImage();
		}

		/// <summary>
		/// The data element is optional; when the reader is not on it this returns an empty string
		/// and consumes nothing.
		/// </summary>
		public string readData (XmlReader r)
		{
			if (r.LocalName.Equals("data")) {
				return r.ReadElementString("data");
			}
			else
				return "";
		}
		
		public override void WriteXml (XmlWriter w)
		{
			w.WriteStartElement("pnode");
			w.WriteAttributeString("class", this.GetType().ToString());
			writeBaseElements(w);
			w.WriteElementString("doctype", docType.ToString());
			w.WriteElementString("fileref", FileReference);
			w.WriteElementString("download", download.ToString());
			writeData(w);
			// The nodes element is always written empty, so document nodes save no children.
			w.WriteStartElement("nodes");
			w.WriteEndElement();
			w.WriteEndElement();
		}

		public void writeData (XmlWriter w)
		{
			w.WriteElementString("data", data == null ? "" : data);
		}
		
		#endregion

		#region Private Methods

		private void init ()
		{
			Key = null;
			updateImage();
		}

		/// <summary>
		/// Doc and report get fixed image indexes. A link starts with index 14, which is replaced
		/// by the shell's small icon for the file when the file exists, and any failure in that
		/// lookup keeps index 14. Download nodes are drawn blue and bold.
		/// </summary>
		private void updateImage()
		{
			switch (docType) {
			case DocumentTypeEnum.doc:
				Override.NodeAppearance.Image = 12;
				break;
			case DocumentTypeEnum.link:
				Override.NodeAppearance.Image = 14;
				try {
					// These returns leave the whole method, so a link with no path also skips the
					// colour and bold settings at the end.
					if (FileReference == null)
						return;
					if (FileReference.Length == 0)
						return;
					FileInfo file = new FileInfo(FileReference);
					if (file.Exists) {
						SHFILEINFO shInfo = new SHFILEINFO();
						Win32.SHGetFileInfo (FileReference, 0, ref shInfo, 
						                     (uint) Marshal.SizeOf (shInfo), Win32.SHGFI_ICON |
						                     Win32.SHGFI_SMALLICON);
						Icon ico = Icon.FromHandle(shInfo.hIcon);
						Override.NodeAppearance.Image = ico.ToBitmap();
					}
				}
				catch (Exception) {}
				break;
			case DocumentTypeEnum.report:
				Override.NodeAppearance.Image = 13;
				break;
			}
			Override.NodeAppearance.ForeColor = Download ? Color.Blue : Color.Black;
			Override.NodeAppearance.FontData.Bold = Download ? Infragistics.Win.DefaultableBoolean.True :
				Infragistics.Win.DefaultableBoolean.False;
		}

		#endregion

		#region Public Properties
		
		public DocumentTypeEnum DocumentType
		{
			get {
				return docType;
			}
			set {
				docType = value;
				updateImage();
			}
		}
		
		public bool Download
		{
			get {
				return download;
			}
			set {
				// Only links take the flag; setting it on any other kind does nothing.
				if (docType == DocumentTypeEnum.link) {
					download = value;
					updateImage();
				}
			}
		}

		public bool CanRename
		{
			get {
				switch (docType) {
				case DocumentTypeEnum.doc:
				case DocumentTypeEnum.report:
					return true;
				case DocumentTypeEnum.link:
					return false;
				default:
					return false;
				}
			}
		}

		public bool CanDownload
		{
			get {
				switch (docType) {
				case DocumentTypeEnum.doc:
					return false;
				case DocumentTypeEnum.link:
					return true;
				default:
					return false;
				}
			}
		}

		public string DocumentTypeName
		{
			get {
				switch (docType) {
				case DocumentTypeEnum.doc:
					return "document";
				case DocumentTypeEnum.link:
					return "file reference";
				case DocumentTypeEnum.report:
					return "report";
				default:
					return "document";
				}
			}
		}

		public override string Text {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
				if (editor != null)
					editor.updateTitle();
			}
		}

		public override string ToolTipText
		{
			get {
				switch (docType) {
				case DocumentTypeEnum.doc:
					// The tooltip has up to three lines: the kind name, a download line when the
					// flag is set, then the node text (or the path for a link).
					return DocumentTypeName + Environment.NewLine + (Download ? "dowloadable" + Environment.NewLine : "") + Text;
				case DocumentTypeEnum.link:
					return DocumentTypeName + Environment.NewLine + (Download ? "dowloadable" + Environment.NewLine : "") + FileReference;
				case DocumentTypeEnum.report:
					return DocumentTypeName + Environment.NewLine + (Download ? "dowloadable" + Environment.NewLine : "") + Text;
				}
				// Reached only for a type value outside the three named kinds.
				return null;
			}
		}

		public string FileReference 
		{
			get {
				return fileReference;
			}
			set {
				fileReference = value;
			}
		}

		#endregion

		#region Public Methods

		public void Open ()
		{
			switch (docType) {
			case DocumentTypeEnum.doc:
				// A second Open brings back the existing editor, and the content in data is loaded
				// only when a new editor is made.
				if (editor != null)
					editor.Show(QBMain.MainForm);
				else {
					editor = new QBTextEd(this);
					editor.Show(QBMain.MainForm);
					editor.Data = data;
				}
				break;
			case DocumentTypeEnum.link:
				// The path is started through the default shell handler; any failure to start is
				// ignored.
				Process p = new Process();
				p.StartInfo.FileName = FileReference;
				try
				{
					p.Start();
				}
				catch (Exception) {}
				break;
			case DocumentTypeEnum.report:
				// The busy cursor stays on while the loop below processes messages until the
				// report window becomes visible.
				QBMain.MainForm.setCursor(true);
				QBReport rpt = QBReport.ReaderInstance(data);
				rpt.Show(QBMain.MainForm);
				while (!rpt.Visible)
					Application.DoEvents();
				QBMain.MainForm.setCursor(false);
				break;
			}
		}

		/// <summary>
		/// Drops the editor reference, so the next Open builds a new editor.
		/// </summary>
		public void Close ()
		{
			editor = null;
		}

		public void Save (string data)
		{
			// Links keep no content, so saving one is ignored.
			switch (docType) {
			case DocumentTypeEnum.doc:
			case DocumentTypeEnum.report:
				this.data = data;
				break;
			}
		}
		#endregion

		#region Public Enums
		
		public enum DocumentTypeEnum
		{
			doc,
			link,
			report
		}

		#endregion

	}
}
