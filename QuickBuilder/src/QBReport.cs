/*
 * Builds a print preview of project reports, or shows a saved report read-only. ShowReport or
 * ShowSingleReport shows the form, then a BackgroundWorker fills the list of report names and
 * calls Generate. Generate clears the document, adds the footer tags and a base layout, and calls
 * renderReports, where each section starts with doPageBreak, which installs a new page layout with
 * its own header. Outline nodes are collected in the outlines list while rendering and are
 * attached to the document only afterwards, and every control change made from the worker goes
 * through Invoke. In editor windows, a hyperlink click selects the linked object in the main
 * window, and the extra toolbar button stores the shown document as a project document node that
 * ReaderInstance can later reopen with its links removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinGrid;
using Northwoods.Go;
using Northwoods.Go.Layout;
using ActiproSoftware.SyntaxEditor;
using QuickBuilder.Project;
using QuickBuilder.Util;
using C1.C1Preview;
using C1.C1Report;
using C1.Win.C1Preview;
using System.Xml;
using System.Reflection;
using System.IO;

namespace QuickBuilder
{
	/// <summary>
	/// Print preview window. The private constructor only builds the designer layout, so callers go
	/// through QBReport(bool) or ReaderInstance, which set reader mode.
	/// </summary>
	public class QBReport : System.Windows.Forms.Form
	{
		#region Designer Stuff

		private System.ComponentModel.IContainer components = null;
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Extra button appended to the preview's file tool strip. It is hidden in reader windows;
		/// in editor windows it saves the shown document into the project.
		/// </summary>
		private System.Windows.Forms.ToolStripButton saveAsPD;
		/// <summary>
		/// Preview control that displays the document, whether it was generated by a worker or
		/// loaded by ReaderInstance.
		/// </summary>
		private C1.Win.C1Preview.C1PrintPreviewControl preview;
		/// <summary>
		/// Designer setup: docks the preview to fill the form, hides the Open, Page Setup and
		/// Reflow buttons, appends saveAsPD to the file tool strip, and hooks its Click and the
		/// form's FormClosing handlers.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBReport));
			this.preview = new C1.Win.C1Preview.C1PrintPreviewControl();
			this.saveAsPD = new System.Windows.Forms.ToolStripButton();
			((System.ComponentModel.ISupportInitialize)(this.preview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.preview.PreviewPane)).BeginInit();
			this.preview.SuspendLayout();
			this.SuspendLayout();
			// 
			// preview
			// 
			this.preview.AvailablePreviewActions = ((C1.Win.C1Preview.C1PreviewActionFlags)(1937243914));
			this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.preview.ImageSet = ((C1.Win.C1Preview.ImageSetEnum)(4));
			this.preview.Location = new System.Drawing.Point(0, 0);
			this.preview.Name = "preview";
			this.preview.PreviewOutlineView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.preview.PreviewOutlineView.Location = new System.Drawing.Point(0, 0);
			this.preview.PreviewOutlineView.Name = "OutlineView";
			this.preview.PreviewOutlineView.Size = new System.Drawing.Size(165, 569);
			this.preview.PreviewOutlineView.TabIndex = 0;
			// 
			// preview.PreviewPane
			// 
			this.preview.PreviewPane.ExportOptions.Content = new C1.Win.C1Preview.ExporterOptions[] {
        new C1.Win.C1Preview.ExporterOptions("C1dExportProvider", "C1.C1Preview.Export.C1dOptionsForm", false, false, false),
        new C1.Win.C1Preview.ExporterOptions("RtfExportProvider", "C1.C1Preview.Export.RtfOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("XlsExportProvider", "C1.C1Preview.Export.XlsOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("EmfExportProvider", "C1.C1Preview.Export.EmfOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("TiffExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("PngExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("JpegExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("GifExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("BmpExportProvider", "C1.C1Preview.Export.ImagesOptionsForm", false, true, true),
        new C1.Win.C1Preview.ExporterOptions("HtmlExportProvider", "C1.C1Preview.Export.HtmlOptionsForm", false, true, true)};
			this.preview.PreviewPane.IntegrateExternalTools = true;
			this.preview.PreviewPane.PagesPadding = new System.Drawing.Size(0, 0);
			this.preview.PreviewPane.PagesPaddingSmall = new System.Drawing.Size(0, 0);
			this.preview.PreviewPane.SidesPadding = new System.Drawing.Size(0, 0);
			this.preview.PreviewPane.TabIndex = 0;
			this.preview.PreviewTextSearchPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.preview.PreviewTextSearchPanel.Location = new System.Drawing.Point(530, 0);
			this.preview.PreviewTextSearchPanel.MinimumSize = new System.Drawing.Size(200, 240);
			this.preview.PreviewTextSearchPanel.Name = "PreviewTextSearchPanel";
			this.preview.PreviewTextSearchPanel.Size = new System.Drawing.Size(200, 453);
			this.preview.PreviewTextSearchPanel.TabIndex = 0;
			this.preview.PreviewTextSearchPanel.Visible = false;
			this.preview.PreviewThumbnailView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.preview.PreviewThumbnailView.Location = new System.Drawing.Point(0, 0);
			this.preview.PreviewThumbnailView.Name = "ThumbnailView";
			this.preview.PreviewThumbnailView.Size = new System.Drawing.Size(165, 569);
			this.preview.PreviewThumbnailView.TabIndex = 0;
			this.preview.PreviewThumbnailView.UseImageAsThumbnail = false;
			this.preview.Size = new System.Drawing.Size(654, 642);
			this.preview.TabIndex = 0;
			this.preview.Text = "c1PrintPreviewControl1";
			this.preview.ToolBars.File.Open.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.File.Open.Image")));
			this.preview.ToolBars.File.Open.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.File.Open.Name = "btnFileOpen";
			this.preview.ToolBars.File.Open.Size = new System.Drawing.Size(32, 22);
			this.preview.ToolBars.File.Open.Tag = "C1PreviewActionEnum.FileOpen";
			this.preview.ToolBars.File.Open.ToolTipText = "Open File";
			this.preview.ToolBars.File.Open.Visible = false;
			this.preview.ToolBars.File.PageSetup.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.File.PageSetup.Image")));
			this.preview.ToolBars.File.PageSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.File.PageSetup.Name = "btnPageSetup";
			this.preview.ToolBars.File.PageSetup.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.File.PageSetup.Tag = "C1PreviewActionEnum.PageSetup";
			this.preview.ToolBars.File.PageSetup.ToolTipText = "Page Setup";
			this.preview.ToolBars.File.PageSetup.Visible = false;
			this.preview.ToolBars.File.Print.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.File.Print.Image")));
			this.preview.ToolBars.File.Print.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.File.Print.Name = "btnPrint";
			this.preview.ToolBars.File.Print.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.File.Print.Tag = "C1PreviewActionEnum.Print";
			this.preview.ToolBars.File.Print.ToolTipText = "Print";
			this.preview.ToolBars.File.Reflow.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.File.Reflow.Image")));
			this.preview.ToolBars.File.Reflow.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.File.Reflow.Name = "btnReflow";
			this.preview.ToolBars.File.Reflow.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.File.Reflow.Tag = "C1PreviewActionEnum.Reflow";
			this.preview.ToolBars.File.Reflow.ToolTipText = "Reflow";
			this.preview.ToolBars.File.Reflow.Visible = false;
			this.preview.ToolBars.File.Save.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.File.Save.Image")));
			this.preview.ToolBars.File.Save.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.File.Save.Name = "btnFileSave";
			this.preview.ToolBars.File.Save.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.File.Save.Tag = "C1PreviewActionEnum.FileSave";
			this.preview.ToolBars.File.Save.ToolTipText = "Save File";
			this.preview.ToolBars.File.ToolStrip.Dock = System.Windows.Forms.DockStyle.None;
			this.preview.ToolBars.File.ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preview.ToolBars.File.Open,
            this.preview.ToolBars.File.Save,
            this.preview.ToolBars.File.PageSetup,
            this.preview.ToolBars.File.Print,
            this.preview.ToolBars.File.Reflow,
            this.saveAsPD});
			this.preview.ToolBars.File.ToolStrip.Location = new System.Drawing.Point(3, 0);
			this.preview.ToolBars.File.ToolStrip.Name = "fileStrip";
			this.preview.ToolBars.File.ToolStrip.Size = new System.Drawing.Size(81, 25);
			this.preview.ToolBars.File.ToolStrip.TabIndex = 0;
			this.preview.ToolBars.Navigation.GoFirst.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Navigation.GoFirst.Image")));
			this.preview.ToolBars.Navigation.GoFirst.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Navigation.GoFirst.Name = "btnGoFirst";
			this.preview.ToolBars.Navigation.GoFirst.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Navigation.GoFirst.Tag = "C1PreviewActionEnum.GoFirst";
			this.preview.ToolBars.Navigation.GoFirst.ToolTipText = "Go To First Page";
			this.preview.ToolBars.Navigation.GoLast.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Navigation.GoLast.Image")));
			this.preview.ToolBars.Navigation.GoLast.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Navigation.GoLast.Name = "btnGoLast";
			this.preview.ToolBars.Navigation.GoLast.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Navigation.GoLast.Tag = "C1PreviewActionEnum.GoLast";
			this.preview.ToolBars.Navigation.GoLast.ToolTipText = "Go To Last Page";
			this.preview.ToolBars.Navigation.GoNext.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Navigation.GoNext.Image")));
			this.preview.ToolBars.Navigation.GoNext.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Navigation.GoNext.Name = "btnGoNext";
			this.preview.ToolBars.Navigation.GoNext.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Navigation.GoNext.Tag = "C1PreviewActionEnum.GoNext";
			this.preview.ToolBars.Navigation.GoNext.ToolTipText = "Go To Next Page";
			this.preview.ToolBars.Navigation.GoPrev.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Navigation.GoPrev.Image")));
			this.preview.ToolBars.Navigation.GoPrev.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Navigation.GoPrev.Name = "btnGoPrev";
			this.preview.ToolBars.Navigation.GoPrev.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Navigation.GoPrev.Tag = "C1PreviewActionEnum.GoPrev";
			this.preview.ToolBars.Navigation.GoPrev.ToolTipText = "Go To Previous Page";
			this.preview.ToolBars.Navigation.HistoryNext.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Navigation.HistoryNext.Image")));
			this.preview.ToolBars.Navigation.HistoryNext.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Navigation.HistoryNext.Name = "btnHistoryNext";
			this.preview.ToolBars.Navigation.HistoryNext.Size = new System.Drawing.Size(32, 22);
			this.preview.ToolBars.Navigation.HistoryNext.Tag = "C1PreviewActionEnum.HistoryNext";
			this.preview.ToolBars.Navigation.HistoryNext.ToolTipText = "Next View";
			this.preview.ToolBars.Navigation.HistoryPrev.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Navigation.HistoryPrev.Image")));
			this.preview.ToolBars.Navigation.HistoryPrev.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Navigation.HistoryPrev.Name = "btnHistoryPrev";
			this.preview.ToolBars.Navigation.HistoryPrev.Size = new System.Drawing.Size(32, 22);
			this.preview.ToolBars.Navigation.HistoryPrev.Tag = "C1PreviewActionEnum.HistoryPrev";
			this.preview.ToolBars.Navigation.HistoryPrev.ToolTipText = "Previous View";
			this.preview.ToolBars.Navigation.ToolTipPageNo = null;
			this.preview.ToolBars.Page.Continuous.Checked = true;
			this.preview.ToolBars.Page.Continuous.CheckState = System.Windows.Forms.CheckState.Checked;
			this.preview.ToolBars.Page.Continuous.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Page.Continuous.Image")));
			this.preview.ToolBars.Page.Continuous.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Page.Continuous.Name = "btnPageContinuous";
			this.preview.ToolBars.Page.Continuous.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Page.Continuous.Tag = "C1PreviewActionEnum.PageContinuous";
			this.preview.ToolBars.Page.Continuous.ToolTipText = "Continuous View";
			this.preview.ToolBars.Page.Facing.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Page.Facing.Image")));
			this.preview.ToolBars.Page.Facing.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Page.Facing.Name = "btnPageFacing";
			this.preview.ToolBars.Page.Facing.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Page.Facing.Tag = "C1PreviewActionEnum.PageFacing";
			this.preview.ToolBars.Page.Facing.ToolTipText = "Pages Facing View";
			this.preview.ToolBars.Page.FacingContinuous.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Page.FacingContinuous.Image")));
			this.preview.ToolBars.Page.FacingContinuous.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Page.FacingContinuous.Name = "btnPageFacingContinuous";
			this.preview.ToolBars.Page.FacingContinuous.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Page.FacingContinuous.Tag = "C1PreviewActionEnum.PageFacingContinuous";
			this.preview.ToolBars.Page.FacingContinuous.ToolTipText = "Pages Facing Continuous View";
			this.preview.ToolBars.Page.Single.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Page.Single.Image")));
			this.preview.ToolBars.Page.Single.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Page.Single.Name = "btnPageSingle";
			this.preview.ToolBars.Page.Single.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Page.Single.Tag = "C1PreviewActionEnum.PageSingle";
			this.preview.ToolBars.Page.Single.ToolTipText = "Single Page View";
			this.preview.ToolBars.Text.Find.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Text.Find.Image")));
			this.preview.ToolBars.Text.Find.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Text.Find.Name = "btnFind";
			this.preview.ToolBars.Text.Find.Size = new System.Drawing.Size(23, 20);
			this.preview.ToolBars.Text.Find.Tag = "C1PreviewActionEnum.Find";
			this.preview.ToolBars.Text.Find.ToolTipText = "Find Text";
			this.preview.ToolBars.Text.Hand.Checked = true;
			this.preview.ToolBars.Text.Hand.CheckState = System.Windows.Forms.CheckState.Checked;
			this.preview.ToolBars.Text.Hand.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Text.Hand.Image")));
			this.preview.ToolBars.Text.Hand.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Text.Hand.Name = "btnHandTool";
			this.preview.ToolBars.Text.Hand.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Text.Hand.Tag = "C1PreviewActionEnum.HandTool";
			this.preview.ToolBars.Text.Hand.ToolTipText = "Hand Tool";
			this.preview.ToolBars.Text.SelectText.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Text.SelectText.Image")));
			this.preview.ToolBars.Text.SelectText.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Text.SelectText.Name = "btnSelectTextTool";
			this.preview.ToolBars.Text.SelectText.Size = new System.Drawing.Size(23, 20);
			this.preview.ToolBars.Text.SelectText.Tag = "C1PreviewActionEnum.SelectTextTool";
			this.preview.ToolBars.Text.SelectText.ToolTipText = "Text Select Tool";
			this.preview.ToolBars.Zoom.ToolTipZoomFactor = null;
			this.preview.ToolBars.Zoom.ZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Zoom.ZoomIn.Image")));
			this.preview.ToolBars.Zoom.ZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Zoom.ZoomIn.Name = "btnZoomIn";
			this.preview.ToolBars.Zoom.ZoomIn.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Zoom.ZoomIn.Tag = "C1PreviewActionEnum.ZoomIn";
			this.preview.ToolBars.Zoom.ZoomIn.ToolTipText = "Zoom In";
			this.preview.ToolBars.Zoom.ZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Zoom.ZoomOut.Image")));
			this.preview.ToolBars.Zoom.ZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Zoom.ZoomOut.Name = "btnZoomOut";
			this.preview.ToolBars.Zoom.ZoomOut.Size = new System.Drawing.Size(23, 22);
			this.preview.ToolBars.Zoom.ZoomOut.Tag = "C1PreviewActionEnum.ZoomOut";
			this.preview.ToolBars.Zoom.ZoomOut.ToolTipText = "Zoom Out";
			this.preview.ToolBars.Zoom.ZoomTool.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preview.ToolBars.Zoom.ZoomInTool,
            this.preview.ToolBars.Zoom.ZoomOutTool});
			this.preview.ToolBars.Zoom.ZoomTool.Image = ((System.Drawing.Image)(resources.GetObject("preview.ToolBars.Zoom.ZoomTool.Image")));
			this.preview.ToolBars.Zoom.ZoomTool.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.preview.ToolBars.Zoom.ZoomTool.Name = "btnZoomTool";
			this.preview.ToolBars.Zoom.ZoomTool.Size = new System.Drawing.Size(32, 22);
			this.preview.ToolBars.Zoom.ZoomTool.Tag = "C1PreviewActionEnum.ZoomInTool";
			this.preview.ToolBars.Zoom.ZoomTool.ToolTipText = "Zoom In Tool";
			// 
			// saveAsPD
			// 
			this.saveAsPD.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.saveAsPD.Image = ((System.Drawing.Image)(resources.GetObject("saveAsPD.Image")));
			this.saveAsPD.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveAsPD.Name = "saveAsPD";
			this.saveAsPD.Size = new System.Drawing.Size(23, 22);
			this.saveAsPD.ToolTipText = "Save as project document";
			this.saveAsPD.Click += new System.EventHandler(this.saveAsPD_Click);
			// 
			// QBReport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(654, 642);
			this.Controls.Add(this.preview);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "QBReport";
			this.Text = "Print Preview";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QBReport_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.preview.PreviewPane)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.preview)).EndInit();
			this.preview.ResumeLayout(false);
			this.preview.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Top-level outline nodes, in the order the sections add them. Generate clears the list
		/// before a run and copies it into the document afterwards.
		/// </summary>
		List<OutlineNode> outlines = new List<OutlineNode>();
		/// <summary>
		/// Worker that runs report generation. FormClosing checks its IsBusy flag before allowing
		/// the window to close.
		/// </summary>
		private BackgroundWorker bw = new BackgroundWorker();
        /// <summary>
        /// Shared by all instances for the life of the process.
        /// </summary>
        private static Font reportFontBold = new Font("Courier New", 8, FontStyle.Bold);
        /// <summary>
        /// Regular 8-point font for header subtitles, footers and note text; the bold font is used
        /// for header titles and note headings.
        /// </summary>
        private static Font reportFont = new Font("Courier New", 8);
        /// <summary>
        /// Header height. Together with footerHeight it feeds getHeaderAndFooterHeight and the
        /// margin sums in renderReports, and specialHeight sizes each note heading.
        /// </summary>
        public static Unit headerHeight = new Unit("0.450in");
        public static Unit footerHeight = new Unit("0.250in");
        public static Unit specialHeight = new Unit("0.150in");
        /// <summary>
        /// Report definitions parsed from the embedded resource on first use and then kept for
        /// later runs. The field stays null when the resource is missing.
        /// </summary>
        private static XmlDocument xmldoc = null;
		
		/// <summary>
		/// Builds only the designer controls. Reader keeps its default false until the public
		/// constructor sets it.
		/// </summary>
		private QBReport() : base()
		{
			InitializeComponent();
		}

        /// <summary>
        /// With reader true the window is read-only: the save button is hidden and no hyperlink
        /// handler is attached. With false, the handler that jumps to linked objects is attached.
        /// </summary>
        public QBReport(bool reader)
            : this()
        {
            // Set after InitializeComponent so that saveAsPD exists.
            Reader = reader;
            if (Reader)
            {
                saveAsPD.Visible = false;
            }
            else
            {
                // Only editor windows react to hyperlink clicks; see
                // PreviewPane_UserHyperlinkJump.
                preview.PreviewPane.UserHyperlinkJump += PreviewPane_UserHyperlinkJump;
            }
        }

        /// <summary>
        /// Reader mode also makes FormClosing return at once, which skips the busy check and the
        /// re-enabling of the main window's tool.
        /// </summary>
        public bool Reader
        {
            get
            {
                return reader;
            }
            set
            {
                reader = value;
            }
        }

        /// <summary>
        /// Builds a reader window from a string produced by saveAsPD_Click. The stored document is
        /// loaded directly, and no worker or report generation runs.
        /// </summary>
        public static QBReport ReaderInstance(string data)
        {
            QBReport qbreport = new QBReport(true);

            // The data is decoded as UTF-8, the encoding saveAsPD_Click uses when storing a
            // report.
            MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data));
            C1PrintDocument doc = new C1PrintDocument();

            // Clear empties the new document before Load reads the saved content from the stream.
            doc.Clear();
            doc.Load(stream);
            // A reader window attaches no hyperlink handler, so links in the loaded document are
            // removed.
            clearHyperLinks(doc);

            qbreport.preview.Document = doc;

            return qbreport;
        }

        /// <summary>
        /// Walks each top-level body object; clearLinks then recurses into the children of each.
        /// </summary>
        private static void clearHyperLinks(C1PrintDocument doc)
        {
            foreach (RenderObject ro in doc.Body.Children)
            {
                clearLinks(ro);
            }
        }

        /// <summary>
        /// A null object ends that branch of the recursion without any change.
        /// </summary>
        private static void clearLinks(RenderObject ro)
        {
            if (ro == null)
            {
                return;
            }

            // Paragraph fragments carry their own links, so those are cleared as well as the
            // object's link, at every nesting level.
            ro.Hyperlink = null;

            if (ro is RenderParagraph)
            {
                RenderParagraph rp = (RenderParagraph)ro;
                foreach (ParagraphObject o in rp.Content)
                {
                    o.Hyperlink = null;
                }
            }

            foreach (RenderObject c in ro.Children)
            {
                clearLinks(c);
            }
        }
		
        /// <summary>
        /// Generates the full report: code, SFC diagrams, the resource cross-reference and notes,
        /// each subject to its configuration flag because singleReport is null.
        /// </summary>
        public void ShowReport()
        {
            // Show runs first so the window handle exists before the worker calls Invoke. Each
            // call adds another DoWork handler.
            Show(QBMain.MainForm);
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Generates one named report, which may be a "$" section or a definition name in
        /// ReportDefs.xml. Setting singleReport makes renderOtherReport ignore the section's flag,
        /// but a "resource-xref" name is still checked against its flag in renderReports.
        /// </summary>
        public void ShowSingleReport(string reportname)
        {
            Show(QBMain.MainForm);
            // Set before RunWorkerAsync so the worker sees it. It is assigned only here, so once
            // set the form stays in single-report mode.
            singleReport = reportname;
            bw.DoWork += new DoWorkEventHandler(bw_DoWorkSingleReport);
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Sections to render, in body order. Each worker replaces this list before calling
        /// Generate.
        /// </summary>
        private List<string> reportNames;
        /// <summary>
        /// Option strings passed to each IVObject's generateRenderObjects; both workers set the
        /// list empty.
        /// </summary>
        private List<string> options;
        private bool reader;
        /// <summary>
        /// Null unless ShowSingleReport ran; renderOtherReport treats a non-null value as force.
        /// </summary>
        private string singleReport;

        /// <summary>
        /// Runs on the worker thread. It builds and paginates the whole document there, then hands
        /// the finished document to the preview on the UI thread.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // This sets the order of the sections in the body. The "Reports" outline node is added
            // after the loop, so in the outline it follows Notes even though its pages come before
            // them.
            reportNames = new List<string>(new string[] {       "$CODE", "$SFC", "resource-xref", "$NOTES"});
            options = new List<string>(new string[] {});

            // The worker runs off the UI thread, so every control update goes through Invoke.
            this.Invoke((MethodInvoker)delegate()
            {
                preview.PreviewStatusText.Text = "Generating Report...please wait.";
                preview.PreviewProgressBar.Visible = true;
                preview.PreviewProgressBar.Minimum = 0;
                // The maximum is one more than the number of reports.
                preview.PreviewProgressBar.Maximum = reportNames.Count + 1;
                // Lets the UI thread repaint the status text and the bar before the long work
                // starts.
                Application.DoEvents();
            });

            C1PrintDocument pdoc = new C1PrintDocument();

            // Generate fills pdoc with render objects and outline entries, and pdoc.Generate then
            // paginates it, still on the worker thread.
            Generate(pdoc);

            pdoc.Generate();

            this.Invoke((MethodInvoker)delegate()
            {
                preview.PreviewStatusText.Text = "";
                // Assigning the document to the pane displays the finished report and ends the
                // wait.
                preview.PreviewPane.Document = pdoc;
            });
        }

        /// <summary>
        /// Same flow as bw_DoWork, but with only the requested report, so the progress maximum
        /// becomes 2.
        /// </summary>
        private void bw_DoWorkSingleReport(object sender, DoWorkEventArgs e)
        {
            reportNames = new List<string>(new string[] { singleReport });
            options = new List<string>(new string[] { });

            this.Invoke((MethodInvoker)delegate()
            {
                preview.PreviewStatusText.Text = "Generating Report...please wait.";
                preview.PreviewProgressBar.Visible = true;
                preview.PreviewProgressBar.Minimum = 0;
                preview.PreviewProgressBar.Maximum = reportNames.Count + 1;
                Application.DoEvents();
            });

            C1PrintDocument pdoc = new C1PrintDocument();

            Generate(pdoc);

            pdoc.Generate();

            this.Invoke((MethodInvoker)delegate()
            {
                preview.PreviewStatusText.Text = "";
                preview.Document = pdoc;
            });
        }

		/// <summary>
		/// Shared by both workers. It runs on the worker thread and touches controls only through
		/// the Invoke calls in renderReports.
		/// </summary>
		private void Generate(C1PrintDocument pdoc)
		{
			// The document and the outline list are cleared so a repeat run does not duplicate
			// content.
			pdoc.Stacking = StackingRulesEnum.None;
			pdoc.Clear();
			outlines.Clear();

			// These tags fill the [Now] and [ProjName] placeholders in the footer.
			pdoc.Tags.Add(new Tag("Now", DateTime.Now));
            // The project name is wrapped in double quotes, so the footer shows it quoted.
            pdoc.Tags.Add(new Tag("ProjName", "\"" + QBProject.Instance.ProjectNameShort + "\""));
			
			// This base layout has an empty title. Each section installs its own layout through
			// doPageBreak.
			pdoc.PageLayout = newPageLayout(pdoc, "", "");
			
			// Adds the content of every section to the body and fills the outlines list.
			renderReports(pdoc);
			
			// The outline nodes are attached only after rendering, because they point at render
			// objects created during it.
			pdoc.Outlines.Clear();
			foreach(OutlineNode outline in outlines) {
				pdoc.Outlines.Add(outline);
			}
		}
		
        /// <summary>
        /// Builds a table fixed at headerHeight with three rows: a steel-blue bold title row, a
        /// grey subtitle row with the main window's icon at the right, and a white spacer row.
        /// </summary>
        private RenderTable newHeader(C1PrintDocument pdoc, string title, string subtitle)
		{
			RenderTable headerTable = new RenderTable(pdoc);
			
			headerTable.Height = headerHeight;

			headerTable.Rows[0].Style.BackColor = Color.SteelBlue;
			headerTable.Rows[0].Style.TextColor = Color.White;
			headerTable.Rows[1].Style.BackColor = Color.LightGray;
			headerTable.Rows[1].Style.TextColor = Color.Black;
            headerTable.Rows[2].Style.BackColor = Color.White;

            headerTable.Rows[0].Style.Font = reportFontBold;
            headerTable.Rows[1].Style.Font = reportFont;

			// Cells in rows 0 and 1 are aligned left, centre and right by column, and centred
			// vertically.
			headerTable.Cells[0,0].Style.TextAlignHorz = AlignHorzEnum.Left;
			headerTable.Cells[0,1].Style.TextAlignHorz = AlignHorzEnum.Center;
			headerTable.Cells[0,2].Style.TextAlignHorz = AlignHorzEnum.Right;

			headerTable.Cells[0,0].Style.TextAlignVert = AlignVertEnum.Center;
			headerTable.Cells[0,1].Style.TextAlignVert = AlignVertEnum.Center;
			headerTable.Cells[0,2].Style.TextAlignVert = AlignVertEnum.Center;

			headerTable.Cells[1,0].Style.TextAlignHorz = AlignHorzEnum.Left;
			headerTable.Cells[1,1].Style.TextAlignHorz = AlignHorzEnum.Center;
			headerTable.Cells[1,2].Style.TextAlignHorz = AlignHorzEnum.Right;

			headerTable.Cells[1,0].Style.TextAlignVert = AlignVertEnum.Center;
			headerTable.Cells[1,1].Style.TextAlignVert = AlignVertEnum.Center;
			headerTable.Cells[1,2].Style.TextAlignVert = AlignVertEnum.Center;

			headerTable.Cells[0,0].Text = title;
			// The title spans the left two columns, and the right column holds the fixed company
			// text.
			headerTable.Cells[0,0].SpanCols = 2;

			// The subtitle also spans two columns, which leaves column 2 for the icon.
			headerTable.Cells[1,0].Text = subtitle;
			headerTable.Cells[1,0].SpanCols = 2;

			headerTable.Cells[0,2].Text = "Sample Automation Ltd.";

			// The icon is read from the main window each time a header is built, so each section's
			// header gets its own bitmap.
			Bitmap image = QBMain.MainForm.Icon.ToBitmap();
			// At 384 dpi the icon prints small; a 32-pixel icon comes out about 0.083in wide.
			image.SetResolution(384, 384);
			headerTable.Cells[1,2].Image = image;
			headerTable.Cells[1, 2].Style.ImageAlign.AlignVert = ImageAlignVertEnum.Center;
			headerTable.Cells[1, 2].Style.ImageAlign.AlignHorz = ImageAlignHorzEnum.Right;
			
			// Row 2 is a white spacer row under the grey subtitle row.
			headerTable.Cells[2,0].Text = " ";

			return headerTable;
		}
		
        /// <summary>
        /// Builds a table fixed at footerHeight with two rows and three columns. Row 0 is a blank
        /// spacer, and row 1 holds the placeholders.
        /// </summary>
        private RenderTable newFooter(C1PrintDocument pdoc)
		{
			RenderTable footerTable = new RenderTable(pdoc);
			
			footerTable.Height = footerHeight;

			footerTable.Cells[0,0].Style.TextAlignHorz = AlignHorzEnum.Left;
			footerTable.Cells[0,1].Style.TextAlignHorz = AlignHorzEnum.Center;
			footerTable.Cells[0,2].Style.TextAlignHorz = AlignHorzEnum.Right;

			footerTable.Cells[0,0].Style.TextAlignVert = AlignVertEnum.Center;
			footerTable.Cells[0,1].Style.TextAlignVert = AlignVertEnum.Center;
			footerTable.Cells[0,2].Style.TextAlignVert = AlignVertEnum.Center;

			footerTable.Cells[1,0].Style.TextAlignHorz = AlignHorzEnum.Left;
			footerTable.Cells[1,1].Style.TextAlignHorz = AlignHorzEnum.Center;
			footerTable.Cells[1,2].Style.TextAlignHorz = AlignHorzEnum.Right;

			footerTable.Cells[1,0].Style.TextAlignVert = AlignVertEnum.Center;
			footerTable.Cells[1,1].Style.TextAlignVert = AlignVertEnum.Center;
			footerTable.Cells[1,2].Style.TextAlignVert = AlignVertEnum.Center;
			
            footerTable.Style.Font = reportFont;
            footerTable.CellStyle.Font = reportFont;

            footerTable.Cells[0, 0].Text = " ";
			// [Now] and [ProjName] are filled from the tags that Generate adds; [PageNo] and
			// [PageCount] are resolved by the print document as it paginates.
			footerTable.Cells[1,0].Text = "[Now]";
			footerTable.Cells[1,1].Text = "[ProjName]";
			footerTable.Cells[1,2].Text = "Page [PageNo] of [PageCount]";
			
			return footerTable;
		}
		
        /// <summary>
        /// Header and footer together take 0.45in + 0.25in = 0.70in, returned in document units.
        /// </summary>
        public static float getHeaderAndFooterHeight()
		{
			return headerHeight.ConvertUnit(UnitTypeEnum.Document) + footerHeight.ConvertUnit(UnitTypeEnum.Document);
		}
		
        /// <summary>
        /// Each call copies the project's page settings into a new C1PageSettings. Sections
        /// therefore share paper size and margins but each gets its own header text.
        /// </summary>
        private PageLayout newPageLayout(C1PrintDocument pdoc, string title, string subtitle)
		{
            PageLayout layout = new PageLayout(new C1PageSettings(QBProject.Instance.PageSettings));

			layout.PageHeader = newHeader(pdoc, title, subtitle);

			layout.PageFooter = newFooter(pdoc);
			
			return layout;
		}
		
        /// <summary>
        /// Renders the sections in reportNames order, moving the progress bar once per section,
        /// then hides the bar. Definition-based reports get their outline entries under a single
        /// "Reports" node.
        /// </summary>
        public void renderReports(C1PrintDocument pdoc)
		{
            // The definitions are loaded once and shared by all instances. If the resource is
            // missing, nothing is rendered, including the "$" sections, and the progress bar stays
            // visible.
            if (xmldoc == null)
            {
                // The name must match the embedded resource exactly, because
                // GetManifestResourceStream returns null when no resource has that name.
                Stream xdef = Assembly.GetExecutingAssembly().GetManifestResourceStream("QuickBuilder.ReportDefs.xml");
                if (xdef == null)
                {
                    return;
                }

                xmldoc = new XmlDocument();
                xmldoc.Load(xdef);
            }

			// Added to outlines after the loop whether or not any definition report was rendered.
			OutlineNode reports = new OutlineNode("Reports", pdoc);
			
			// Progress counter captured by the Invoke delegate. With four reports it takes the
			// values 0 to 3 against a maximum of 5.
			int rc = 0;

			foreach (string reportname in reportNames) {
				// Invoke is synchronous, so rc advances once per report, in order, starting at 0.
				this.Invoke((MethodInvoker)delegate()
                {
					preview.PreviewProgressBar.Value = rc++;
				});
				
				// Names starting with "$" are built in code. Any other name is a report definition
				// in ReportDefs.xml.
				if (reportname.StartsWith("$")) {
					renderOtherReport(pdoc, reportname);
				} else {
                    // The resource cross-reference appears only when enabled in the configuration.
                    // Other definition-based reports are always rendered.
                    if ((reportname != "resource-xref") || QBProject.Instance.ReportConfiguration.ResourceXREF)
                    {
                        // The "master" definition is the outer report. The chosen report is
                        // embedded in it below as a subreport field.
                        C1Report c1Report = new C1Report();
                        c1Report.ReportName = "report";
                        c1Report.Load(xmldoc, "master");
                        // With outline level -1 the C1Report adds no outline entries of its own.
                        // The outline for these pages is built by hand below from the page images.
                        c1Report.OutlineRootLevel = -1;

                        // The paper size follows the preview's page settings, which come from the
                        // project.
                        c1Report.Layout.PaperSize = pdoc.PageLayout.PageSettings.PaperKind;
                        c1Report.Layout.MarginTop = 0;
                        // The rendered pages must fit the body area that is left once the
                        // preview's margins, header and footer are taken out. So top and left are
                        // zero, and the full vertical and horizontal allowances go to the bottom
                        // and right margins. For example, 0.5in top and bottom margins plus 0.45in
                        // header and 0.25in footer give a 1.7in bottom margin. The report's layout
                        // is in twips, 1440 to the inch.
                        c1Report.Layout.MarginBottom = (pdoc.PageLayout.PageSettings.TopMargin.ConvertUnit(UnitTypeEnum.Inch) + pdoc.PageLayout.PageSettings.BottomMargin.ConvertUnit(UnitTypeEnum.Inch) + headerHeight.ConvertUnit(UnitTypeEnum.Inch) + footerHeight.ConvertUnit(UnitTypeEnum.Inch)) * 1440;
                        c1Report.Layout.MarginLeft = 0;
                        c1Report.Layout.MarginRight = (pdoc.PageLayout.PageSettings.LeftMargin.ConvertUnit(UnitTypeEnum.Inch) + pdoc.PageLayout.PageSettings.RightMargin.ConvertUnit(UnitTypeEnum.Inch)) * 1440;

                        // One data object binds both the master report and the subreport.
                        QBPDB data = new QBPDB();
                        data.ConnectDataSetToReport(c1Report);

                        // Subreport field placed in the master's Detail section. CanGrow and
                        // CanShrink let its height follow the subreport's content.
                        C1.C1Report.Field field1 = new C1.C1Report.Field();
                        field1.Subreport = new C1Report();
                        field1.Subreport.Load(xmldoc, reportname);
                        field1.CanGrow = true;
                        field1.CanShrink = true;
                        // addSubFields and groupBy shape the subreport before the data is
                        // connected to it.
                        addSubFields(field1.Subreport);
                        groupBy(field1.Subreport, QBProject.Instance.ReportConfiguration.Group1,
                                                  QBProject.Instance.ReportConfiguration.Group2,
                                                  QBProject.Instance.ReportConfiguration.Aux,
                                                  QBProject.Instance.ReportConfiguration.Sort1,
                                                  QBProject.Instance.ReportConfiguration.Sort2,
                                                  QBProject.Instance.ReportConfiguration.ShowXREFCode);
                        data.ConnectDataSetToReport(field1.Subreport);
                        c1Report.Sections["Detail"].Fields.Add(field1);

                        // Nested subreports also get -1 so none of them adds its own outline
                        // entries.
                        field1.Subreport.OutlineRootLevel = -1;
                        foreach (C1.C1Report.Field f in field1.Subreport.Fields)
                        {
                            if (f.Subreport != null)
                            {
                                f.Subreport.OutlineRootLevel = -1;
                            }
                        }

                        // For example, "resource-xref" becomes "Resource XREF" for the header
                        // title and the outline entry.
                        string reportNameStr = reportNameToString(reportname);
                        // Starts the section on a new page titled with the display name and with a
                        // single space as subtitle.
                        RenderObject renderobject = doPageBreak(pdoc, reportNameStr, " ");
                        OutlineNode reportSection = new OutlineNode(reportNameToString(reportname), renderobject);
                        // The "Reports" node points at the document start until the first rendered
                        // section gives it a location.
                        if (reports.Children.Count == 0)
                        {
                            reports.Location = renderobject;
                        }
                        reports.Children.Add(reportSection);

                        // Render fills PageImages. Each page is then added to the body as an
                        // image, not as live report content.
                        c1Report.Render();
                        for (int j = 0; j < c1Report.PageImages.Count; j++)
                        {
                            RenderImage ri = new RenderImage(c1Report.PageImages[j] as Image);
                            pdoc.Body.Children.Add(ri);
                            // Each rendered page becomes an image with its own outline entry,
                            // numbered from 1.
                            OutlineNode outline = new OutlineNode("" + (j + 1), ri);
                            reportSection.Children.Add(outline);
                        }
                    }
				}
			}
			
			outlines.Add(reports);
			
            // The bar is hidden and its value reset to 0 once all sections are done.
            this.Invoke((MethodInvoker)delegate()
            {
                preview.PreviewProgressBar.Visible = false;
                preview.PreviewProgressBar.Maximum = Int32.MaxValue;
                preview.PreviewProgressBar.Value = 0;
            });
		}

        /// <summary>
        /// Only "resource-xref" has a display name; every other name is returned unchanged.
        /// </summary>
        public string reportNameToString(string reportname)
        {
            switch (reportname)
            {
                case "resource-xref":
                    return "Resource XREF";
                default:
                    return reportname;
            }
        }
		
        /// <summary>
        /// Returns the empty marker so that callers can point outline nodes at the start of the
        /// section; $SFC ignores it and points its outline at the diagram instead.
        /// </summary>
        public RenderObject doPageBreak(C1PrintDocument pdoc, string sectionName, string subsectionname)
		{
			RenderEmpty emptyRender = new RenderEmpty();
			// The new-page layout change starts the section on a fresh page with its own header.
			// The empty object serves as the target for its outline entry.
			emptyRender.LayoutChangeBefore = new LayoutChangeNewPage(newPageLayout(pdoc, sectionName, subsectionname));
			pdoc.Body.Children.Add(emptyRender);
			
			return emptyRender;
		}
		
		/// <summary>
		/// A page whose diagram document has no objects produces no output in $SFC or $CODE.
		/// </summary>
		private bool isBlank(SFCPageNode page) {
			return page.Document.Count == 0;
		}
		
		/// <summary>
		/// Handles the "$" sections. A "$" name not matched by the switch renders nothing.
		/// </summary>
		private void renderOtherReport(C1PrintDocument pdoc, string reportname) {
			
			// A single report (such as the notes' Print) is rendered whatever the configuration
			// flags say; the full report skips each section whose flag is off.
			bool force = this.singleReport != null;
			
			switch (reportname) {
				case "$SFC":
					if (!QBProject.Instance.ReportConfiguration.PrintSFCDiagrams && !force)
						return;

					// getPages is called again for each section, so $SFC and $CODE list the same
					// pages in the same order.
					List<ProjectNode> projects = getPages();
					// Maps each controller to its outline node so that all of its pages nest under
					// one entry.
					Dictionary<ControllerNode, OutlineNode> controllerOutlines = new Dictionary<ControllerNode, OutlineNode>();
					OutlineNode SFCs = new OutlineNode("SFC", pdoc);

					// Every element returned by getPages is an SFCPageNode.
					foreach (SFCPageNode page in projects)
					{
						if (!isBlank(page))
						{
							// The header title is fixed and the subtitle is the page's qualified
							// name. The returned marker is not used here.
							doPageBreak(pdoc, "SFC Diagram", page.QualifiedName);
							RenderGraphics renderDiagram = new RenderGraphics(pdoc);
							// Paints the page's diagram onto the surface of the render graphics
							// object.
							QBView.PaintView(renderDiagram.Graphics, page.Document);
							// A diagram larger than a page is split across pages in both
							// directions.
							renderDiagram.SplitHorzBehavior = SplitBehaviorEnum.SplitIfNeeded;
							renderDiagram.SplitVertBehavior = SplitBehaviorEnum.SplitIfNeeded;
							renderDiagram.Style.Padding.All = "0";
							pdoc.Body.Children.Add(renderDiagram);

							OutlineNode node = new OutlineNode(page.Text, renderDiagram);

							if (page.Parent is ControllerNode)
							{
								ControllerNode controller = page.Parent as ControllerNode;
								// A controller gets an outline node at its first non-blank page,
								// pointing there. A controller whose pages are all blank gets
								// none.
								if (!controllerOutlines.ContainsKey(controller))
								{
									OutlineNode controllerNode = new OutlineNode(controller.Text, renderDiagram);
									SFCs.Children.Add(controllerNode);
									controllerOutlines[controller] = controllerNode;
								}

								controllerOutlines[controller].Children.Add(node);
							}
							else
							{
								// Pages whose parent is not a controller sit directly under the
								// SFC node.
								SFCs.Children.Add(node);
							}
						}
					}

					// Added even when every page is blank, giving an SFC entry with no children.
					outlines.Add(SFCs);
					break;
				
				case "$CODE":
					if (!QBProject.Instance.ReportConfiguration.Code && !force)
						return;

					projects = getPages();
					controllerOutlines = new Dictionary<ControllerNode, OutlineNode>();
					OutlineNode CODEs = new OutlineNode("Code", pdoc);
					
					foreach (SFCPageNode page in projects) {
						if (!isBlank(page)) {
							// Each non-blank page starts on a new page headed with its qualified
							// name, and its outline entry points at that section marker.
							RenderObject renderSection = doPageBreak(pdoc, "QS4 Code", page.QualifiedName);
							OutlineNode node = new OutlineNode(page.Text, renderSection);
							if (page.Parent is ControllerNode) {
								ControllerNode controller = page.Parent as ControllerNode;
								if (!controllerOutlines.ContainsKey(controller)) {
									OutlineNode controllerNode = new OutlineNode(controller.Text, renderSection);
									CODEs.Children.Add(controllerNode);
									controllerOutlines[controller] = controllerNode;
								}
								
								controllerOutlines[controller].Children.Add(node);
							}
							else {
								CODEs.Children.Add(node);
							}

                            // getTFE collects the page's TFE objects. Each one gets an outline
                            // node under the page's node, keyed by its diagram object.
                            List<GoObject> items = GoUtils.getTFE(page.Document);
							Dictionary<GoObject, OutlineNode> tfeOutlines = new Dictionary<GoObject, OutlineNode>();
							foreach (GoObject other in items) {
								// Every object returned by getTFE is treated as an IVObject; any
								// other type fails here.
								OutlineNode o = new OutlineNode((other as IVObject).ID);
								node.Children.Add(o);
								tfeOutlines[other] = o;
							}
							
							// This second pass relies on the first having created an outline node
							// for every TFE, because items attach to their parent TFE's node.
							foreach (GoObject other in items) {
                                // ComputeConnections yields the objects connected to this TFE.
                                // Only IVObject items produce output.
                                Northwoods.Go.GoCollection connectedItems = GoUtils.ComputeConnections(other);
								foreach (GoObject item in connectedItems) {
									if (item is IVObject) {
										// The page node is the default outline parent, and the
										// self-referencing case keeps it.
										OutlineNode parent = node;
										// An item that is its own TFE gets an empty render object,
										// which serves as the target for that TFE's outline entry.
										if (other.Equals(item)) { // handle self-referencing TFEs
											RenderEmpty renderObject = new RenderEmpty();
											pdoc.Body.Children.Add(renderObject);
											tfeOutlines[other].Location = renderObject;
										} else {
											// An item with no parent TFE is skipped and produces
											// no output.
											if ((item as IVObject).ParentTFE == null)
												continue;
                                            // The parent TFE must be one of the items collected
                                            // for this page. Otherwise the dictionary lookup
                                            // throws.
                                            parent = tfeOutlines[((item as IVObject).ParentTFE as IGoGraphPart).GoObject];
										}
										
										// The item builds its own render objects from pdoc,
										// options and the outline parent, and they are appended to
										// the body in the order returned. A null list adds
										// nothing.
										List<RenderObject> list = (item as IVObject).generateRenderObjects(pdoc, options, parent);
										if (list != null) {
											foreach (RenderObject renderObject in list)
												pdoc.Body.Children.Add(renderObject);
										}
									}
								}
							}
						}
					}
					outlines.Add(CODEs);
                    break;

                case "$NOTES":
                    if (!QBProject.Instance.ReportConfiguration.PrintNotes && !force)
                        return;

                    // Notes start on a fresh page whose header title is "Notes" and whose subtitle
                    // is empty.
                    RenderObject notesSection = doPageBreak(pdoc, "Notes", "");

                    // The Notes outline node is added before the notes, so it remains even when
                    // there are no notes.
                    outlines.Add(new OutlineNode("Notes", notesSection));

                    // Notes come newest first. At most PrintNotesDepth are printed, and none when
                    // it is zero or less.
                    DataRow[] rows = QBProject.Instance.Notes.Select("", "Created DESC");

                    // For example, with PrintNotesDepth 5 and three notes, rows 0 to 2 are
                    // rendered and the method returns when i reaches 3.
                    for (int i = 0; i < QBProject.Instance.ReportConfiguration.PrintNotesDepth; i++)
                    {
                        // Returning here ends the section just as break would, since nothing
                        // follows the loop.
                        if (i >= rows.Length)
                            return;

                        // Each note gets a one-row heading table at specialHeight, with the user
                        // name spanning two columns and the creation time on the right.
                        RenderTable headerTable = new RenderTable(pdoc);

                        headerTable.Height = specialHeight;

                        headerTable.Rows[0].Style.BackColor = Color.LightGray;
                        headerTable.Rows[0].Style.TextColor = Color.DarkGreen;

                        headerTable.Cells[0, 0].Style.TextAlignHorz = AlignHorzEnum.Left;
                        headerTable.Cells[0, 1].Style.TextAlignHorz = AlignHorzEnum.Center;
                        headerTable.Cells[0, 2].Style.TextAlignHorz = AlignHorzEnum.Right;

                        headerTable.Cells[0, 0].SpanCols = 2;

                        headerTable.Rows[0].Style.Font = reportFontBold;

                        // The "as string" cast yields null for a DBNull or non-string User value
                        // instead of throwing.
                        headerTable.Cells[0, 0].Text = rows[i]["User"] as string;
                        // A DBNull Created value makes this cast throw.
                        headerTable.Cells[0, 2].Text = ((DateTime)rows[i]["Created"]).ToString("g");

                        pdoc.Body.Children.Add(headerTable);

                        RenderParagraph noteParagraph = new RenderParagraph(reportFont, Color.Black);
                        // The two newlines leave a gap before the next heading. A DBNull note
                        // concatenates as an empty string.
                        noteParagraph.Content.AddText(rows[i]["Notes"] + "\n\n");

                        // Notes flow on one after another without page breaks.
                        noteParagraph.BreakBefore = BreakEnum.None;
                        noteParagraph.BreakAfter = BreakEnum.None;

                        pdoc.Body.Children.Add(noteParagraph);
                    }
                    break;
			}
		}
		
		/// <summary>
		/// Returns the SFC pages of every controller, in project order, followed by the SFC pages
		/// among the unassigned pages. Top-level nodes that are not controllers are skipped.
		/// </summary>
		private List<ProjectNode> getPages() {
			List<ProjectNode> pages = new List<ProjectNode>();
			
			foreach (ProjectNode controllerNode in QBProject.Instance.Pages.Nodes) {
				if (controllerNode is ControllerNode) {
					// Every child of a controller node must be an SFCPageNode, since the foreach
					// cast throws otherwise. Controller pages come before unassigned pages.
					foreach (SFCPageNode sfcNode in controllerNode.Nodes) {
						pages.Add(sfcNode);
					}
				}
			}
			
			// Only SFCPageNode entries among the unassigned pages are kept; other entries are
			// skipped without error.
			foreach (ProjectNode orphanNode in QBProject.Instance.UnassignedPages.Nodes) {
				if (orphanNode is SFCPageNode) {
					pages.Add(orphanNode as SFCPageNode);
				}
			}
			
			return pages;
		}
		
        /// <summary>
        /// Adds a "resimages" field to the report, carrying the resource image list in Tag and its
        /// first image as the picture. It also turns off the report's own outline entries.
        /// </summary>
        private void addSubFields(C1Report c1Report)
        {
            c1Report.OutlineRootLevel = -1;

            C1.C1Report.Field field = new C1.C1Report.Field();
            field.Name = "resimages";
            field.Tag = QBMain.MainForm.resIL.Images;
            // The image list must hold at least one image. The whole list travels in Tag.
            field.Picture = QBMain.MainForm.resIL.Images[0];
            c1Report.Fields.Add(field);
        }

        private void groupBy(C1Report c1Report, string group1, string group2, string aux, string sort1, string sort2, bool code)
        {
            // Both groups set keeps both levels. One set keeps only "group1" with whichever value
            // was given. Neither set removes both levels. The definition must contain groups
            // group1, group2, sort1 and sort2 and fields timage, nameCtl, aux, subrep1 and
            // subrep2. group1 and group2 must not be null.
            if (group1.Length > 0 && group2.Length > 0)
            {
                c1Report.Groups["group1"].GroupBy = group1;
                c1Report.Groups["group2"].GroupBy = group2;
                c1Report.Sections["Detail"].Fields["aux"].Text = aux;
                c1Report.Groups["sort1"].GroupBy = sort1;
                c1Report.Groups["sort2"].GroupBy = sort2;
                // subrep1 is shown only when code is true, while subrep2 is shown in every branch.
                c1Report.Fields["subrep1"].Visible = code;
                c1Report.Fields["subrep2"].Visible = true;
            }
            else if (group1.Length > 0 && group2.Length == 0 || group2.Length > 0 && group1.Length == 0)
            {
                // Whichever value was given drives the remaining group1 level. For example, with
                // group1 empty and group2 set, group1 takes group2's value.
                string group = group1.Length > 0 ? group1 : group2;
                c1Report.Groups.Remove("group2");
                c1Report.Groups["group1"].GroupBy = group;
                // Removing one group level shifts each detail field left by 360 twips (0.25in),
                // which is one group indent.
                c1Report.Sections["Detail"].Fields["timage"].Left -= 360;
                c1Report.Sections["Detail"].Fields["nameCtl"].Left -= 360;
                c1Report.Sections["Detail"].Fields["aux"].Left -= 360;
                c1Report.Sections["Detail"].Fields["subrep1"].Left -= 360;
                c1Report.Sections["Detail"].Fields["subrep2"].Left -= 360;
                c1Report.Sections["Detail"].Fields["aux"].Text = aux;
                c1Report.Groups["sort1"].GroupBy = sort1;
                c1Report.Groups["sort2"].GroupBy = sort2;
                c1Report.Fields["subrep1"].Visible = code;
                c1Report.Fields["subrep2"].Visible = true;
            }
            else
            {
                c1Report.Groups.Remove("group1");
                c1Report.Groups.Remove("group2");
                // Removing both group levels shifts each detail field left by 720 twips (0.5in),
                // which is two group indents of 360.
                c1Report.Sections["Detail"].Fields["timage"].Left -= 720;
                c1Report.Sections["Detail"].Fields["nameCtl"].Left -= 720;
                c1Report.Sections["Detail"].Fields["aux"].Left -= 720;
                c1Report.Sections["Detail"].Fields["subrep1"].Left -= 720;
                c1Report.Sections["Detail"].Fields["subrep2"].Left -= 720;
                c1Report.Sections["Detail"].Fields["aux"].Text = aux;
                c1Report.Groups["sort1"].GroupBy = sort1;
                c1Report.Groups["sort2"].GroupBy = sort2;
                c1Report.Fields["subrep1"].Visible = code;
                c1Report.Fields["subrep2"].Visible = true;
            }
        }
		
		/// <summary>
		/// Runs on every close request. Reader windows close at once, and editor windows go through
		/// the busy check and re-enable the tool.
		/// </summary>
		private void QBReport_FormClosing(object sender, FormClosingEventArgs e) {
            if (Reader)
                return;

			// Closing is refused while the worker runs, because it still calls Invoke on this
			// form.
			if (bw.IsBusy) {
				e.Cancel = true;
				return;
			}

			// Closing the preview re-enables the main window's Print Configuration tool. Reader
			// windows skip this.
			QBMain.MainForm.utm.Tools["Print Configuration"].SharedProps.Enabled = true;
		}

        /// <summary>
        /// Runs only in editor windows, since only they attach this handler.
        /// </summary>
        private void PreviewPane_UserHyperlinkJump(object sender, HyperlinkEventArgs e)
        {
            // Links without QBReportHL data are ignored, and only the "IVObject" type is handled.
            QBReportHL linkInfo = e.Hyperlink.UserData as QBReportHL;
            if (linkInfo == null)
            {
                return;
            }

            switch (linkInfo.Type)
            {
                case "IVObject":
                    // Data that is not an IVObject is ignored.
                    IVObject obj = linkInfo.Data as IVObject;

                    if (obj != null)
                    {
                        // Switches the main window to the object's page, selects the object and
                        // scrolls it into view.
                        QBMain.MainForm.changePage(obj.Page);
                        QBMain.MainForm.projView.Selection.Clear();
                        QBMain.MainForm.projView.Selection.Add(obj.GoObject);
                        QBMain.MainForm.projView.ScrollRectangleToVisible(obj.GoObject.Bounds);
                        // Brings the main window to the front so the new selection is visible.
                        QBMain.MainForm.Activate();
                    }

                    break;
            }
        }

        /// <summary>
        /// Creates a report document node under the project's document pages and stores the shown
        /// document in it as text.
        /// </summary>
        private void saveAsPD_Click(object sender, EventArgs e)
        {
            // The new name is built from the prefix "Report " and checked against the existing
            // document pages.
            string name = NodeUtils.generateUniqueByText("Report ", QBProject.Instance.DocPages);
            DocumentNode docNode = new DocumentNode(name, DocumentNode.DocumentTypeEnum.report);

            // The node is added to the project before its content is saved into it.
            QBProject.Instance.DocPages.Nodes.Add(docNode);
            // Marks the project as edited so the new document node is saved with it.
            QBProject.Instance.edited = true;

            // The document is written into memory only. Its bytes become the string stored in the
            // node.
            MemoryStream stream = new MemoryStream();
            ((C1PrintDocument)preview.PreviewPane.Document).Save(stream);
            // The document is turned into a UTF-8 string, and ReaderInstance decodes it with the
            // same encoding.
            docNode.Save(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
        }
	}
	
}
