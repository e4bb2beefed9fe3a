/*
 * Implements a diagram view for SFC charts and sets up its rendering, snapping grid and mouse
 * tools. It keeps a private clip document for copy, paste and library drag-and-drop. When links
 * change it gives IDs to unnamed or clashing steps. It adds nodes either below the current
 * selection or after the step under the cursor in a code editor, where marker lines beginning "//
 * !!" map text blocks to chart steps. Most selection, undo and transaction overrides end in
 * updateControls, so the main form's library and edit tools follow the view's state. Static
 * PaintView builds a separate view flagged as printing to render a document into any Graphics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Northwoods.Go;
using ActiproSoftware.SyntaxEditor;
using LorsaLia;
using QuickBuilder.Util;
using QuickBuilder.SFC;
using QuickBuilder.QS;
using QuickBuilder.ProjectResources;
using Infragistics.Win.UltraWinTree;

namespace QuickBuilder {
	[Serializable]
	public class QBNet : GoView {
		/// <summary>
		/// Holds what CopyToClipboard copied until PasteFromClipboard reads it back; CanEditPaste
		/// tests its Count, and OnDragDrop swaps in a library item's document for the length of one
		/// paste.
		/// </summary>
		public SFCDocument clip = new SFCDocument();

		public QBNet ()
			: base () {
			// Every instance, including the print views made by getPaintView, gets the same tool,
			// grid and rendering setup.
			init();
		}

		internal void init () {
			// A value of 0 for both scales keeps GoDiagram from drawing objects in simplified
			// form, or skipping them, when the view is zoomed far out.
			PaintGreekScale = 0;
			PaintNothingScale = 0.0f;	
			SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Default;

			// One DefaultMouseTool instance is both DefaultTool and the replacement for the
			// GoToolManager entry, so it handles idle mouse input. Drags go through
			// SubGraphDraggingTool, which Group later looks up with FindMouseTool.
			DefaultTool = new DefaultMouseTool(this);
			ReplaceMouseTool(typeof(GoToolDragging), new SubGraphDraggingTool(this));
			ReplaceMouseTool(typeof(GoToolManager), DefaultTool);

			setGrid();

			this.DragsRealtime = true;
			this.PrimarySelectionColor = Color.Red;
			this.SecondarySelectionColor = Color.DarkRed;
			this.NoFocusSelectionColor = this.PrimarySelectionColor;
			// These assignments run after the ones at the top of init, so Bicubic interpolation is
			// the value that remains in effect.
			this.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			this.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
		}

		/// <summary>
		/// Builds a detached view for off-screen rendering. isPrinting makes
		/// PaintBackgroundDecoration draw nothing, and GridStyle None keeps grid lines out of the
		/// output. A null doc leaves the new view's own default document in place.
		/// </summary>
		public static QBNet getPaintView (GoDocument doc) {
			QBNet ret = new QBNet();
			if (doc != null)
				ret.Document = doc;
			ret.isPrinting = true;
			ret.GridStyle = GoViewGridStyle.None;
			return ret;
		}

		/// <summary>
		/// Set to true only by getPaintView; views created any other way keep false.
		/// </summary>
		private bool isPrinting = false;

		/// <summary>
		/// Renders the document area from (0,0) to doc.Size into g at the project's report scale.
		/// For example, ScaleSFC 0.5 draws a 1000x800 document into 500x400 units. doc is
		/// dereferenced for its Size, so it must not be null here.
		/// </summary>
		public static void PaintView (Graphics g, GoDocument doc) {
			QBNet paint_view = getPaintView(doc);

			RectangleF r = new RectangleF(0, 0, doc.Size.Width, doc.Size.Height);

			float scale = (float)QBProject.Instance.ReportConfiguration.ScaleSFC;
			// ScaleTransform combines with whatever transform g already carries, so a caller's
			// earlier translation for margins or page position is kept.
			g.ScaleTransform(scale, scale);
			g.SmoothingMode = paint_view.SmoothingMode;
			g.InterpolationMode = paint_view.InterpolationMode;
			g.DrawLine(System.Drawing.Pens.Transparent, 0, 0, 0, 0);

			// The rectangle covers the whole document, so objects lying within doc.Size are not
			// culled by the clip test.
			paint_view.PaintObjects(true /*printer*/, true/*only_shifted */, g, r);
		}

		protected override void PaintBackgroundDecoration (Graphics g, RectangleF clipRect) {
			// Print views skip the background and grid completely; on-screen views fall through to
			// GoView's normal decoration.
			if (isPrinting) return;
			base.PaintBackgroundDecoration(g, clipRect);
		}

		/// <summary>
		/// Walks from the hovered object up through its parents until one returns a tooltip, so a
		/// part inside a group shows the group's text. An empty string stands in when none does,
		/// and SetToolTip runs only when the text differs from what is already set.
		/// </summary>
		public override void DoToolTipObject (GoObject obj) {
			string fulltip = ToolTip.GetToolTip(this);
			string tip = null;

			while (obj != null) {
				tip = obj.GetToolTip(this);
				if (tip != null)
					break;
				obj = obj.Parent;
			}
			if (tip == null)
				tip = "";

			if (tip != fulltip)
				ToolTip.SetToolTip(this, tip);

			// obj is now the object that supplied the tip, or null, so the title comes from that
			// ancestor's FullName. Goto and done blocks get no title.
			if (obj is SFCBase && !(obj is SFCGoto) && !(obj is SFCDone)) {
				SFCBase sobj = obj as SFCBase;
				ToolTip.ToolTipTitle = sobj.FullName;
			} else
				ToolTip.ToolTipTitle = null;
		}

		/// <summary>
		/// Sets up a 10x10 line grid starting at the origin, with both dragging and resizing
		/// snapping to it. The DocScale setter later switches the grid off below 75% zoom.
		/// </summary>
		private void setGrid () {
			GridSnapResize = GoViewSnapStyle.SnapToLines;
			GridSnapDrag = GoViewSnapStyle.SnapToLines;

			this.GridLineColor = Color.LightGray;

			GridOrigin = new PointF(0, 0);
			GridCellSize = new SizeF(10, 10);

			GridStyle = GoViewGridStyle.Lines;
		}

		/// <summary>
		/// Draws lines one printable page apart, in document units, across the clip area. The page
		/// comes from the project's page settings, with width and height swapped for landscape,
		/// less the margins and the header and footer height. Without settings it uses 850x1100
		/// with 100 on each side, so 650 wide. Dividing by ScaleSFC turns that into document units:
		/// at scale 0.5 the columns are 1300 apart.
		/// </summary>
		protected void drawPaperGrid (Graphics g, RectangleF clipRect) {
			if (QBProject.Instance == null) return;
			ConfigGridItemPageSettings pageSettings;
			int pageWidth;
			int pageHeight;
			float printable_width;
			float printable_height;
			if (QBProject.Instance.ConfigGridItemPageSettings != null) {
				pageSettings = QBProject.Instance.ConfigGridItemPageSettings;
				pageWidth = pageSettings._landscape ? pageSettings._height : pageSettings._width;
				pageHeight = !pageSettings._landscape ? pageSettings._height : pageSettings._width;
				printable_width = pageWidth - pageSettings._left - pageSettings._right;
				printable_height = pageHeight - pageSettings._top - pageSettings._bottom - QBReport.getHeaderAndFooterHeight();
			} else {
				pageWidth = 850;
				pageHeight = 1100;
				printable_width = pageWidth - 100 - 100;
				printable_height = pageHeight - 100 - 100 - QBReport.getHeaderAndFooterHeight();
			}

			float scaleSFC = (float)QBProject.Instance.ReportConfiguration.ScaleSFC;
			float gx = printable_width / scaleSFC;
			float gy = printable_height / scaleSFC;

			System.Drawing.Pen pen = new Pen(GridLineColor, GridLineWidth);
			// The range is widened by one page cell on each side before snapping. FindPaperPoint
			// rounds to the nearest corner, which could otherwise land inside the clip and leave
			// out the first line.
			float left = clipRect.X - gx;
			float top = clipRect.Y - gy;
			float right = clipRect.X + clipRect.Width + gx;
			float bottom = clipRect.Y + clipRect.Height + gy;
			PointF p0 = FindPaperPoint(new PointF(left, top), gx, gy);
			PointF p1 = FindPaperPoint(new PointF(right, bottom), gx, gy);
			// Any exception thrown while drawing is swallowed, and the pen is disposed after the
			// try block either way.
			try {
				// draw vertical lines
				for (float i = p0.X; i < p1.X; i += gx) {
					GoShape.DrawLine(g, this, pen, i, clipRect.Y, i, clipRect.Y + clipRect.Height);
				}
				// draw horizontal lines
				for (float j = p0.Y; j < p1.Y; j += gy) {
					GoShape.DrawLine(g, this, pen, clipRect.X, j, clipRect.X + clipRect.Width, j);
				}
			} catch (Exception) {
			}
			pen.Dispose();
		}

		/// <summary>
		/// Snaps p to the nearest corner of a gx by gy grid anchored at DocumentTopLeft. It floors
		/// to the cell's upper-left corner, then compares squared distances to the four corners and
		/// keeps the first one that is strictly closer. Example with origin (0,0), gx=gy=100 and
		/// p=(160,30): upper-left (100,0) scores 4500, upper-right (200,0) scores 2500, lower-left
		/// (100,100) scores 8500 and lower-right (200,100) scores 6500, so the result is (200,0).
		/// </summary>
		public PointF FindPaperPoint (PointF p, float gx, float gy) {
			float previousX = p.X;
			float previousY = p.Y;
			float startX = DocumentTopLeft.X;
			float startY = DocumentTopLeft.Y;
			// Here are the snap values that are near the current point p
			float left = previousX - startX;
			// Math.Floor also handles points left of or above the origin: an offset of -30 with gx
			// 100 floors to -1 and gives -100, not 0.
			left = (float)(Math.Floor(left / gx) * gx + startX);
			float top = previousY - startY;
			top = (float)(Math.Floor(top / gy) * gy + startY);

			// snap to whichever is closest to the point p
			float distUL = (previousX - left) * (previousX - left) + (previousY - top) * (previousY - top);
			float leftTemp = left;
			float topTemp = top;
			float left2 = left + gx;
			float top2 = top;
			float distUR = (previousX - left2) * (previousX - left2) + (previousY - top2) * (previousY - top2);
			if (distUR < distUL) {
				distUL = distUR;
				leftTemp = left2;
				topTemp = top2;
			}
			float left3 = left;
			float top3 = top + gy;
			float distDL = (previousX - left3) * (previousX - left3) + (previousY - top3) * (previousY - top3);
			if (distDL < distUL) {
				distUL = distDL;
				leftTemp = left3;
				topTemp = top3;
			}
			// the lower-right is the same as adding 1 to i,j in both mod operations
			float left4 = left2;
			float top4 = top2 + gy;
			float distDR = (previousX - left4) * (previousX - left4) + (previousY - top4) * (previousY - top4);
			if (distDR < distUL) {
				leftTemp = left4;
				topTemp = top4;
			}
			return new PointF(leftTemp, topTemp);
		}

		/// <summary>
		/// After a new link is drawn, steps around transitions are renamed so a newly connected
		/// step gets an ID. An SFCLink also recomputes its route from scratch.
		/// </summary>
		protected override void OnLinkCreated (GoSelectionEventArgs evt) {
			base.OnLinkCreated(evt);
			nameSteps();

			if (evt.GoObject is SFCLink)
				(evt.GoObject as SFCLink).ClearAndUpdateRoute();
		}

		/// <summary>
		/// Relinking can attach a step to a different neighbour, so it gets the same renaming and
		/// rerouting as a new link.
		/// </summary>
		protected override void OnLinkRelinked (GoSelectionEventArgs evt) {
			base.OnLinkRelinked(evt);
			nameSteps();

			if (evt.GoObject is SFCLink)
				(evt.GoObject as SFCLink).ClearAndUpdateRoute();
		}

		public override GoDocument Document {
			get { return base.Document; }
			set { 
				base.Document = value;
			}
		}

		/// <summary>
		/// Below 0.75 zoom the grid is switched off, and at 0.75 or above it is shown as lines; for
		/// example, 0.5 hides it and 1.0 shows it. Each assignment overwrites the GridStyle that
		/// was set before it.
		/// </summary>
		public override float DocScale {
			get { return base.DocScale; }
			set { 
				base.DocScale = value;

				if (value < 0.75)
					GridStyle = GoViewGridStyle.None;
				else
					GridStyle = GoViewGridStyle.Lines;
			}
		}

		/// <summary>
		/// Visits each object returned by GoUtils.getTFE and gathers its connected IVObjects,
		/// leaving out itself and goto and done blocks. Named neighbours are keyed by ID. Each
		/// unnamed one gets "step" plus the document's NextID, and another NextID is drawn while
		/// the candidate is already taken among that node's neighbours. Returns the last ID
		/// assigned, or an empty string if nothing needed a name, after running resolveConflicts.
		/// </summary>
		protected String nameSteps () {
			String last_none = "";
			foreach (GoObject node in GoUtils.getTFE(Document)) {
				GoCollection col = GoUtils.ComputeConnections(node);
				// A new list is built for each node, so duplicate IDs are checked only among the
				// neighbours of one node at a time.
				SortedList boundElements = new SortedList();
				ArrayList noneElements = new ArrayList();

				foreach (GoObject n in col) {
					if (n.Equals(node))
						continue;

					if (n is SFCGoto || n is SFCDone)
						continue;

					IVObject ivo = n as IVObject;

					if (ivo == null)
						continue;

					if (ivo.Named)
						boundElements[ivo.ID] = ivo;
					else
						noneElements.Add(ivo);
				}

				foreach (IVObject obj in noneElements) {
					String id = "step" + (Document as IVDocument).NextID;
					while (boundElements.ContainsKey(id))
						id = "step" + (Document as IVDocument).NextID;
					last_none = id;
					obj.ID = id;
					boundElements[id] = obj;
				}
			}
			resolveConflicts();
			return last_none;
		}

		/// <summary>
		/// Makes repeated passes until no node has two different neighbours sharing an ID. In each
		/// pass, the first neighbour seen with an ID keeps it and every later distinct holder is
		/// queued for a new ID. The loop stops on the first pass that queues nothing.
		/// </summary>
		protected void resolveConflicts () {
			bool again = true;

			while (again) {
				again = false;

				SortedList boundElements = new SortedList();
				// noneElements is created once per pass and is not cleared between nodes, so
				// clashes found at any node in the pass are all renamed together below.
				ArrayList noneElements = new ArrayList();

				foreach (GoObject node in GoUtils.getTFE(Document)) {
					boundElements.Clear();
					GoCollection col = GoUtils.ComputeConnections(node);

					foreach (GoObject n in col) {
						if (n.Equals(node))
							continue;

						if (n is SFCGoto || n is SFCDone)
							continue;

						IVObject ivo = n as IVObject;

						if (ivo == null)
							continue;

						String id = ivo.ID;

						if (boundElements.Contains(id)) {
							if (!boundElements[id].Equals(ivo)) {
								noneElements.Add(ivo);
								again = true;
							}
						} else
							boundElements.Add(id, ivo);
					}
				}

				foreach (IVObject obj in noneElements) {
					String id = "step" + (Document as IVDocument).NextID;
					// The candidate check uses boundElements as the last node visited left it.
					while (boundElements.Contains(id))
						id = "step" + (Document as IVDocument).NextID;
					obj.ID = id;
					boundElements.Add(id, obj);
				}
			}
		}

		/// <summary>
		/// Copies into this view's clip document rather than the system clipboard. The
		/// PasteCollectionResolver setter stores clones of the base folder's resource objects
		/// alongside the copy. The surrounding transaction ends in FinishTransaction, which
		/// refreshes the main form controls.
		/// </summary>
		public override void CopyToClipboard (IGoCollection col) {
			StartTransaction();

			clip.Clear();
			clip.CopyFromCollection(col, false, false, new SizeF(0, 0), null);

			this.PasteCollectionResolver = QBProject.Instance.Document.Page.ResourceManager.getBaseFolder().ResObjCollection;

			FinishTransaction(null);
		}

		public override GoCopyDictionary PasteFromClipboard () {
			if (Document == null)
				return null;

			StartTransaction();
			// Copies are offset by 8,8 from the stored positions; without a document the method
			// returns null before opening a transaction.
			GoCopyDictionary ret = Document.CopyFromCollection(clip, false, false, new SizeF(8, 8), null);
			FinishTransaction(null);

			return ret;
		}

		public override void EditPaste () {
			// InPaste stays true while GoView performs the paste. Afterwards each SFCBase in the
			// selection re-parses its transitions before the flag is cleared.
			InPaste = true;
			base.EditPaste();

			foreach (GoObject go in Selection) {
				if (go is SFCBase)
					(go as SFCBase).ParseTransitions();
			}
			InPaste = false;
		}

		public override void Undo () {
			// Undo and redo can change what is selected, so the Add button and edit tools are
			// refreshed afterwards.
			base.Undo();
			updateControls();
		}
		public override void Redo () {
			base.Redo();
			updateControls();
		}
		public override bool FinishTransaction (string tname) {
			// Every transaction finished through the view refreshes the main form controls; the
			// base result is passed back unchanged.
			bool ret = base.FinishTransaction(tname);
			updateControls();
			return ret;
		}

		/// <summary>
		/// Returns true as soon as one selected object is an IGoNode. A selection made only of
		/// links counts as empty for cut, copy and the library Add button.
		/// </summary>
		public bool itemsSelected () {
			foreach (GoObject go in Selection)
				if (go is IGoNode)
					return true;
			return false;
		}

		public override bool CanEditCut () {
			return itemsSelected();
		}

		public override bool CanEditCopy () {
			return itemsSelected();
		}

		public override bool CanEditPaste () {
			// Paste depends only on whether the clip document holds anything, not on the current
			// selection.
			return clip.Count > 0;
		}

		/// <summary>
		/// Document changes carrying this hint value are not reported to the main form as edits.
		/// </summary>
		private const int SelectionChangedHint = 222;

		protected override void OnDocumentChanged (object sender, GoChangedEventArgs e) {
			base.OnDocumentChanged(sender, e);
			
			if (e.Hint == SelectionChangedHint)
				return;

			// Any other document change marks the project as edited in the main form.
			QBMain.MainForm.edited(true);
		}

		/// <summary>
		/// Gaining or losing selection updates the main form's code window, then the Add button and
		/// edit tools.
		/// </summary>
		protected override void OnObjectGotSelection (GoSelectionEventArgs evt) {
			base.OnObjectGotSelection(evt);
			QBMain.MainForm.updateCodeWindow();
			updateControls();
		}
		protected override void OnObjectLostSelection (GoSelectionEventArgs evt) {
			base.OnObjectLostSelection(evt);
			QBMain.MainForm.updateCodeWindow();
			updateControls();
		}

		protected override void OnGotFocus (EventArgs e) {
			base.OnGotFocus(e);
			updateControls();
		}

		protected override void OnKeyPress (KeyPressEventArgs e) {
			base.OnKeyPress(e);
			
			GoObject primary = Selection.Primary;
		}

		/// <summary>
		/// Only a plain Ctrl modifier matches, so Ctrl+Shift combinations fall through. Ctrl+E
		/// shows the code panel and focuses the editor, Ctrl+M opens the menu of SFC names, and
		/// Ctrl+arrow moves between linked steps. All other keys go to GoView.
		/// </summary>
		protected override void OnKeyDown (KeyEventArgs e) {
			if (e.Modifiers == Keys.Control) {
				switch (e.KeyCode) {
					case Keys.E:
						e.Handled = true;
						QBMain.MainForm.udm.PaneFromKey("codePanel").Show();
						QBMain.MainForm.code.Focus();
						return;
					case Keys.M:
						e.Handled = true;
						new_context_menu();
						return;
					default:
						if (isArrowKey(e.KeyCode)) {
							e.Handled = true;
							processArrowKey(e.KeyCode);
							return;
						}
						break;
				}
			}
			base.OnKeyDown(e);
		}

		private bool isArrowKey (Keys k) {
			switch (k) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Moves the selection from the primary IVObject to a linked neighbour. Down follows
		/// outgoing links from the bottom port, and Up follows incoming links at the top port. Left
		/// and Right try the side port's incoming links if it accepts links in, then its outgoing
		/// links if it accepts links out. The first link whose far end is an IVObject wins: that
		/// node becomes the only selection and is scrolled into view. If there is no such port or
		/// link, nothing changes.
		/// </summary>
		public void processArrowKey (Keys key) {
			if (this.Selection.Primary == null)
				return;

			IVObject ivo = this.Selection.Primary as IVObject;
			if (ivo == null)
				return;

			GoPort p;
			switch (key) {
				case Keys.Down: {
						p = ivo.myBottomPort();
						if (p == null) return;
						GoPortFilteredLinkEnumerator enumerator1 = p.DestinationLinks;
						while (enumerator1.MoveNext()) {
							GoLabeledLink link = (GoLabeledLink)enumerator1.Current;
							if (link.ToNode is IVObject) {
								this.Selection.Clear();
								this.Selection.Add(link.ToNode.GoObject);
								this.ScrollRectangleToVisible(link.ToNode.GoObject.Bounds);
								return;
							}
						}
						break;
					}
				case Keys.Up: {
						p = ivo.myTopPort();
						if (p == null) return;
						GoPortFilteredLinkEnumerator enumerator2 = p.SourceLinks;
						while (enumerator2.MoveNext()) {
							GoLabeledLink link = (GoLabeledLink)enumerator2.Current;
							if (link.FromNode is IVObject) {
								this.Selection.Clear();
								this.Selection.Add(link.FromNode.GoObject);
								this.ScrollRectangleToVisible(link.FromNode.GoObject.Bounds);
								return;
							}
						}
						break;
					}
				case Keys.Left: {
						p = ivo.myLeftSidePort();
						if (p == null) return;
						if (p.IsValidTo) {
							GoPortFilteredLinkEnumerator enumerator1 = p.SourceLinks;
							while (enumerator1.MoveNext()) {
								GoLabeledLink link = (GoLabeledLink)enumerator1.Current;
								if (link.FromNode is IVObject) {
									this.Selection.Clear();
									this.Selection.Add(link.FromNode.GoObject);
									this.ScrollRectangleToVisible(link.FromNode.GoObject.Bounds);
									return;
								}
							}
						}
						if (p.IsValidFrom) {
							GoPortFilteredLinkEnumerator enumerator1 = p.DestinationLinks;
							while (enumerator1.MoveNext()) {
								GoLabeledLink link = (GoLabeledLink)enumerator1.Current;
								if (link.ToNode is IVObject) {
									this.Selection.Clear();
									this.Selection.Add(link.ToNode.GoObject);
									this.ScrollRectangleToVisible(link.ToNode.GoObject.Bounds);
									return;
								}
							}
						}
						break;
					}
				case Keys.Right: {
						p = ivo.myRightSidePort();
						if (p == null) return;
						if (p.IsValidTo) {
							GoPortFilteredLinkEnumerator enumerator1 = p.SourceLinks;
							while (enumerator1.MoveNext()) {
								GoLabeledLink link = (GoLabeledLink)enumerator1.Current;
								if (link.FromNode is IVObject) {
									this.Selection.Clear();
									this.Selection.Add(link.FromNode.GoObject);
									this.ScrollRectangleToVisible(link.FromNode.GoObject.Bounds);
									return;
								}
							}
						}
						if (p.IsValidFrom) {
							GoPortFilteredLinkEnumerator enumerator1 = p.DestinationLinks;
							while (enumerator1.MoveNext()) {
								GoLabeledLink link = (GoLabeledLink)enumerator1.Current;
								if (link.ToNode is IVObject) {
									this.Selection.Clear();
									this.Selection.Add(link.ToNode.GoObject);
									this.ScrollRectangleToVisible(link.ToNode.GoObject.Bounds);
									return;
								}
							}
						}
						break;
					}
			}
		}

		/// <summary>
		/// Builds a menu with one item per QBMain.SFCNames entry, each wired to
		/// new_context_menu_click, and shows it at the control's Location.
		/// </summary>
		private void new_context_menu () {
			ContextMenu menu = new ContextMenu();
			MenuItem item;

			foreach (String name in QBMain.SFCNames) {
				item = new MenuItem(name, new_context_menu_click);
				menu.MenuItems.Add(item);
			}

			menu.Show(this, Location);
		}

		private void new_context_menu_click (object sender, EventArgs e) {
			MenuItem item = sender as MenuItem;
			if (item == null)
				return;

			// The chosen name is sent to the main form as "SFC " plus the item text, and focus
			// then returns to the view.
			QBMain.MainForm.utm_process("SFC " + item.Text);

			Focus();
		}

		public void updateControls () {
			// The library's Add button is enabled only when a node is selected.
			QBMain.MainForm.library.enableAdd(itemsSelected());
			QBMain.MainForm.updateEditTools();
		}

		/// <summary>
		/// Centres obj on DisplayRectangle and snaps it with the grid cell width. Bottom minus half
		/// the height is the vertical centre: a 0,0,800,600 rectangle gives (400,300) before
		/// snapping.
		/// </summary>
		public void addObject (GoObject obj) {
			Rectangle rect = this.DisplayRectangle;
			PointF location = new PointF(rect.Left + rect.Width / 2, rect.Bottom - rect.Height / 2);
			obj.Location = DrawingUtils.grid(location, this.GridCellSize.Width);
			this.Document.Add(obj);
		}

		/// <summary>
		/// Places obj 48 units plus additionalspacing below the primary selection when linked,
		/// otherwise at location, or at the centre of DocExtent when location is empty. For
		/// example, a parent centred at X 200 with its bottom at 150 gives (200,198) before
		/// snapping. The object is added in one document transaction and optionally selected, then
		/// linked from the former primary's bottom port or, failing that, its right side port.
		/// </summary>
		public void addObject (IVObject obj, bool linked, System.Drawing.PointF location, bool selected, int additionalspacing) {
			base.Focus();
			// The primary is read before obj is selected below, so it still refers to the object
			// the new one should hang from.
			GoObject above = this.Selection.Primary;

			if (linked && above != null) {
				location = new PointF(above.Center.X, above.Bounds.Bottom + 48 + additionalspacing);
			}

			if (location.IsEmpty) {
				RectangleF rect = this.DocExtent;
				PointF p = new PointF(rect.Left + rect.Width / 2, rect.Bottom - rect.Height / 2);
				obj.GoObject.Location = DrawingUtils.grid(p, this.GridCellSize.Width);
			} else {
				obj.GoObject.Location = DrawingUtils.grid(location, this.GridCellSize.Width);
			}

			Document.StartTransaction();
			(this.Document as IVDocument).addObject(obj);
			if (selected) {
				this.Selection.Clear();
				this.Selection.Add(obj.GoObject);
			}

			if (linked && above != null && above is IVObject) {
				GoPort upperPort = (above as IVObject).myBottomPort();
				GoPort thisPort = obj.myTopPort();

				if (upperPort != null && thisPort != null && upperPort.IsValidLink(thisPort)) {
					Type valueType = (this.Document as IVDocument).LinkDefault;
					// The link type comes from the document's LinkDefault and is created by full
					// name in the executing assembly. A type that is not a GoLabeledLink yields
					// null, and this branch is skipped.
					GoLabeledLink newLink = System.Activator.CreateInstance(null, valueType.FullName).Unwrap() as GoLabeledLink;
					if (newLink != null) {
						upperPort.AddDestinationLink(newLink);
						thisPort.AddSourceLink(newLink);
						this.Document.Add(newLink.GoObject);
						// Renaming runs after the link exists, so the new step's neighbourhood is
						// complete when IDs are assigned.
						nameSteps();
						newLink.RealLink.CalculateStroke();

						ScrollRectangleToVisible(obj.GoObject.Bounds);
						this.Document.FinishTransaction(null);
						return;
					}
				}

				upperPort = (above as IVObject).myRightSidePort();

				if (upperPort != null && thisPort != null && upperPort.IsValidLink(thisPort)) {
					Type valueType = (this.Document as IVDocument).LinkDefault;
					GoLabeledLink newLink = System.Activator.CreateInstance(null, valueType.FullName).Unwrap() as GoLabeledLink;
					if (newLink != null) {
						upperPort.AddDestinationLink(newLink);
						thisPort.AddSourceLink(newLink);
						this.Document.Add(newLink.GoObject);

						// With a side link, obj moves 96 units right of the parent and 8 below the
						// parent's avoidable rectangle, replacing the position computed above.
						obj.GoObject.Location = new PointF(above.Bounds.Right + 96, this.Document.GetAvoidableRectangle(above).Bottom + 8);

						newLink.RealLink.CalculateStroke();

						nameSteps();
						ScrollRectangleToVisible(obj.GoObject.Bounds);
						this.Document.FinishTransaction(null);
						return;
					}
				}
			}
			// A linked add with no parent, or no valid link, is moved to the centre of the visible
			// area.
			if (linked) {
				Rectangle rect = this.DisplayRectangle;
				PointF p = new PointF(rect.Left + rect.Width / 2, rect.Bottom - rect.Height / 2);
				obj.GoObject.Location = DrawingUtils.grid(p, this.GridCellSize.Width);
			}
			ScrollRectangleToVisible(obj.GoObject.Bounds);
			this.Document.FinishTransaction(null);
		}

		/// <summary>
		/// Finds the chart object for the code at the caret. It searches from the caret line upward
		/// for the nearest line that starts with "// !!" and contains ':', then parses the text
		/// between the marker and the colon. For "// !!Main.step4:", lineLength is 15,
		/// Substring(5,10) gives "Main.step4", and the result is task "Main" with step "step4". MSB
		/// editors use the active task with no step. Returns null if no marker lies above the
		/// caret.
		/// </summary>
		public GoObject getCurrentEditorStep (ref EditorQB activeSyntaxEditor, ref int offset, ref UltraTreeNode node) {
			String currentLine = "";
			QBProject.editorTask activeEditor = null;

			DocumentLine currentDocumentLine = null;
			int startofLine = 0;
			int init_offset = 0;
			int relative_offset = 0;

			String step = null;

			if (activeSyntaxEditor.isMSB) {
				currentDocumentLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
				offset = currentDocumentLine.StartOffset;
				String task = activeSyntaxEditor.QS4Document.ActiveTask;
				return QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			}

			currentDocumentLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
			init_offset = currentDocumentLine.StartOffset;
			currentLine = currentDocumentLine.Text;

			if (!currentLine.StartsWith("// !!") || !currentLine.Contains(":")) {
				int i;
				// startofLine ends at the start of the line just below the marker. offset then
				// measures from there to the start of the caret line.
				startofLine = init_offset;
				for (i = currentDocumentLine.Index - 1; i >= 0; --i) {
					currentDocumentLine = activeSyntaxEditor.Document.Lines[i];
					string testLine = currentDocumentLine.Text;
					if (testLine.StartsWith("// !!") && testLine.Contains(":")) {
						currentLine = testLine;
						break;
					}
					startofLine = currentDocumentLine.StartOffset;
				}
				if (i < 0)
					return null;
			}

			offset = init_offset - startofLine + relative_offset;

			int lineLength = currentLine.IndexOf(':');
			currentLine = currentLine.Substring(0, lineLength);

			int startindex = currentLine.LastIndexOf('!');
			String currentID = currentLine.Substring(startindex + 1, lineLength - 5);
			int hasStep = currentID.IndexOf(".");

			String name;
			// Without a dot the whole ID is a task name; for the "motion" parser it is prefixed
			// with "_MSBs.", so "Main" becomes "_MSBs.Main".
			if (hasStep < 0) {
				name = "";
				if (activeSyntaxEditor.QS4Document.semanticParserType.Equals("motion"))
					name = "_MSBs.";

				name += currentID;
				step = null;
			} else {
				name = currentID.Substring(0, hasStep);
				step = currentID.Substring(hasStep + 1, currentID.Length - (hasStep + 1));
			}

			GoObject ret = QBProject.findEditorGoObject(name, step, ref activeEditor, ref node);
			return ret;
		}

		/// <summary>
		/// Does the same search and parse as the first overload but returns the marker line and the
		/// task name through its refs instead of an offset; addObjectFromEditor uses the returned
		/// line to know where the step's block starts. For MSB editors the line returned is the
		/// caret line.
		/// </summary>
		public GoObject getCurrentEditorStep (EditorQB activeSyntaxEditor, ref QBProject.editorTask activeEditor, ref DocumentLine currentDocumentLine, ref String task, ref UltraTreeNode node) {
			String currentLine = "";

			String step = null;

			if (activeSyntaxEditor.isMSB) {
				currentDocumentLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
				task = activeSyntaxEditor.QS4Document.ActiveTask;
				return QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			}

			currentDocumentLine = activeSyntaxEditor.SelectedView.CurrentDocumentLine;
			currentLine = currentDocumentLine.Text;

			if (!currentLine.StartsWith("// !!") || !currentLine.Contains(":")) {
				int i;
				for (i = currentDocumentLine.Index - 1; i >= 0; --i) {
					currentDocumentLine = activeSyntaxEditor.Document.Lines[i];
					string testLine = currentDocumentLine.Text;
					if (testLine.StartsWith("// !!") && testLine.Contains(":")) {
						currentLine = testLine;
						break;
					}
				}
				if (i < 0)
					return null;
			}

			int lineLength = currentLine.IndexOf(':');
			currentLine = currentLine.Substring(0, lineLength);

			int startindex = currentLine.LastIndexOf('!');
			String currentID = currentLine.Substring(startindex + 1, lineLength - 5);
			int hasStep = currentID.IndexOf(".");

			if (hasStep < 0) {
				task = "";
				if (activeSyntaxEditor.QS4Document.semanticParserType.Equals("motion"))
					task = "_MSBs.";

				task += currentID;
				step = null;
			} else {
				task = currentID.Substring(0, hasStep);
				step = currentID.Substring(hasStep + 1, currentID.Length - (hasStep + 1));
			}

			GoObject ret = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			return ret;
		}

		/// <summary>
		/// Starts the search from the given line instead of the caret and also returns the parsed
		/// step. The line is passed by value, so the caller's variable is not moved to the marker.
		/// </summary>
		public GoObject getCurrentEditorStep (EditorQB activeSyntaxEditor, ref QBProject.editorTask activeEditor, DocumentLine currentDocumentLine, ref String task, ref String step, ref UltraTreeNode node) {
			String currentLine = "";
			step = null;

			if (activeSyntaxEditor.isMSB) {
				task = activeSyntaxEditor.QS4Document.ActiveTask;
				return QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			}
			currentLine = currentDocumentLine.Text;

			if (!currentLine.StartsWith("// !!") || !currentLine.Contains(":")) {
				int i;
				for (i = currentDocumentLine.Index - 1; i >= 0; --i) {
					currentDocumentLine = activeSyntaxEditor.Document.Lines[i];
					string testLine = currentDocumentLine.Text;
					if (testLine.StartsWith("// !!") && testLine.Contains(":")) {
						currentLine = testLine;
						break;
					}
				}
				if (i < 0)
					return null;
			}

			int lineLength = currentLine.IndexOf(':');
			currentLine = currentLine.Substring(0, lineLength);

			int startindex = currentLine.LastIndexOf('!');
			String currentID = currentLine.Substring(startindex + 1, lineLength - 5);
			int hasStep = currentID.IndexOf(".");

			if (hasStep < 0) {
				task = "";
				if (activeSyntaxEditor.QS4Document.semanticParserType.Equals("motion"))
					task = "_MSBs.";

				task += currentID;
				step = null;
			} else {
				task = currentID.Substring(0, hasStep);
				step = currentID.Substring(hasStep + 1, currentID.Length - (hasStep + 1));
			}
			GoObject ret = QBProject.findEditorGoObject(task, step, ref activeEditor, ref node);
			return ret;
		}

		/// <summary>
		/// Inserts obj into the chart after the step at the editor's caret and writes a matching
		/// marker block into the code. It resolves the current step, rejects a DONE block, switches
		/// the main form to that step's page, and locates the next marker below as the insertion
		/// offset. The new object is added both to the document and to the editor task.
		/// </summary>
		public void addObjectFromEditor (EditorQB activeSyntaxEditor, IVObject obj, bool linked, System.Drawing.PointF location, bool selected, int additionalspacing) {
			SFCBase nextStep;
			int offset = 0;
			QBProject.editorTask activeEditor = null;

			DocumentLine currentDocumentLine = null;
			String task = null;

			base.Focus();

			UltraTreeNode unode = null;
			GoObject currentEditorStep = getCurrentEditorStep(activeSyntaxEditor, ref activeEditor, ref currentDocumentLine, ref task, ref unode);
			if (currentEditorStep == null || activeEditor == null) return;

			if (currentEditorStep is SFCDone) {
				QBMain.Error("Can't append after a DONE block!");
				return;
			}

			SFCBase cs = currentEditorStep as SFCBase;

			if (!QBProject.Instance.SelectedPage.Equals(cs.Page))
				QBMain.MainForm.changePage(cs.Page);

			GoObject above = currentEditorStep.Parent;
			int i;
			for (i = currentDocumentLine.Index + 1; i < activeSyntaxEditor.Document.Lines.Count; ++i) {
				currentDocumentLine = activeSyntaxEditor.Document.Lines[i];
				string testLine = currentDocumentLine.Text;
				if (testLine.StartsWith("// !!") && testLine.Contains(":")) {
					offset = currentDocumentLine.StartOffset;
					break;
				}
			}
			// The loop reaches Count only when no later marker exists; the text then goes at the
			// end of the document, and currentDocumentLine is passed on as null.
			if (i == activeSyntaxEditor.Document.Lines.Count) {
				currentDocumentLine = null;
				offset = activeSyntaxEditor.Document.Length;
			}

			GoObject go = null;

			if (linked && currentEditorStep != null) {
				location = new PointF(currentEditorStep.Center.X, currentEditorStep.Bounds.Bottom + 48 + additionalspacing);
			}

			if (location.IsEmpty) {
				RectangleF rect = this.DocExtent;
				PointF p = new PointF(rect.Left + rect.Width / 2, rect.Bottom - rect.Height / 2);
				obj.GoObject.Location = DrawingUtils.grid(p, this.GridCellSize.Width);
			} else {
				obj.GoObject.Location = DrawingUtils.grid(location, this.GridCellSize.Width);
			}

			Document.StartTransaction();
			(this.Document as IVDocument).addObject(obj);
			activeEditor.addGoObject(obj.GoObject);

			// Looks at the first outgoing link from the current step's bottom port. AddSourceLink
			// on obj's top port makes that link end at obj instead of its old target. If the old
			// target has a different FullName, a new default link joins obj's bottom port to that
			// target, placing obj between the two. Otherwise only the redirection happens. With no
			// suitable link, a fresh link joins the current step to obj.
			if (linked && currentEditorStep != null && currentEditorStep is IVObject) {
				GoPort upperPort = (currentEditorStep as IVObject).myBottomPort();
				GoPort thisPort = obj.myTopPort();
				GoPort leftPort = obj.myLeftSidePort();
				GoPort rightPort = obj.myRightSidePort();

				GoPortFilteredLinkEnumerator enumerator = upperPort.DestinationLinks;
				GoLabeledLink firstLink = (GoLabeledLink)enumerator.First;
				String newNextTransition = "";

				if (firstLink != null && firstLink.ToNode is IVObject) {
					if (firstLink.ToNode is IVObject) {
						go = firstLink.ToNode.GoObject;
						nextStep = go as SFCBase;
						if (nextStep.FullName.Equals(cs.FullName)) {
							thisPort.AddSourceLink(firstLink);
							newNextTransition = nameSteps();
							firstLink.RealLink.CalculateStroke();
							((SFCDocument)this.Document).updateParentTFE();
							this.Document.FinishTransaction(null);
						} else {
							thisPort.AddSourceLink(firstLink);
							// newNextTransition keeps the name from this first renaming; the later
							// call's return value is not stored.
							newNextTransition = nameSteps();
							firstLink.RealLink.CalculateStroke();
							this.Document.FinishTransaction(null);
							if (go != null) {
								thisPort = (go as IVObject).myTopPort();
								upperPort = obj.myBottomPort();
								leftPort = (go as IVObject).myLeftSidePort();
								rightPort = (go as IVObject).myRightSidePort();

								Type valueType = (this.Document as IVDocument).LinkDefault;
								GoLabeledLink newLink = System.Activator.CreateInstance(null, valueType.FullName).Unwrap() as GoLabeledLink;
								if (newLink != null) {
									upperPort.AddDestinationLink(newLink);
									thisPort.AddSourceLink(newLink);
									this.Document.Add(newLink.GoObject);
									nameSteps();
									newLink.RealLink.CalculateStroke();
									ScrollRectangleToVisible(obj.GoObject.Bounds);
									((SFCDocument)this.Document).updateParentTFE();
									this.Document.FinishTransaction(null);
								}

								// In the insertion case obj is moved 20 right and 18 further down
								// than the first placement.
								location = new PointF(currentEditorStep.Center.X + 20, currentEditorStep.Bounds.Bottom + 18 + 48 + additionalspacing);
								obj.GoObject.Location = DrawingUtils.grid(location, this.GridCellSize.Width);
							}
						}
					}
				} else {
					Type valueType = (this.Document as IVDocument).LinkDefault;
					GoLabeledLink newLink = System.Activator.CreateInstance(null, valueType.FullName).Unwrap() as GoLabeledLink;
					if (newLink != null) {
						upperPort.AddDestinationLink(newLink);
						thisPort.AddSourceLink(newLink);
						this.Document.Add(newLink.GoObject);
						newNextTransition = nameSteps();
						newLink.RealLink.CalculateStroke();
						ScrollRectangleToVisible(obj.GoObject.Bounds);
						((SFCDocument)this.Document).updateParentTFE();
						this.Document.FinishTransaction(null);
					}
				}

				// Builds the marker for the new block, such as "// !!Main.step7:" padded with
				// spaces to 60 characters, followed by "!![", the object's ToString and "]" and
				// two newlines. insertStep then writes it at the offset found above.
				String stepLine = "// !!" + task + "." + newNextTransition + ":";

				stepLine = stepLine.PadRight(60);

				stepLine += "!![" + ((GoObject)obj.GoObject).ToString() + "]\n\n";

				QBProject.Instance.insertStep(cs.FullName, task + "." + newNextTransition, ref activeSyntaxEditor, ref activeEditor, stepLine, offset, currentDocumentLine);
				return;
			}

			// Unlinked adds, or adds after a non-IVObject step, skip the code insertion and use
			// the same placement as addObject.
			if (linked) {
				Rectangle rect = this.DisplayRectangle;
				PointF p = new PointF(rect.Left + rect.Width / 2, rect.Bottom - rect.Height / 2);
				obj.GoObject.Location = DrawingUtils.grid(p, this.GridCellSize.Width);
			}

			ScrollRectangleToVisible(obj.GoObject.Bounds);
			this.Document.FinishTransaction(null);
		}

		/// <summary>
		/// Applies only to SFC documents. Grouping candidates from the selection are widened by
		/// SubGraphDraggingTool's effective selection. The group takes the primary's position and
		/// is added to the common parent subgraph, or to the document when the parent is not a
		/// subgraph. The selection is then moved into the group and the group is selected, all in
		/// one "group" transaction.
		/// </summary>
		public void Group () {
			if (!(this.Document as IVDocument).IsSFC)
				return;

			SFCGroup group = new SFCGroup();

			GoCollection col = GoUtils.getGroupSelection(this.Selection);
			if (col.IsEmpty || group == null)
				return;

			GoObject common = GoUtils.findCommonParent(col);

			this.StartTransaction();

			SubGraphDraggingTool tool = this.FindMouseTool(typeof(SubGraphDraggingTool)) as SubGraphDraggingTool;
			GoSelection sel = tool.ComputeEffectiveSelection((IGoCollection)col, true);

			group.Position = sel.Primary.Position;

			if (common is GoSubGraph)
				(common as GoSubGraph).Add(group);
			else
				this.Document.Add(group);

			group.AddCollection((IGoCollection)sel, true);

			this.Selection.Select(group);

			FinishTransaction("group");
		}
		/// <summary>
		/// Moves every child except the handle, label and port to the group's parent subgraph, or
		/// to its layer. In the layer case, links are moved into the document's links layer. The
		/// emptied group is then removed and the freed children become the selection, in one
		/// "ungroup" transaction.
		/// </summary>
		public void UnGroup () {
			if (!(this.Document as IVDocument).IsSFC)
				return;

			GoSubGraph sgo = this.Selection.Primary as GoSubGraph;
			if (sgo == null)
				return;

			this.StartTransaction();

			GoCollection newSelection = new GoCollection();
			foreach (GoObject obj in sgo) {
				if (obj == sgo.Handle || obj == sgo.Label || obj == sgo.Port)
					continue;
				newSelection.Add(obj);
			}

			if (sgo.Parent is GoSubGraph) {
				GoSubGraph subgraph = (GoSubGraph)sgo.Parent;
				subgraph.AddCollection(newSelection, true);
			} else {
				GoLayer layer = sgo.Layer;
				layer.AddCollection(newSelection, true);
				GoLayer linkLayer = layer.Document.LinksLayer;
				foreach (GoObject obj in newSelection) {
					IGoLink link = obj as IGoLink;
					if (link != null && link.GoObject.Layer != linkLayer) {
						linkLayer.Add(link.GoObject);
					}
				}
			}
			sgo.Remove();

			GoSelection selection = this.Selection;
			selection.Clear();
			foreach (GoObject obj in newSelection) {
				selection.Add(obj);
			}

			FinishTransaction("ungroup");
		}
		/// <summary>
		/// Resource objects kept with the clip contents; CopyToClipboard and OnDragDrop assign it,
		/// and the setter stores clones.
		/// </summary>
		private List<ResourceObjectNode> pasteCollectionResolver;

		public List<ResourceObjectNode> PasteCollectionResolver {
			get { return pasteCollectionResolver; }
			set { 
				// null is stored as is; any other list is copied entry by entry as clones, so
				// later adds or removals on the source list do not affect this copy.
				if (value == null) {
					pasteCollectionResolver = value;
					return;
				}
				
				pasteCollectionResolver = new List<ResourceObjectNode>();
				foreach (ResourceObjectNode ron in value) {
					pasteCollectionResolver.Add((ResourceObjectNode) ron.Clone());
				}
			}
		}
		/// <summary>
		/// Raised only for the length of EditPaste.
		/// </summary>
		private bool inPaste = false;

		public bool InPaste {
			get { return inPaste; }
			set { inPaste = value; }
		}


		/// <summary>
		/// GoDiagram drags, whose formats start with "Northwoods", go to the base view. A ListView
		/// selection is accepted as Copy only if every item's Tag is a LibraryItem, and an empty
		/// selection passes that test. Anything else gets no effect.
		/// </summary>
		protected override void OnDragEnter (DragEventArgs e) {
			string[] formats = e.Data.GetFormats();

			foreach (string format in formats) {

				if (format.StartsWith("Northwoods")) {
					base.OnDragEnter(e);
					return;
				}
				if (format.Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection")) {
					ListView.SelectedListViewItemCollection items = e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection") as ListView.SelectedListViewItemCollection;
					if (items != null) {
						bool allgood = true;
						foreach (ListViewItem item in items) {
							allgood &= (item.Tag is LibraryItem);
						}
						if (allgood) {
							e.Effect = DragDropEffects.Copy;
							return;
						}
					}
				}
			}
			e.Effect = DragDropEffects.None;
		}
		/// <summary>
		/// Repeats the drag-enter test on every move, so the cursor effect keeps matching the
		/// payload.
		/// </summary>
		protected override void OnDragOver (DragEventArgs e) {
			string[] formats = e.Data.GetFormats();

			foreach (string format in formats) {
				if (format.StartsWith("Northwoods")) {
					base.OnDragOver(e);
					return;
				}
				if (format.Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection")) {
					ListView.SelectedListViewItemCollection items = e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection") as ListView.SelectedListViewItemCollection;
					if (items != null) {
						bool allgood = true;
						foreach (ListViewItem item in items) {
							allgood &= (item.Tag is LibraryItem);
						}
						if (allgood) {
							e.Effect = DragDropEffects.Copy;
							return;
						}
					}
				}
			}
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Pastes each library item by swapping its document and resources into clip and
		/// PasteCollectionResolver and calling EditPaste, then restores both. Positions come from
		/// each library document plus the 8,8 paste offset; the drop point is not used.
		/// </summary>
		protected override void OnDragDrop (DragEventArgs e) {
			string[] formats = e.Data.GetFormats();
			foreach (string format in formats) {
				if (format.StartsWith("Northwoods")) {					
					base.OnDragDrop(e);
					return;
				}
				if (format.Equals("System.Windows.Forms.ListView+SelectedListViewItemCollection")) {
					ListView.SelectedListViewItemCollection items = e.Data.GetData("System.Windows.Forms.ListView+SelectedListViewItemCollection") as ListView.SelectedListViewItemCollection;
					if (items != null) {
						bool allgood = true;
						foreach (ListViewItem item in items) {
							allgood &= (item.Tag is LibraryItem);
						}

						if (allgood) {
							SFCDocument bclip = this.clip;
							List<ResourceObjectNode> bPasteCollectionResolver = this.PasteCollectionResolver;

							foreach (ListViewItem item in items) {
								LibraryItem li = item.Tag as LibraryItem;
								if (li != null) {
									this.clip = li.document;
									this.PasteCollectionResolver = li.resources;
									this.EditPaste();
								}
							}

							this.clip = bclip;
							// Restoring goes through the setter again, so the saved list is cloned
							// once more rather than reattached.
							this.PasteCollectionResolver = bPasteCollectionResolver;
						}
					}
				}
			}
			// After a library drop, as when no format matched, the effect is left as None.
			e.Effect = DragDropEffects.None;
		}
	}
}
