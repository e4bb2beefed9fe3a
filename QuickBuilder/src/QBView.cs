/*
 * Provides the diagram view for SFC charts: a GoView subclass that sets up the grid, selection
 * colours and custom mouse tools, renders documents for reports, and keeps step IDs unique
 * whenever links change. It keeps its own clipboard in the clip document. Copy, paste,
 * CanEditPaste and library drag-and-drop all read or swap that document, and
 * PasteCollectionResolver holds cloned resources that travel with it. New objects arrive by two
 * routes. addObject places and links a new object next to the selection. addObjectFromEditor finds
 * the step under the editor caret through getCurrentEditorStep, links the new object in, then
 * writes a matching header into the editor text. FinishTransaction, Undo, Redo and selection
 * changes all call updateControls to refresh the main form.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using ActiproSoftware.SyntaxEditor;
using Northwoods.Go;
using QuickBuilder.Util;
using QuickBuilder.QS;
using QuickBuilder.SFC;

using QuickBuilder.ProjectResources;

namespace QuickBuilder
{
	/// <summary>
	/// Every instance, including the off-screen one built for printing, runs init from the
	/// constructor.
	/// </summary>
	[Serializable]
	public class QBView : GoView
	{
		/// <summary>
		/// Private clipboard document, separate from the system clipboard. CopyToClipboard fills
		/// it, PasteFromClipboard copies from it, CanEditPaste allows paste only while it holds
		/// objects, and OnDragDrop swaps it out for a library item's document for the length of a
		/// drop.
		/// </summary>
		public SFCDocument clip = new SFCDocument();

		public QBView()
		{
			init();
		}

		internal void init()
		{
			// With both thresholds at zero no zoom level counts as too small, so objects are
			// painted in full even when zoomed far out.
			PaintGreekScale =	0;
			PaintNothingScale = 0;
			// minimize flickering
			SmoothingMode = SmoothingMode.AntiAlias;
			InterpolationMode = InterpolationMode.Default;
			// use special dragging tool
			DefaultTool = new DefaultMouseTool(this);
			// Group later looks up SubGraphDraggingTool with FindMouseTool and casts the result,
			// so this replacement must stay registered.
			ReplaceMouseTool(typeof(GoToolDragging), new SubGraphDraggingTool(this));
			ReplaceMouseTool(typeof(GoToolManager), DefaultTool);
			// Setup grid
			setGrid();
			DragsRealtime = true;
			PrimarySelectionColor = Color.Red;
			SecondarySelectionColor = Color.DarkRed;
			// Reusing the primary colour when the view lacks focus keeps the selection red after
			// focus moves elsewhere.
			NoFocusSelectionColor = PrimarySelectionColor;
			// minimize flickering
			SmoothingMode = SmoothingMode.AntiAlias;
			InterpolationMode = InterpolationMode.Bicubic;
		}

		/// <summary>
		/// Builds a throwaway view for rendering. isPrinting makes PaintBackgroundDecoration skip
		/// its work, and clearing the grid style keeps grid dots out of the output.
		/// </summary>
		public static QBView getPaintView(GoDocument doc)
		{
			QBView v = new QBView();
			if (doc!=null) v.Document = doc;
			v.isPrinting = true;
			v.GridStyle = GoViewGridStyle.None;
			return v;
		}
		/// <summary>
		/// Renders a whole document into an external Graphics such as a report page, scaled by the
		/// project's ScaleSFC; with a scale of 0.5, a 1000-unit-wide document fills 500 units of
		/// the target.
		/// </summary>
		public static void PaintView(Graphics g, GoDocument doc)
		{
			QBView v = getPaintView(doc);
			// do some initialization
			RectangleF newBounds = new RectangleF(0, 0,	doc.Size.Width,	doc.Size.Height);
			float scale = (float)QBProject.Instance.ReportConfiguration.ScaleSFC;
			g.ScaleTransform(scale,scale);
			g.SmoothingMode = v.SmoothingMode;
			g.InterpolationMode = v.InterpolationMode;
			// First pen doesn't draw for some reason
			g.DrawLine(
				Pens.Transparent,
				0,
				0,
				0,
				0);   
			v.PaintObjects(
				true, 
				true, 
				g, 
				newBounds);
		}
		/// <summary>
		/// While printing, the grid and other background decoration are skipped, leaving only the
		/// objects.
		/// </summary>
		protected override void PaintBackgroundDecoration(Graphics g, RectangleF clipRect)
		{
			if(isPrinting) return;
			base.PaintBackgroundDecoration (g, clipRect);
		}
		/// <summary>
		/// Searches from the hovered object up its parent chain for the first non-null tooltip, so
		/// a text label inside a node shows the node's tip.
		/// </summary>
		public override void DoToolTipObject(GoObject obj)
		{
			// this function is a modified version of the Northwoods version to work with
			// graphs too. The Northwoods version prevents tooltips from appearing on text

			// Get ToolTip
			string oldTip = ToolTip.GetToolTip(this);
			string tip = null;

			// walk up chain of parents
			for (; obj != null; obj = obj.Parent)
			{
				tip = obj.GetToolTip(this);
				if (tip != null) break;
			}

			// no tooltip, clear it
			if (tip == null) tip = "";

			// The ToolTip text is reset only when it actually changes.
			if (tip != oldTip)
			{
				ToolTip.SetToolTip(this, tip);
			}

			// After the loop, obj is the object that supplied the tip, or null when none did,
			// which leaves the title empty; goto and done blocks get no title either.
			if (obj is SFCBase && !(obj is SFCGoto) && !(obj is SFCDone))
			{
				SFCBase B = obj as SFCBase;

				ToolTip.ToolTipTitle = B.FullName;
			}
			else
			{
				ToolTip.ToolTipTitle = null;
			}
		}
		/// <summary>
		/// Dragging and resizing both jump to 10-unit cells, with the grid anchored at the document
		/// origin.
		/// </summary>
		private void setGrid()
		{
			GridSnapResize = GoViewSnapStyle.Jump;
			GridSnapDrag = GoViewSnapStyle.Jump;
			GridLineColor = Color.LightGray;
			GridOrigin = new PointF(0, 0);
			GridCellSize = new SizeF(10, 10);
			GridStyle = GoViewGridStyle.Dot;
		}
		/// <summary>
		/// Draws the page boundaries of the printed report over the diagram. Page size comes from
		/// the project's page settings, or 850 by 1100 with 100-unit margins when there are none.
		/// The report's header and footer height is subtracted, and the result is divided by
		/// ScaleSFC to get document units.
		/// </summary>
		protected void drawPaperGrid(Graphics g, RectangleF clipRect)
		{
			if (QBProject.Instance == null) return;

			int pageW, pageH;
			float printW, printH;
			ConfigGridItemPageSettings _settings;

			if (QBProject.Instance.ConfigGridItemPageSettings != null)
			{
				_settings = QBProject.Instance.ConfigGridItemPageSettings;
				// Landscape swaps width and height.
				pageW = _settings._landscape ? _settings._height : _settings._width;
				pageH = !_settings._landscape ? _settings._height : _settings._width;
				printW = pageW - _settings._left - _settings._right;
				printH = pageH - _settings._top - _settings._bottom - QBReport.getHeaderAndFooterHeight();
			}
			else
			{
				pageW = 850;
				pageH = 1100;
				printW = pageW - 100 - 100;
				printH = pageH - 100 - 100 - QBReport.getHeaderAndFooterHeight();
			}

			float scale = (float)QBProject.Instance.ReportConfiguration.ScaleSFC;

			// Worked example with the defaults: printW = 850 - 200 = 650, so at a scale of 0.5
			// each page spans 1300 document units horizontally.
			float gW = printW/scale;
			float gH = printH/scale;

			// pen to use for drawing
			Pen p = new Pen(this.GridLineColor, this.GridLineWidth);

			// figure out bounds in document space
			float xm = clipRect.X - gW;
			float ym = clipRect.Y - gH;
			float xM = clipRect.X + clipRect.Width + gW;
			float yM = clipRect.Y + clipRect.Height + gH;

			// get the rough and ready corners (virtual points)
			PointF rm = this.FindPaperPoint(new PointF(xm, ym), gW, gH);
			// Both corners are snapped to page-grid points with FindPaperPoint, so the loops below
			// step along real page boundaries.
			PointF rM = this.FindPaperPoint(new PointF(xM, yM), gW, gH);

			// now walk along the X and Y paper lines
			try
			{
				// Lines span only the clip rectangle; any exception thrown while drawing is caught
				// here, ending the drawing without propagating.
				for (float x = rm.X; x < rM.X; x += gW)
					GoShape.DrawLine(g, this, p, x, clipRect.Y, x, clipRect.Y + clipRect.Height);
				for (float y = rm.Y; y < rM.Y; y += gH)
					GoShape.DrawLine(g, this, p, clipRect.X, y, clipRect.X + clipRect.Width, y);
			}
			catch(Exception)
			{

			}
			// cleanup
			p.Dispose();
		}
		/// <summary>
		/// Returns the page-grid corner nearest p, with cells gx by gy anchored at DocumentTopLeft.
		/// It floors p to its cell's top-left corner, compares squared distances to the other three
		/// corners and keeps the smallest; on a tie the earlier candidate wins.
		/// </summary>
		public PointF FindPaperPoint(PointF p, float gx, float gy)
		{
			float X = p.X;
			float Y = p.Y;
			// find the nearest paper-grid point
			float left, top;
			left = DocumentTopLeft.X;
			top = DocumentTopLeft.Y;

			float L = X - left;
			// Example with left 0 and gx 100: X = 260 gives L = 200.
			L = (float)Math.Floor(L / gx) * gx + left;
			float T = Y - top;
			T = (float)Math.Floor(T / gy) * gy + top;

			// see if any corners are closer
			float AbsDX = (X-L)*(X-L) + (Y-T)*(Y-T);
		
			float res_X = L, res_Y = T;
			float l, t;

			l = L + gx;
			t = T;
			// Continuing with Y = 40, gy 100 and T = 0: the top-left corner scores 3600 + 1600 =
			// 5200 and this top-right corner 1600 + 1600 = 3200. The lower corners score 7200 and
			// 5200, so the result is (300, 0).
			float NewAbsDX = (X-l)*(X-l) + (Y-t)*(Y-t);

			if (NewAbsDX < AbsDX)
			{
				AbsDX = NewAbsDX;
				res_X = l;
				res_Y = t;
			}
			l = L;
			t = T + gy;
			NewAbsDX = (X-l)*(X-l) + (Y-t)*(Y-t);
			if (NewAbsDX < AbsDX)
			{
				AbsDX = NewAbsDX;
				res_X = l;
				res_Y = t;
			}

			l = L + gx;
			t = T + gy;
			NewAbsDX = (X-l)*(X-l) + (Y-t)*(Y-t);
			if (NewAbsDX < AbsDX)
			{
				res_X = l;
				res_Y = t;
			}
			return new PointF(res_X, res_Y);
		}

		/// <summary>
		/// A new link may join steps that lack IDs, so names are assigned before the SFC link route
		/// is recomputed.
		/// </summary>
		protected override void OnLinkCreated(GoSelectionEventArgs evt)
		{
			base.OnLinkCreated(evt);
			nameSteps();
			if (evt.GoObject is SFCLink)
			{
				(evt.GoObject as SFCLink).ClearAndUpdateRoute();
			} 
		}

		/// <summary>
		/// Reconnecting a link can bring two steps with the same ID into one connected set, so
		/// naming and conflict resolution run again here.
		/// </summary>
		protected override void OnLinkRelinked(GoSelectionEventArgs evt)
		{
			base.OnLinkRelinked(evt);
			nameSteps();
			if (evt.GoObject is SFCLink)
			{
				(evt.GoObject as SFCLink).ClearAndUpdateRoute();
			}
		}
		public override GoDocument Document
		{
			get
			{
				return base.Document;
			}
			set
			{
				base.Document = value;
			}
		}
		public override float DocScale
		{
			get
			{
				return base.DocScale;
			}
			set
			{
				base.DocScale = value;
				// Below 75 percent zoom the dot grid is hidden: 0.5 hides it, and 0.75 shows it
				// again.
				if (value<0.75f) GridStyle = GoViewGridStyle.None;
				else GridStyle = GoViewGridStyle.Dot;
			}
		}
		/// <summary>
		/// Gives every unnamed step an ID of the form step plus a number from the document's
		/// NextID. Each ID is checked against those already used among objects connected to the
		/// same getTFE entry; goto and done blocks and non-IVObject items are ignored. Returns the
		/// last ID assigned, or an empty string when nothing needed a name, which
		/// addObjectFromEditor uses in its header.
		/// </summary>
		protected string nameSteps()
		{
			string result = "";
			SortedList SL;
			ArrayList AL;
			foreach (GoObject activeTFE in GoUtils.getTFE(this.Document))
			{
				GoCollection news = GoUtils.ComputeConnections(activeTFE);
				SL = new SortedList();
				AL = new ArrayList();
				foreach (GoObject o in news)
				{
					// The entry itself is part of its own connection set and is skipped.
					if (o.Equals(activeTFE)) continue;
					if (o is SFCGoto || o is SFCDone) continue;
					IVObject activeStep = o as IVObject;
					if (activeStep == null) continue;
				
					// Named steps are keyed by ID, and a later step with the same ID overwrites
					// the earlier entry; such duplicates are left to resolveConflicts.
					if (activeStep.Named) SL[activeStep.ID] = activeStep;
					else AL.Add(activeStep);
				}
				foreach (GoObject o in AL)
				{
					// The retry loop ends only when a NextID read gives a number not yet used in
					// this set.
					result = "step"+(this.Document as IVDocument).NextID;
					while (SL.ContainsKey(result)) result = "step"+(this.Document as IVDocument).NextID;
					(o as IVObject).ID = result;
					// Recording the new ID stops a later unnamed step in the same pass from taking
					// it.
					SL[result] = o;
				}
			}
			resolveConflicts();
			return result;
		}
		/// <summary>
		/// Repeats whole passes until one finds no two different objects sharing an ID within a
		/// connected set. In each set the first object seen with an ID keeps it, and every later
		/// holder is queued for renaming.
		/// </summary>
		protected void resolveConflicts()
		{
			bool repeat=true;
			while(repeat)
			{
				repeat = false;
				SortedList SL = new SortedList();
				ArrayList AL = new ArrayList();
				foreach (GoObject activeTFE in GoUtils.getTFE(this.Document))
				{
					SL.Clear();
					GoCollection news = GoUtils.ComputeConnections(activeTFE);
					foreach (GoObject o in news)
					{
						if (o.Equals(activeTFE)) continue;
						if (o is SFCGoto || o is SFCDone) continue;
						IVObject activeStep = o as IVObject;
						if (activeStep == null) continue;
				
						string ID = activeStep.ID;
						if (SL.Contains(ID))
						{
							// Reaching the same object twice is not a conflict.
							if (!SL[ID].Equals(activeStep))
							{
								AL.Add(activeStep);
								repeat = true;
							}
						}
						else SL.Add(ID, activeStep);
					
					}
				}
				// Renamed IDs are checked against the set left from the last entry scanned; the
				// next pass rescans everything, so any fresh clash is caught then.
				foreach (IVObject o in AL)
				{
					string result = "step"+(this.Document as IVDocument).NextID;
					while (SL.Contains(result)) result = "step"+(this.Document as IVDocument).NextID;
					o.ID = result;
					SL.Add(result, o);
				}
			}
		}

		/// <summary>
		/// Copies into the clip document rather than the system clipboard, inside a view
		/// transaction so the controls refresh when it finishes. Each copy also resets the paste
		/// resolver to a clone of the base folder's resource collection.
		/// </summary>
		public override void CopyToClipboard(IGoCollection col)
		{
			StartTransaction();
			clip.Clear();
			clip.CopyFromCollection(
				col,
				false, 
				false,
				new SizeF(0,0),
				null);
			// set proper resolver
			PasteCollectionResolver = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder().ResObjCollection;
			FinishTransaction(null);
		}

		/// <summary>
		/// Copies the clip contents into the current document, offset by 8 units in each direction
		/// so a paste lands beside the copied originals; returns null when there is no document.
		/// </summary>
		public override GoCopyDictionary PasteFromClipboard()
		{
			if (Document == null) return null;
			StartTransaction();
			GoCopyDictionary dict = Document.CopyFromCollection(
				clip,
				false,
				false,
				new SizeF(8,8),
				null);
			FinishTransaction(null);
			return dict;
		}

		/// <summary>
		/// Pasted SFC objects stay selected after the base paste, which is how their transitions
		/// get reparsed here; InPaste is true only while this method runs.
		/// </summary>
		public override void EditPaste()
		{
			InPaste = true;
			base.EditPaste();
			foreach (GoObject obj in Selection)
			{
				if (obj is SFCBase)
				{
					(obj as SFCBase).ParseTransitions();
				}
			}
			InPaste = false;
		}

		/// <summary>
		/// Controls are refreshed after undo and redo, as they are after any finished view
		/// transaction.
		/// </summary>
		public override void Undo()
		{
			base.Undo();
			updateControls();
		}

		public override void Redo()
		{
			base.Redo();
			updateControls();
		}

		/// <summary>
		/// Every view-level transaction end refreshes the library add button and the edit tools.
		/// </summary>
		public override bool FinishTransaction(string tname)
		{
			bool b = base.FinishTransaction(tname);
			updateControls();
			return b;
		}

		/// <summary>
		/// Only nodes count, so a selection made purely of links leaves cut, copy and library add
		/// disabled.
		/// </summary>
		public bool itemsSelected()
		{
			foreach (GoObject obj in Selection)
			{
				if (obj is IGoNode) return true;
			}
			return false;
		}

		public override bool CanEditCut()
		{
			return itemsSelected();
		}
		public override bool CanEditCopy()
		{
			return itemsSelected();
		}
		public override bool CanEditPaste()
		{
			return clip.Count > 0;
		}

		/// <summary>
		/// Changes carrying hint 222 do not mark the project edited; every other change does.
		/// </summary>
		protected override void OnDocumentChanged (object sender, GoChangedEventArgs e)
		{
 			 base.OnDocumentChanged (sender, e);
			if (e.Hint == 222) return;
			QBMain.MainForm.edited(true);
		}
		/// <summary>
		/// Each selection change refreshes the code window and the edit controls.
		/// </summary>
		protected override void OnObjectGotSelection(GoSelectionEventArgs evt)
		{
			base.OnObjectGotSelection(evt);
			QBMain.MainForm.updateCodeWindow();
			updateControls();
		}
		protected override void OnObjectLostSelection(GoSelectionEventArgs evt)
		{
			base.OnObjectLostSelection(evt);
			QBMain.MainForm.updateCodeWindow();
			updateControls();
		}
		protected override void OnGotFocus (EventArgs e)
		{
 			base.OnGotFocus (e);
			updateControls();
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{	
			base.OnKeyPress(e);
			GoObject obj = Selection.Primary;

		}
		/// <summary>
		/// Shortcuts fire only with Control alone; Control+Shift and other combinations fall
		/// through to the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Modifiers == Keys.Control)
			{
				switch(e.KeyCode)
				{
					case Keys.E: //key to move into editor
						e.Handled = true;
						QBMain.MainForm.udm.PaneFromKey("codePanel").Show();
						QBMain.MainForm.code.Focus();
						return;
					case Keys.M: //key to add context sensitive components
						e.Handled = true;
						new_context_menu();
						return;
				}
				// Control plus an arrow is handled by processArrowKey and never reaches the base
				// handler.
				if (this.isArrowKey(e.KeyCode))
				{
					e.Handled = true;
					processArrowKey(e.KeyCode);
					return;
				}
			}
			base.OnKeyDown (e);
		}

		private bool isArrowKey(Keys k)
		{
			switch (k)
			{
				case	Keys.Up:
				case	Keys.Down:
				case	Keys.Left:
				case	Keys.Right:
					return true;
				default:
					return false;
			}
		}
		/// <summary>
		/// Moves the selection to a neighbouring step by following links: Down takes outgoing links
		/// from the bottom port, and Up takes incoming links at the top port. The first link whose
		/// far end is an IVObject wins, and that object is selected alone and scrolled into view.
		/// With no such link the selection stays as it is.
		/// </summary>
		public void processArrowKey(Keys key)
		{
			if (Selection.Primary==null) return;
			IVObject obj = Selection.Primary as IVObject;
			if (obj==null) return;
			GoPort port;
			switch (key)
			{
				case Keys.Down:
					port = obj.myBottomPort();
					if (port == null) break;
					foreach(GoLabeledLink l in port.DestinationLinks)
					{
						if (l.ToNode is IVObject)
						{
							Selection.Clear();
							Selection.Add(l.ToNode.GoObject);
							ScrollRectangleToVisible(l.ToNode.GoObject.Bounds);
							return;
						}
					}
					break;
				case Keys.Up:
					port = obj.myTopPort();
					if (port == null) break;
					foreach(GoLabeledLink l in port.SourceLinks)
					{
						if (l.FromNode is IVObject)
						{
							Selection.Clear();
							Selection.Add(l.FromNode.GoObject);
							ScrollRectangleToVisible(l.FromNode.GoObject.Bounds);
							return;
						}
					}
					break;
				case Keys.Left:
					port = obj.myLeftSidePort();
					if (port == null) break;
					// A side port may act as either end, so incoming links are tried first and
					// outgoing ones after.
					if (port.IsValidTo)
					{
						foreach(GoLabeledLink l in port.SourceLinks)
						{
							if (l.FromNode is IVObject)
							{
								Selection.Clear();
								Selection.Add(l.FromNode.GoObject);
								ScrollRectangleToVisible(l.FromNode.GoObject.Bounds);
								return;
							}
						}
					}
					if (port.IsValidFrom)
					{
						foreach(GoLabeledLink l in port.DestinationLinks)
						{
							if (l.ToNode is IVObject)
							{
								Selection.Clear();
								Selection.Add(l.ToNode.GoObject);
								ScrollRectangleToVisible(l.ToNode.GoObject.Bounds);
								return;
							}
						}
					}
					break;
				case Keys.Right:
					port = obj.myRightSidePort();
					if (port == null) break;
					if (port.IsValidTo)
					{
						foreach(GoLabeledLink l in port.SourceLinks)
						{
							if (l.FromNode is IVObject)
							{
								Selection.Clear();
								Selection.Add(l.FromNode.GoObject);
								ScrollRectangleToVisible(l.FromNode.GoObject.Bounds);
								return;
							}
						}
					}
					if (port.IsValidFrom)
					{
						foreach(GoLabeledLink l in port.DestinationLinks)
						{
							if (l.ToNode is IVObject)
							{
								Selection.Clear();
								Selection.Add(l.ToNode.GoObject);
								ScrollRectangleToVisible(l.ToNode.GoObject.Bounds);
								return;
							}
						}
					}
					break;

			}

		}

		/// <summary>
		/// Offers one item per name in QBMain.SFCNames, shown at this.Location.
		/// </summary>
		private void new_context_menu()
		{
			ContextMenu m = new ContextMenu();
			foreach(string s in QBMain.SFCNames)
			{
				MenuItem item = new MenuItem(s,new System.EventHandler(new_context_menu_click));
				m.MenuItems.Add(item);
			}
			m.Show(this, this.Location);
		}
		/// <summary>
		/// Sends the command 'SFC ' plus the item text, so an item named X sends 'SFC X', then
		/// returns focus to the view so further shortcuts reach it.
		/// </summary>
		private void new_context_menu_click(object sender,EventArgs e)
		{
			MenuItem item = sender as MenuItem;
			if (item==null) return;
			string key = "SFC "+item.Text;
			QBMain.MainForm.utm_process(key);
			this.Focus();
		}

		/// <summary>
		/// Library add is enabled only while a node is selected.
		/// </summary>
		public void updateControls()
		{
			QBMain.MainForm.library.enableAdd(itemsSelected());
			QBMain.MainForm.updateEditTools();
		}

		/// <summary>
		/// Places obj at the centre of the visible display rectangle, passed through
		/// DrawingUtils.grid with the grid cell width, and adds it with no transaction or linking.
		/// </summary>
		public void addObject(GoObject obj)
		{
			Rectangle r = this.DisplayRectangle;
			// r.Bottom - r.Height / 2 is the vertical centre, using integer division: a
			// 301-pixel-high rectangle at top 0 gives 301 - 150 = 151.
			PointF f = new PointF(r.Left + r.Width / 2, r.Bottom - r.Height / 2);
			// Drop it in the center of the view
			obj.Location = LorsaLia.DrawingUtils.grid(f, GridCellSize.Width);
			Document.Add(obj);
		}

		/// <summary>
		/// Adds a step or transition. When linked is set and something is selected, the object goes
		/// 48 units plus additionalspacing below the selection's bottom, centred on it. It is then
		/// joined from the selection's bottom port, or failing that its right side port, to its own
		/// top port. Otherwise it is placed at location, or at the document's centre when location
		/// is empty.
		/// </summary>
		public void addObject(IVObject obj, bool linked, PointF location, bool selected, int additionalspacing = 0)
		{
			this.Focus();
			GoObject SelectedObject = this.Selection.Primary;
			if (linked && SelectedObject!=null)
			{
				// Example: a selection with bottom 200 and spacing 0 puts the new object at y 248.
				location = new PointF(SelectedObject.Center.X, SelectedObject.Bounds.Bottom+3*16+additionalspacing);
			}
			if (location.IsEmpty)
			{
				RectangleF r = DocExtent;
				PointF f = new PointF(r.Left + r.Width / 2, r.Bottom - r.Height / 2);
				// Drop it in the center of the view
				obj.GoObject.Location = LorsaLia.DrawingUtils.grid(f, GridCellSize.Width);
			}
			else
			{
				// Drop it in the designated location
				obj.GoObject.Location = LorsaLia.DrawingUtils.grid(location, GridCellSize.Width);
			}
			// Every return after this point is preceded by one Document.FinishTransaction.
			this.Document.StartTransaction();
			(Document as IVDocument).addObject(obj);			

			if (selected)
			{
				Selection.Clear();
				Selection.Add(obj.GoObject);
			}
			if (linked && SelectedObject!=null && SelectedObject is IVObject)
			{
				GoPort OP = (SelectedObject as IVObject).myBottomPort();
				GoPort NP = obj.myTopPort();
				if (OP!=null && NP != null && OP.IsValidLink(NP))
				{
					System.Type CandidateType = (Document as IVDocument).LinkDefault;
					// The link class is the document's LinkDefault type, created by name from this
					// assembly; a type that is not a GoLabeledLink yields null, and this join is
					// skipped.
					GoLabeledLink link = System.Activator.CreateInstance(null, CandidateType.FullName).Unwrap() as GoLabeledLink;
					if (link!=null)
					{
						OP.AddDestinationLink(link);
						NP.AddSourceLink(link);
						Document.Add(link.GoObject);
						nameSteps();
						link.RealLink.CalculateStroke();
						ScrollRectangleToVisible(obj.GoObject.Bounds);
						
						Document.FinishTransaction(null);
						return;
					};
				}
				// A right-side join moves the new object 96 units right of the selection and 8
				// units below the document's avoidable rectangle around it.
				OP = (SelectedObject as IVObject).myRightSidePort();
				if (OP!=null && NP != null && OP.IsValidLink(NP))
				{
					System.Type CandidateType = (Document as IVDocument).LinkDefault;
					GoLabeledLink link = System.Activator.CreateInstance(null, CandidateType.FullName).Unwrap() as GoLabeledLink;
					if (link!=null)
					{
						OP.AddDestinationLink(link);
						NP.AddSourceLink(link);
						Document.Add(link.GoObject);
						obj.GoObject.Location = new PointF(SelectedObject.Bounds.Right+96, this.Document.GetAvoidableRectangle(SelectedObject).Bottom+8);
						link.RealLink.CalculateStroke();
						nameSteps();
						ScrollRectangleToVisible(obj.GoObject.Bounds);
						
						Document.FinishTransaction(null);
						return;
					}
				}
			}
			// A linked request that made no link falls back to the centre of the display
			// rectangle, overriding the position set above.
			if (linked)
			{
				Rectangle r = this.DisplayRectangle;
				PointF f = new PointF(r.Left + r.Width / 2, r.Bottom - r.Height / 2);
				// Drop it in the center of the view
				obj.GoObject.Location = LorsaLia.DrawingUtils.grid(f, GridCellSize.Width);
			}
			ScrollRectangleToVisible(obj.GoObject.Bounds);
			Document.FinishTransaction(null);
		}
		/// <summary>
		/// Finds the chart object for the caret in a text editor. Headers look like '//
		/// !!task.step:' or '// !!task:', and the method searches upward from the caret line to the
		/// nearest one. It splits that header at the first dot and asks
		/// QBProject.findEditorGoObject for the object, returning null when no header lies at or
		/// above the caret. offset becomes the caret line's distance from the first line below the
		/// header.
		/// </summary>
		public GoObject getCurrentEditorStep(ref EditorQB activeSyntaxEditor, ref int offset, ref UltraTreeNode node)
		{
			string line = "";
			QBProject.editorTask activeEditor = null;
			ActiproSoftware.SyntaxEditor.DocumentLine docLine=null;
			string task;
			int offsetOut = 0;
			int lineStart = 0, offsetLine = 0;
			string step = null;
			// An MSB editor has no headers: the task comes from ActiveTask, the step stays null,
			// and offset is the absolute start of the caret line.
			if (activeSyntaxEditor.isMSB)
			{
				docLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
				offset = docLine.StartOffset;
				task = activeSyntaxEditor.QS4Document.ActiveTask;
				GoObject result = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
				return result;
			}
			else
			{
				docLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
				offsetOut = docLine.StartOffset;
				// On the title line or the first line below it the offset is 0.
				offsetLine = offsetOut;
				line = docLine.Text;
			}
			if (!(line.StartsWith("// !!") && line.Contains(":")))
			{
				int l;
				// offsetLine trails one line behind the scan, so when the header is found it holds
				// the start of the line just beneath it; a caret line starting at 120 with that
				// line starting at 80 gives offset 40.
				for(l = docLine.Index - 1; l >= 0; l--)
				{
					docLine = activeSyntaxEditor.Document.Lines[l];
					string temp = docLine.Text;
					if (temp.StartsWith("// !!") && temp.Contains(":"))
					{
						line = temp;
						break;
					}
					offsetLine = docLine.StartOffset;
				}
				if (l<0) return null;
			} 
			offset = offsetOut - offsetLine + lineStart;
			int gt = line.IndexOf(':');
			line = line.Substring(0, gt);
			int last = line.LastIndexOf('!');
			// The name starts after the five-character '// !!' prefix. For '// !!Main.step3:', gt
			// is 15, so the substring from 5 with length 10 is 'Main.step3'.
			string ss = line.Substring(last + 1, gt - 5);
			int twoDot = ss.IndexOf("."); 
			// Without a dot the whole name is the task and step stays null; under the motion
			// parser the task is prefixed, so 'Init' becomes '_MSBs.Init'.
			if (twoDot < 0) 
			{
				task = "";  
				if (activeSyntaxEditor.QS4Document.semanticParserType.Equals("motion")) task = "_MSBs.";
				task = task + ss;
				step = null;
			}
			else 
			{
				// Example: 'Main.step3' splits into task 'Main' and step 'step3'; only the first
				// dot separates them.
				task = ss.Substring(0, twoDot);
				step = ss.Substring(twoDot + 1, ss.Length - (twoDot + 1));
			}

			GoObject result2 = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			return result2;
		}
		/// <summary>
		/// Uses the same header search as the offset overload, but returns the header line itself
		/// through currentDocumentLine, along with the parsed task. In MSB mode it returns the
		/// caret line instead, and when no header is found the line is left at the document's first
		/// line.
		/// </summary>
		public GoObject getCurrentEditorStep( EditorQB activeSyntaxEditor, ref QBProject.editorTask activeEditor, ref ActiproSoftware.SyntaxEditor.DocumentLine currentDocumentLine, ref string task, ref UltraTreeNode node)
		{
			string line = "";
			string step =null;
			if (activeSyntaxEditor.isMSB)
			{
				currentDocumentLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
				task = activeSyntaxEditor.QS4Document.ActiveTask;
				GoObject result = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
				return result;
			}
			else
			{
				currentDocumentLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
				line = currentDocumentLine.Text;
			}
			if (!(line.StartsWith("// !!") && line.Contains(":")))
			{
				int l;
				for(l = currentDocumentLine.Index - 1; l >= 0; l--)
				{
					currentDocumentLine = activeSyntaxEditor.Document.Lines[l];
					string temp = currentDocumentLine.Text;
					if (temp.StartsWith("// !!") && temp.Contains(":"))
					{
						line = temp;
						break;
					}
				}
				if (l<0) return null;
			} 
			int gt = line.IndexOf(':');
			line = line.Substring(0, gt);
			int last = line.LastIndexOf('!');
			string ss = line.Substring(last + 1, gt - 5);
			int twoDot = ss.IndexOf("."); 
			if (twoDot < 0) 
			{
				task = "";  
				if (activeSyntaxEditor.QS4Document.semanticParserType.Equals("motion")) task = "_MSBs.";
				task = task + ss;
				step = null;
			}
			else 
			{
				task = ss.Substring(0, twoDot);
				step = ss.Substring(twoDot + 1, ss.Length - (twoDot + 1));
			}

			GoObject result2 = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			return result2;
		}
		/// <summary>
		/// Starts from a given line rather than the caret and also returns the parsed step; changes
		/// to currentDocumentLine stay local because it is passed by value.
		/// </summary>
		public GoObject getCurrentEditorStep( EditorQB activeSyntaxEditor, ref QBProject.editorTask activeEditor, ActiproSoftware.SyntaxEditor.DocumentLine currentDocumentLine, ref string task, ref string step, ref UltraTreeNode node)
		{
			string line = "";
			step = null;
			if (activeSyntaxEditor.isMSB)
			{
				task = activeSyntaxEditor.QS4Document.ActiveTask;
				GoObject result = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
				return result;
			}
			else
			{
				line = currentDocumentLine.Text;
			}
			if (!(line.StartsWith("// !!") && line.Contains(":")))
			{
				int l;
				for(l = currentDocumentLine.Index - 1; l >= 0; l--)
				{
					currentDocumentLine = activeSyntaxEditor.Document.Lines[l];
					string temp = currentDocumentLine.Text;
					if (temp.StartsWith("// !!") && temp.Contains(":"))
					{
						line = temp;
						break;
					}
				}
				if (l<0) return null;
			} 
			int gt = line.IndexOf(':');
			line = line.Substring(0, gt);
			int last = line.LastIndexOf('!');
			string ss = line.Substring(last + 1, gt - 5);
			int twoDot = ss.IndexOf("."); 
			if (twoDot < 0) 
			{
				task = "";  
				if (activeSyntaxEditor.QS4Document.semanticParserType.Equals("motion")) task = "_MSBs.";
				task = task + ss;
				step = null;
			}
			else 
			{
				task = ss.Substring(0, twoDot);
				step = ss.Substring(twoDot + 1, ss.Length - (twoDot + 1));
			}

			GoObject result2 = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			return result2;
		}
		/// <summary>
		/// Inserts a new object after the step whose header sits above the editor caret and links
		/// it into the chart. It then inserts a matching header block into the editor text at
		/// endParserOffset through QBProject.insertStep.
		/// </summary>
		public void addObjectFromEditor(EditorQB activeSyntaxEditor, IVObject obj, bool linked, PointF location, bool selected, int additionalspacing)
		{
			this.Focus();
			SFCBase newStepOrTransition;
			int endParserOffset = 0;
			QBProject.editorTask activeEditor = null;
			ActiproSoftware.SyntaxEditor.DocumentLine currentDocumentLine = null;
			string task = null;
			Infragistics.Win.UltraWinTree.UltraTreeNode node = null; 
			GoObject SelectedObject = getCurrentEditorStep(activeSyntaxEditor, ref activeEditor, ref currentDocumentLine, ref task, ref node);
			// Nothing happens when the caret lies above every header or the task has no editor
			// entry.
			if (SelectedObject==null || activeEditor == null) return;
			if (SelectedObject is SFCDone)
			{
				QBMain.Error("Can't append after a DONE block!");
				return;
			}
			// An object without a bottom port (an MSB block) takes no linked insert.
			if (linked && (SelectedObject as IVObject)?.myBottomPort() == null)
				return;
			newStepOrTransition = SelectedObject as SFCBase;
			// Switches the main form to the page holding the selected step when a different page
			// is selected.
			if (!QBProject.Instance.SelectedPage.Equals(newStepOrTransition.Page))
				QBMain.MainForm.changePage(newStepOrTransition.Page);
			GoObject father = SelectedObject.Parent as GoObject;
			int l;
			// Scans downward for the next header, whose start marks the end of the selected step's
			// section and is where the new text goes. If none is found, the document end is used
			// and currentDocumentLine becomes null.
			for (l = currentDocumentLine.Index + 1; l < activeSyntaxEditor.Document.Lines.Count; l++)
			{
				currentDocumentLine = activeSyntaxEditor.Document.Lines[l];
				string temp = currentDocumentLine.Text;
				if (temp.StartsWith("// !!") && temp.Contains(":"))
				{
					endParserOffset = currentDocumentLine.StartOffset;
					break;
				}
			}
			if (l == activeSyntaxEditor.Document.Lines.Count)
			{
				currentDocumentLine = null;
				endParserOffset = activeSyntaxEditor.Document.Length;
			}

			GoObject newObject = null;
			if (linked && SelectedObject!=null)
			{
				location = new PointF(SelectedObject.Center.X, SelectedObject.Bounds.Bottom+3*16+additionalspacing);
			}
			if (location.IsEmpty)
				{
					RectangleF r = DocExtent;
					PointF f = new PointF(r.Left + r.Width / 2, r.Bottom - r.Height / 2);
					// Drop it in the center of the view
					obj.GoObject.Location = LorsaLia.DrawingUtils.grid(f, GridCellSize.Width);
				}
				else
				{
					// Drop it in the designated location
					obj.GoObject.Location = LorsaLia.DrawingUtils.grid(location, GridCellSize.Width);
				}

			// The new object is registered with both the document and the editor task before any
			// linking.
			this.Document.StartTransaction();
			(Document as IVDocument).addObject(obj);		
			activeEditor.addGoObject(obj.GoObject);
			if (linked && SelectedObject!=null && SelectedObject is IVObject)
			{
				GoPort OP = (SelectedObject as IVObject).myBottomPort();
				GoPort NP = obj.myTopPort();
				GoPort LSP = obj.myLeftSidePort();
				GoPort RSP = obj.myRightSidePort();
				// OP cannot be null here, because linked requests for objects without a bottom
				// port returned earlier.
				GoPortFilteredLinkEnumerator en = OP.DestinationLinks;
				GoLabeledLink link = en.First as GoLabeledLink;
				string name = "";
				GoObject lo = obj.GoObject;
				// When a step already follows the selection, the existing link is retargeted to
				// the new object's top port, splicing the new object in.
				if (link!=null && link.ToNode is IVObject)
				{
					if (link.ToNode is IVObject)
					{
						newObject = link.ToNode.GoObject;
						SFCBase SB = newObject as SFCBase;
						// If the follower has the same FullName as the selected step, only the
						// retarget happens. Otherwise a second LinkDefault link joins the new
						// object's bottom to the old follower's top.
						if (SB.FullName.Equals(newStepOrTransition.FullName))
						{
							NP.AddSourceLink(link);
							name = nameSteps();
							link.RealLink.CalculateStroke();
							(Document as SFCDocument).updateParentTFE();
							Document.FinishTransaction(null);
						}
						else
						{
							NP.AddSourceLink(link);
							name = nameSteps();
							link.RealLink.CalculateStroke();
							Document.FinishTransaction(null);
							if (newObject != null)
							{
								NP = (newObject as IVObject).myTopPort();
								OP = obj.myBottomPort();
								LSP = (newObject as IVObject).myLeftSidePort();
								RSP = (newObject as IVObject).myRightSidePort();
								System.Type CandidateType = (Document as IVDocument).LinkDefault;
								GoLabeledLink lin = System.Activator.CreateInstance(null, CandidateType.FullName).Unwrap() as GoLabeledLink;
								if (lin!=null)
								{
									OP.AddDestinationLink(lin);
									NP.AddSourceLink(lin);
									Document.Add(lin.GoObject);
									nameSteps();
									lin.RealLink.CalculateStroke();
									ScrollRectangleToVisible(obj.GoObject.Bounds);
						
									(Document as SFCDocument).updateParentTFE();
									Document.FinishTransaction(null);
								};
								// The new object then sits 20 units right of the selection's
								// centre and 66 units plus additionalspacing below its bottom.
								location = new PointF(SelectedObject.Center.X+20,SelectedObject.Bounds.Bottom+18+3*16+additionalspacing);
								obj.GoObject.Location = LorsaLia.DrawingUtils.grid(location, GridCellSize.Width);
							}
						}
					}
				}
				else
				{
					// With nothing below the selection, a fresh link joins its bottom to the new
					// object's top.
					System.Type CandidateType = (Document as IVDocument).LinkDefault;
					GoLabeledLink lin = System.Activator.CreateInstance(null, CandidateType.FullName).Unwrap() as GoLabeledLink;
					if (lin!=null)
					{
						OP.AddDestinationLink(lin);
						NP.AddSourceLink(lin);
						Document.Add(lin.GoObject);
						name = nameSteps();
						lin.RealLink.CalculateStroke();
						ScrollRectangleToVisible(obj.GoObject.Bounds);
						
						(Document as SFCDocument).updateParentTFE();
						Document.FinishTransaction(null);
					}
				}
				// The header text is '// !!task.name:' padded to 60 characters, then '!![', the
				// object's ToString and a blank line. name is the last ID nameSteps assigned, so
				// it is empty when no step needed a new ID.
				string command =  "// !!"+task+"."+name+":";
				command = command.PadRight(60);
				command = command+"!!["+obj.GoObject.ToString()+"]\n\n";
				QBProject.Instance.insertStep(newStepOrTransition.FullName, task+"."+name, ref activeSyntaxEditor, ref activeEditor, command, endParserOffset, currentDocumentLine);
				return;
			}
			if (linked)
			{
				Rectangle r = this.DisplayRectangle;
				PointF f = new PointF(r.Left + r.Width / 2, r.Bottom - r.Height / 2);
				// Drop it in the center of the view
				obj.GoObject.Location = LorsaLia.DrawingUtils.grid(f, GridCellSize.Width);
			}
			ScrollRectangleToVisible(obj.GoObject.Bounds);
			Document.FinishTransaction(null);
		}

		/// <summary>
		/// Wraps the grouped selection into a new SFCGroup, only in SFC documents and only when the
		/// selection yields something to group.
		/// </summary>
		public void Group()
		{
			if (!(Document as IVDocument).IsSFC) return;
			GoSubGraph G = new SFCGroup();
			GoCollection S = GoUtils.getGroupSelection(Selection);
			if(S.IsEmpty) return;
			GoObject father = GoUtils.findCommonParent(S);
			StartTransaction();
			SubGraphDraggingTool t = (SubGraphDraggingTool)FindMouseTool(typeof(SubGraphDraggingTool));
			// The dragging tool's effective selection becomes the group's contents, and the group
			// takes its primary object's position.
			GoSelection E = t.ComputeEffectiveSelection(S, true);
			G.Position = E.Primary.Position;
			// The group joins the members' common parent subgraph when there is one, which keeps
			// the nesting; otherwise it goes to the document's top level.
			if (father is GoSubGraph)
				(father as GoSubGraph).Add(G);
			else
				Document.Add(G);
			G.AddCollection(E, true);
			Selection.Select(G);
			FinishTransaction("group");
		}

		/// <summary>
		/// Dissolves the primary selected subgraph. Its members move to the enclosing subgraph or,
		/// at top level, to the group's layer. The group is then removed and the freed members
		/// become the selection.
		/// </summary>
		public void UnGroup()
		{
			if (!(Document as IVDocument).IsSFC) return;
			GoSubGraph A = Selection.Primary as GoSubGraph;
			if (A == null) return;
			StartTransaction();
			GoCollection Save = new GoCollection();
			foreach (GoObject o in (GoGroup)A)
				if (o != A.Handle && o != A.Label && o != A.Port) // keep internal gadgets
					Save.Add(o);
			if (A.Parent is GoSubGraph)
			{
				GoSubGraph ancestor = (GoSubGraph)A.Parent;
				ancestor.AddCollection(Save, true);
			}
			else
			{
				GoLayer LO = A.Layer;
				LO.AddCollection(Save, true);
				GoLayer LL = LO.Document.LinksLayer;
				// At top level, freed links are moved into the document's links layer.
				foreach (GoObject o in Save)
				{
					IGoLink L = o as IGoLink;
					if (L != null && L.GoObject.Layer != LL)
						LL.Add(L.GoObject);
				}
			}
			A.Remove();
			GoSelection S = this.Selection;
			S.Clear();
			foreach (GoObject o in Save)
				S.Add(o);
			FinishTransaction("ungroup");
		}
		/// <summary>
		/// Resources used to resolve references during paste. The setter stores a clone of each
		/// node, so later changes to the source list or its nodes don't reach it; null is stored as
		/// is.
		/// </summary>
		public List<ResourceObjectNode> PasteCollectionResolver
		{
			get
			{
				return pasteCollectionResolver;
			}
			set
			{
				if (value == null) 
					pasteCollectionResolver = value;
				else
				{
					pasteCollectionResolver = new List<ResourceObjectNode>();
					foreach (ResourceObjectNode r in value) 
						pasteCollectionResolver.Add(r.Clone() as ResourceObjectNode);
				}
			}
		}
		public bool InPaste
		{
			get{return inPaste;}
			set{inPaste = value;}
		}
		private List<ResourceObjectNode> pasteCollectionResolver;
		private bool inPaste;
		/// <summary>
		/// Set only by getPaintView.
		/// </summary>
		private bool isPrinting = false;
		#region Drag Drop Handling Code
		/// <summary>
		/// Northwoods diagram data goes to the base view. A ListView selection is accepted only
		/// when every item's Tag is a LibraryItem, and an empty selection passes that test. The
		/// first matching format, in GetFormats order, decides.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs e)
		{
			string[] formats = e.Data.GetFormats();
			foreach (string format in formats)
			{
				if (format.StartsWith("Northwoods"))
				{
					base.OnDragEnter(e);
					return;
				}
				if (format.Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
				{
					ListView.SelectedListViewItemCollection collection = e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection") as ListView.SelectedListViewItemCollection;
					if (collection != null)
					{
						bool packages = true;
						foreach (ListViewItem item in collection)
						{
							packages &= (item.Tag is LibraryItem);
						}
						if (packages)
						{
							e.Effect = DragDropEffects.Copy;
							return;
						}
					}
				}
			}
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Applies the same acceptance rules as OnDragEnter on every move.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			string[] formats = e.Data.GetFormats();
			foreach (string format in formats)
			{
				if (format.StartsWith("Northwoods"))
				{
					base.OnDragOver(e);
					return;
				}
				if (format.Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
				{
					ListView.SelectedListViewItemCollection collection = e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection") as ListView.SelectedListViewItemCollection;
					if (collection != null)
					{
						bool packages = true;
						foreach (ListViewItem item in collection)
						{
							packages &= (item.Tag is LibraryItem);
						}
						if (packages)
						{
							e.Effect = DragDropEffects.Copy;
							return;
						}
					}
				}
			}
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Drops each library item in turn by swapping its document and resources into clip and
		/// PasteCollectionResolver and running EditPaste. The backups are restored once every item
		/// is pasted.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs e)
		{
			string[] formats = e.Data.GetFormats();
			foreach (string format in formats)
			{
				if (format.StartsWith("Northwoods"))
				{
					base.OnDragDrop(e);
					return;
				}
				if (format.Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection"))
				{
					ListView.SelectedListViewItemCollection collection = e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection") as ListView.SelectedListViewItemCollection;
					if (collection != null)
					{
						bool packages = true;
						foreach (ListViewItem item in collection)
						{
							packages &= (item.Tag is LibraryItem);
						}
						if (packages)
						{
							SFCDocument clipBackup = clip;
							List<ResourceObjectNode> resourceBackup= PasteCollectionResolver;
							foreach (ListViewItem item in collection)
							{
								LibraryItem lItem = item.Tag as LibraryItem;
								if (lItem != null)
								{
									clip = lItem.document;
									PasteCollectionResolver = lItem.resources;
									EditPaste();
								}
							}
							clip = clipBackup;
							// Restoring goes through the cloning setter, so the resolver becomes a
							// fresh copy of the saved list.
							PasteCollectionResolver = resourceBackup;
						}
					}
				}
			}
			// The effect ends as None after any drop that was not passed to the base view,
			// including a handled library drop.
			e.Effect = DragDropEffects.None;
		}
		#endregion
		
	}
}
