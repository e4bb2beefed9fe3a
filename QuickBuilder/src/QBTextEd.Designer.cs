namespace QuickBuilder
{
	partial class QBTextEd
	{
		private System.ComponentModel.IContainer components;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager utm;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _QSTextEd_Toolbars_Dock_Area_Left;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _QSTextEd_Toolbars_Dock_Area_Right;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _QSTextEd_Toolbars_Dock_Area_Top;
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _QSTextEd_Toolbars_Dock_Area_Bottom;
		private System.Windows.Forms.Panel bottomPanel;
		private TXTextControl.StatusBar sbar;
		private System.Windows.Forms.Panel mainPanel;
		private TXTextControl.TextControl tc;
		private TXTextControl.RulerBar rbar;
		private System.Windows.Forms.ImageList til;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("File");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Save");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Discard Changes");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar2 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Edit");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Cut");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Paste");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Undo");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Redo");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar3 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Formatting");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Normal");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Bold");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Italic");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Underline");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Left");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Center");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Right");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Justify");
			Infragistics.Win.UltraWinToolbars.ComboBoxTool comboBoxTool1 = new Infragistics.Win.UltraWinToolbars.ComboBoxTool("Font Size");
			Infragistics.Win.UltraWinToolbars.FontListTool fontListTool1 = new Infragistics.Win.UltraWinToolbars.FontListTool("Font");
			Infragistics.Win.UltraWinToolbars.ComboBoxTool comboBoxTool2 = new Infragistics.Win.UltraWinToolbars.ComboBoxTool("Zoom");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Paragraph Format");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Bullets Numbering");
			Infragistics.Win.UltraWinToolbars.PopupColorPickerTool popupColorPickerTool1 = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Foreground Color");
			Infragistics.Win.UltraWinToolbars.PopupColorPickerTool popupColorPickerTool2 = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Background Color");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar4 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Search");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Find");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Replace");
			Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar5 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("Table");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool20 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Table");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool21 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Table Properties");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete Table");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool23 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Column Left");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool24 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Column Right");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool25 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Row Above");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool26 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Row Below");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool27 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete Column");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool28 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete Row");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool29 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Select Table");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool30 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Select Row");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool31 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Select Cell");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool32 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Save");
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool33 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Discard Changes");
			Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool34 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Cut");
			Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool35 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Copy");
			Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool36 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Paste");
			Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool37 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Undo");
			Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool38 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Redo");
			Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool39 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Bold");
			Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool40 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Italic");
			Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool41 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Underline");
			Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool42 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Left");
			Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool43 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Center");
			Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool44 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Right");
			Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool45 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Justify");
			Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ComboBoxTool comboBoxTool3 = new Infragistics.Win.UltraWinToolbars.ComboBoxTool("Font Size");
			Infragistics.Win.ValueList valueList1 = new Infragistics.Win.ValueList(0);
			Infragistics.Win.ValueListItem valueListItem1 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem2 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem3 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem4 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem5 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem6 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem7 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem8 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem9 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem10 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem11 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem12 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem13 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem14 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem15 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem16 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.UltraWinToolbars.FontListTool fontListTool2 = new Infragistics.Win.UltraWinToolbars.FontListTool("Font");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool46 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Normal");
			Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ComboBoxTool comboBoxTool4 = new Infragistics.Win.UltraWinToolbars.ComboBoxTool("Zoom");
			Infragistics.Win.ValueList valueList2 = new Infragistics.Win.ValueList(0);
			Infragistics.Win.ValueListItem valueListItem17 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem18 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem19 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem20 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem21 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem22 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.ValueListItem valueListItem23 = new Infragistics.Win.ValueListItem();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool47 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Paragraph Format");
			Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool48 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Bullets Numbering");
			Infragistics.Win.Appearance appearance17 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.PopupColorPickerTool popupColorPickerTool3 = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Foreground Color");
			Infragistics.Win.UltraWinToolbars.PopupColorPickerTool popupColorPickerTool4 = new Infragistics.Win.UltraWinToolbars.PopupColorPickerTool("Background Color");
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool49 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Find");
			Infragistics.Win.Appearance appearance18 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool50 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Replace");
			Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool51 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Table");
			Infragistics.Win.Appearance appearance20 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool52 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Table Properties");
			Infragistics.Win.Appearance appearance21 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool53 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Column Left");
			Infragistics.Win.Appearance appearance22 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool54 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Column Right");
			Infragistics.Win.Appearance appearance23 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool55 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Row Above");
			Infragistics.Win.Appearance appearance24 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool56 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Insert Row Below");
			Infragistics.Win.Appearance appearance25 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool57 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete Column");
			Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool58 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete Row");
			Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool59 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Delete Table");
			Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool60 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Select Table");
			Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool61 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Select Row");
			Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
			Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool62 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Select Cell");
			Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBTextEd));
			this.utm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
			this.til = new System.Windows.Forms.ImageList(this.components);
			this._QSTextEd_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._QSTextEd_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._QSTextEd_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this._QSTextEd_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
			this.mainPanel = new System.Windows.Forms.Panel();
			this.tc = new TXTextControl.TextControl();
			this.rbar = new TXTextControl.RulerBar();
			this.bottomPanel = new System.Windows.Forms.Panel();
			this.sbar = new TXTextControl.StatusBar();
			((System.ComponentModel.ISupportInitialize)(this.utm)).BeginInit();
			this.mainPanel.SuspendLayout();
			this.bottomPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// utm
			// 
			this.utm.DesignerFlags = 1;
			this.utm.DockWithinContainer = this;
			this.utm.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
			this.utm.ImageListSmall = this.til;
			this.utm.ShowFullMenusDelay = 500;
			this.utm.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
			ultraToolbar1.DockedColumn = 0;
			ultraToolbar1.DockedRow = 0;
			ultraToolbar1.FloatingSize = new System.Drawing.Size(144, 24);
			ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool1,
				buttonTool2});
			ultraToolbar1.Text = "File";
			ultraToolbar2.DockedColumn = 1;
			ultraToolbar2.DockedRow = 0;
			ultraToolbar2.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool3,
				buttonTool4,
				buttonTool5,
				buttonTool6,
				buttonTool7});
			ultraToolbar2.Text = "Edit";
			ultraToolbar3.DockedColumn = 0;
			ultraToolbar3.DockedRow = 1;
			ultraToolbar3.FloatingSize = new System.Drawing.Size(630, 24);
			buttonTool9.InstanceProps.IsFirstInGroup = true;
			buttonTool12.InstanceProps.IsFirstInGroup = true;
			buttonTool16.InstanceProps.IsFirstInGroup = true;
			popupColorPickerTool1.InstanceProps.IsFirstInGroup = true;
			ultraToolbar3.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool8,
				buttonTool9,
				buttonTool10,
				buttonTool11,
				buttonTool12,
				buttonTool13,
				buttonTool14,
				buttonTool15,
				comboBoxTool1,
				fontListTool1,
				comboBoxTool2,
				buttonTool16,
				buttonTool17,
				popupColorPickerTool1,
				popupColorPickerTool2});
			ultraToolbar3.Text = "Formatting";
			ultraToolbar4.DockedColumn = 2;
			ultraToolbar4.DockedRow = 0;
			ultraToolbar4.FloatingSize = new System.Drawing.Size(144, 24);
			ultraToolbar4.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool18,
				buttonTool19});
			ultraToolbar4.Text = "Search";
			ultraToolbar5.DockedColumn = 0;
			ultraToolbar5.DockedRow = 2;
			buttonTool23.InstanceProps.IsFirstInGroup = true;
			buttonTool27.InstanceProps.IsFirstInGroup = true;
			buttonTool29.InstanceProps.IsFirstInGroup = true;
			ultraToolbar5.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool20,
				buttonTool21,
				buttonTool22,
				buttonTool23,
				buttonTool24,
				buttonTool25,
				buttonTool26,
				buttonTool27,
				buttonTool28,
				buttonTool29,
				buttonTool30,
				buttonTool31});
			ultraToolbar5.Text = "Table";
			this.utm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
				ultraToolbar1,
				ultraToolbar2,
				ultraToolbar3,
				ultraToolbar4,
				ultraToolbar5});
			appearance1.Image = resources.GetObject("appearance1.Image");
			buttonTool32.SharedPropsInternal.AppearancesSmall.Appearance = appearance1;
			buttonTool32.SharedPropsInternal.Caption = "Save";
			appearance2.Image = resources.GetObject("appearance2.Image");
			buttonTool33.SharedPropsInternal.AppearancesSmall.Appearance = appearance2;
			buttonTool33.SharedPropsInternal.Caption = "Discard Changes";
			appearance3.Image = resources.GetObject("appearance3.Image");
			buttonTool34.SharedPropsInternal.AppearancesSmall.Appearance = appearance3;
			buttonTool34.SharedPropsInternal.Caption = "Cut";
			appearance4.Image = resources.GetObject("appearance4.Image");
			buttonTool35.SharedPropsInternal.AppearancesSmall.Appearance = appearance4;
			buttonTool35.SharedPropsInternal.Caption = "Copy";
			appearance5.Image = resources.GetObject("appearance5.Image");
			buttonTool36.SharedPropsInternal.AppearancesSmall.Appearance = appearance5;
			buttonTool36.SharedPropsInternal.Caption = "Paste";
			appearance6.Image = resources.GetObject("appearance6.Image");
			buttonTool37.SharedPropsInternal.AppearancesSmall.Appearance = appearance6;
			buttonTool37.SharedPropsInternal.Caption = "Undo";
			appearance7.Image = resources.GetObject("appearance7.Image");
			buttonTool38.SharedPropsInternal.AppearancesSmall.Appearance = appearance7;
			buttonTool38.SharedPropsInternal.Caption = "Redo";
			appearance8.Image = resources.GetObject("appearance8.Image");
			buttonTool39.SharedPropsInternal.AppearancesSmall.Appearance = appearance8;
			buttonTool39.SharedPropsInternal.Caption = "Bold";
			buttonTool39.Tag = 0;
			appearance9.Image = resources.GetObject("appearance9.Image");
			buttonTool40.SharedPropsInternal.AppearancesSmall.Appearance = appearance9;
			buttonTool40.SharedPropsInternal.Caption = "Italic";
			buttonTool40.Tag = 2;
			appearance10.Image = resources.GetObject("appearance10.Image");
			buttonTool41.SharedPropsInternal.AppearancesSmall.Appearance = appearance10;
			buttonTool41.SharedPropsInternal.Caption = "Underline";
			buttonTool41.Tag = 4;
			appearance11.Image = resources.GetObject("appearance11.Image");
			buttonTool42.SharedPropsInternal.AppearancesSmall.Appearance = appearance11;
			buttonTool42.SharedPropsInternal.Caption = "Left";
			buttonTool42.Tag = 6;
			appearance12.Image = resources.GetObject("appearance12.Image");
			buttonTool43.SharedPropsInternal.AppearancesSmall.Appearance = appearance12;
			buttonTool43.SharedPropsInternal.Caption = "Center";
			buttonTool43.Tag = 8;
			appearance13.Image = resources.GetObject("appearance13.Image");
			buttonTool44.SharedPropsInternal.AppearancesSmall.Appearance = appearance13;
			buttonTool44.SharedPropsInternal.Caption = "Right";
			buttonTool44.Tag = 10;
			appearance14.Image = resources.GetObject("appearance14.Image");
			buttonTool45.SharedPropsInternal.AppearancesSmall.Appearance = appearance14;
			buttonTool45.SharedPropsInternal.Caption = "Justify";
			buttonTool45.Tag = 12;
			comboBoxTool3.DropDownStyle = Infragistics.Win.DropDownStyle.Default;
			comboBoxTool3.SharedPropsInternal.Caption = "Font Size";
			comboBoxTool3.SharedPropsInternal.Width = 52;
			valueListItem1.DataValue = "8";
			valueListItem2.DataValue = "9";
			valueListItem3.DataValue = "10";
			valueListItem4.DataValue = "11";
			valueListItem5.DataValue = "12";
			valueListItem6.DataValue = "14";
			valueListItem7.DataValue = "16";
			valueListItem8.DataValue = "18";
			valueListItem9.DataValue = "24";
			valueListItem10.DataValue = "30";
			valueListItem11.DataValue = "36";
			valueListItem12.DataValue = "48";
			valueListItem13.DataValue = "60";
			valueListItem14.DataValue = "72";
			valueListItem15.DataValue = "84";
			valueListItem16.DataValue = "96";
			valueList1.ValueListItems.AddRange(new Infragistics.Win.ValueListItem[] {
				valueListItem1,
				valueListItem2,
				valueListItem3,
				valueListItem4,
				valueListItem5,
				valueListItem6,
				valueListItem7,
				valueListItem8,
				valueListItem9,
				valueListItem10,
				valueListItem11,
				valueListItem12,
				valueListItem13,
				valueListItem14,
				valueListItem15,
				valueListItem16});
			comboBoxTool3.ValueList = valueList1;
			fontListTool2.SharedPropsInternal.Caption = "Font";
			appearance15.Image = resources.GetObject("appearance15.Image");
			buttonTool46.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
			buttonTool46.SharedPropsInternal.Caption = "Normal";
			comboBoxTool4.SharedPropsInternal.Caption = "Zoom";
			comboBoxTool4.SharedPropsInternal.Width = 60;
			valueListItem17.DataValue = "25%";
			valueListItem18.DataValue = "50%";
			valueListItem19.DataValue = "75%";
			valueListItem20.DataValue = "100%";
			valueListItem21.DataValue = "150%";
			valueListItem22.DataValue = "200%";
			valueListItem23.DataValue = "300%";
			valueList2.ValueListItems.AddRange(new Infragistics.Win.ValueListItem[] {
				valueListItem17,
				valueListItem18,
				valueListItem19,
				valueListItem20,
				valueListItem21,
				valueListItem22,
				valueListItem23});
			comboBoxTool4.ValueList = valueList2;
			appearance16.Image = resources.GetObject("appearance16.Image");
			buttonTool47.SharedPropsInternal.AppearancesSmall.Appearance = appearance16;
			buttonTool47.SharedPropsInternal.Caption = "Paragraph Format";
			appearance17.Image = resources.GetObject("appearance17.Image");
			buttonTool48.SharedPropsInternal.AppearancesSmall.Appearance = appearance17;
			buttonTool48.SharedPropsInternal.Caption = "Bullets & Numbering";
			popupColorPickerTool3.SharedPropsInternal.Caption = "Foreground Color";
			popupColorPickerTool4.SharedPropsInternal.Caption = "Background Color";
			appearance18.Image = resources.GetObject("appearance18.Image");
			buttonTool49.SharedPropsInternal.AppearancesSmall.Appearance = appearance18;
			buttonTool49.SharedPropsInternal.Caption = "Find";
			appearance19.Image = resources.GetObject("appearance19.Image");
			buttonTool50.SharedPropsInternal.AppearancesSmall.Appearance = appearance19;
			buttonTool50.SharedPropsInternal.Caption = "Replace";
			appearance20.Image = resources.GetObject("appearance20.Image");
			buttonTool51.SharedPropsInternal.AppearancesSmall.Appearance = appearance20;
			buttonTool51.SharedPropsInternal.Caption = "Insert Table";
			appearance21.Image = resources.GetObject("appearance21.Image");
			buttonTool52.SharedPropsInternal.AppearancesSmall.Appearance = appearance21;
			buttonTool52.SharedPropsInternal.Caption = "Table Properties";
			appearance22.Image = resources.GetObject("appearance22.Image");
			buttonTool53.SharedPropsInternal.AppearancesSmall.Appearance = appearance22;
			buttonTool53.SharedPropsInternal.Caption = "Insert Column Left";
			appearance23.Image = resources.GetObject("appearance23.Image");
			buttonTool54.SharedPropsInternal.AppearancesSmall.Appearance = appearance23;
			buttonTool54.SharedPropsInternal.Caption = "Insert Column Right";
			appearance24.Image = resources.GetObject("appearance24.Image");
			buttonTool55.SharedPropsInternal.AppearancesSmall.Appearance = appearance24;
			buttonTool55.SharedPropsInternal.Caption = "Insert Row Above";
			appearance25.Image = resources.GetObject("appearance25.Image");
			buttonTool56.SharedPropsInternal.AppearancesSmall.Appearance = appearance25;
			buttonTool56.SharedPropsInternal.Caption = "Insert Row Below";
			appearance26.Image = resources.GetObject("appearance26.Image");
			buttonTool57.SharedPropsInternal.AppearancesSmall.Appearance = appearance26;
			buttonTool57.SharedPropsInternal.Caption = "Delete Column";
			appearance27.Image = resources.GetObject("appearance27.Image");
			buttonTool58.SharedPropsInternal.AppearancesSmall.Appearance = appearance27;
			buttonTool58.SharedPropsInternal.Caption = "Delete Row";
			appearance28.Image = resources.GetObject("appearance28.Image");
			buttonTool59.SharedPropsInternal.AppearancesSmall.Appearance = appearance28;
			buttonTool59.SharedPropsInternal.Caption = "Delete Table";
			appearance29.Image = resources.GetObject("appearance29.Image");
			buttonTool60.SharedPropsInternal.AppearancesSmall.Appearance = appearance29;
			buttonTool60.SharedPropsInternal.Caption = "Select Table";
			appearance30.Image = resources.GetObject("appearance30.Image");
			buttonTool61.SharedPropsInternal.AppearancesSmall.Appearance = appearance30;
			buttonTool61.SharedPropsInternal.Caption = "Select Row";
			appearance31.Image = resources.GetObject("appearance31.Image");
			buttonTool62.SharedPropsInternal.AppearancesSmall.Appearance = appearance31;
			buttonTool62.SharedPropsInternal.Caption = "Select Cell";
			this.utm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
				buttonTool32,
				buttonTool33,
				buttonTool34,
				buttonTool35,
				buttonTool36,
				buttonTool37,
				buttonTool38,
				buttonTool39,
				buttonTool40,
				buttonTool41,
				buttonTool42,
				buttonTool43,
				buttonTool44,
				buttonTool45,
				comboBoxTool3,
				fontListTool2,
				buttonTool46,
				comboBoxTool4,
				buttonTool47,
				buttonTool48,
				popupColorPickerTool3,
				popupColorPickerTool4,
				buttonTool49,
				buttonTool50,
				buttonTool51,
				buttonTool52,
				buttonTool53,
				buttonTool54,
				buttonTool55,
				buttonTool56,
				buttonTool57,
				buttonTool58,
				buttonTool59,
				buttonTool60,
				buttonTool61,
				buttonTool62});
			this.utm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.utm_ToolClick);
			this.utm.ToolValueChanged += new Infragistics.Win.UltraWinToolbars.ToolEventHandler(this.utm_ToolValueChanged);
			// 
			// til
			// 
			this.til.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("til.ImageStream")));
			this.til.TransparentColor = System.Drawing.Color.Transparent;
			this.til.Images.SetKeyName(0, "text_bold.png");
			this.til.Images.SetKeyName(1, "text_bold_h.png");
			this.til.Images.SetKeyName(2, "text_italics.png");
			this.til.Images.SetKeyName(3, "text_italics_h.png");
			this.til.Images.SetKeyName(4, "text_underlined.png");
			this.til.Images.SetKeyName(5, "text_underlined_h.png");
			this.til.Images.SetKeyName(6, "text_align_left.png");
			this.til.Images.SetKeyName(7, "text_align_left_h.png");
			this.til.Images.SetKeyName(8, "text_align_center.png");
			this.til.Images.SetKeyName(9, "text_align_center_h.png");
			this.til.Images.SetKeyName(10, "text_align_right.png");
			this.til.Images.SetKeyName(11, "text_align_right_h.png");
			this.til.Images.SetKeyName(12, "text_align_justified.png");
			this.til.Images.SetKeyName(13, "text_align_justified_h.png");
			// 
			// _QSTextEd_Toolbars_Dock_Area_Left
			// 
			this._QSTextEd_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._QSTextEd_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this._QSTextEd_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
			this._QSTextEd_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
			this._QSTextEd_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 84);
			this._QSTextEd_Toolbars_Dock_Area_Left.Name = "_QSTextEd_Toolbars_Dock_Area_Left";
			this._QSTextEd_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 605);
			this._QSTextEd_Toolbars_Dock_Area_Left.ToolbarsManager = this.utm;
			// 
			// _QSTextEd_Toolbars_Dock_Area_Right
			// 
			this._QSTextEd_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._QSTextEd_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this._QSTextEd_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
			this._QSTextEd_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
			this._QSTextEd_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(839, 84);
			this._QSTextEd_Toolbars_Dock_Area_Right.Name = "_QSTextEd_Toolbars_Dock_Area_Right";
			this._QSTextEd_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 605);
			this._QSTextEd_Toolbars_Dock_Area_Right.ToolbarsManager = this.utm;
			// 
			// _QSTextEd_Toolbars_Dock_Area_Top
			// 
			this._QSTextEd_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._QSTextEd_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this._QSTextEd_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
			this._QSTextEd_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
			this._QSTextEd_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
			this._QSTextEd_Toolbars_Dock_Area_Top.Name = "_QSTextEd_Toolbars_Dock_Area_Top";
			this._QSTextEd_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(839, 84);
			this._QSTextEd_Toolbars_Dock_Area_Top.ToolbarsManager = this.utm;
			// 
			// _QSTextEd_Toolbars_Dock_Area_Bottom
			// 
			this._QSTextEd_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
			this._QSTextEd_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this._QSTextEd_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
			this._QSTextEd_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
			this._QSTextEd_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 689);
			this._QSTextEd_Toolbars_Dock_Area_Bottom.Name = "_QSTextEd_Toolbars_Dock_Area_Bottom";
			this._QSTextEd_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(839, 0);
			this._QSTextEd_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.utm;
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.tc);
			this.mainPanel.Controls.Add(this.rbar);
			this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainPanel.Location = new System.Drawing.Point(0, 84);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 19);
			this.mainPanel.Size = new System.Drawing.Size(839, 605);
			this.mainPanel.TabIndex = 9;
			// 
			// tc
			// 
			this.tc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tc.Font = new System.Drawing.Font("Arial", 10F);
			this.tc.HideSelection = false;
			this.tc.Location = new System.Drawing.Point(0, 25);
			this.tc.Name = "tc";
			this.tc.Size = new System.Drawing.Size(839, 561);
			this.tc.TabIndex = 1;
			this.tc.ViewMode = TXTextControl.ViewMode.PageView;
			this.tc.InputPositionChanged += new System.EventHandler(this.tc_InputPositionChanged);
			this.tc.Changed += new System.EventHandler(this.tc_Changed);
			this.tc.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tc_KeyDown);
			this.tc.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tc_KeyPress);
			// 
			// rbar
			// 
			this.rbar.Dock = System.Windows.Forms.DockStyle.Top;
			this.rbar.Location = new System.Drawing.Point(0, 0);
			this.rbar.Name = "rbar";
			this.rbar.Size = new System.Drawing.Size(839, 25);
			this.rbar.TabIndex = 0;
			// 
			// bottomPanel
			// 
			this.bottomPanel.AutoSize = true;
			this.bottomPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bottomPanel.Controls.Add(this.sbar);
			this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 670);
			this.bottomPanel.Margin = new System.Windows.Forms.Padding(0);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(839, 19);
			this.bottomPanel.TabIndex = 10;
			// 
			// sbar
			// 
			this.sbar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.sbar.Location = new System.Drawing.Point(0, 0);
			this.sbar.Name = "sbar";
			this.sbar.Size = new System.Drawing.Size(839, 19);
			this.sbar.TabIndex = 0;
			// 
			// QBTextEd
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(839, 689);
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.mainPanel);
			this.Controls.Add(this._QSTextEd_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._QSTextEd_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._QSTextEd_Toolbars_Dock_Area_Top);
			this.Controls.Add(this._QSTextEd_Toolbars_Dock_Area_Bottom);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "QBTextEd";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Project Document Editor";
			this.Load += new System.EventHandler(this.QBTextEd_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.QSTextEd_FormClosed);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.QSTextEd_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.utm)).EndInit();
			this.mainPanel.ResumeLayout(false);
			this.bottomPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
