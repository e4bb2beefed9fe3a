/*
 * Defines the terminating step of an SFC diagram: a rounded violet box labelled "done", with one
 * port on top and no side ports. The background shape is a separate child that LayoutChildren
 * resizes to the list group after fitting the width to the label text. The Background property,
 * Remove, ChangeValue and the copy overrides keep that reference consistent through removal, undo
 * and copying. ReadXml2 and WriteXml2 add nothing for this step.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

using Northwoods.Go;

namespace QuickBuilder.SFC
{
	[Serializable]
	public class SFCDone : SFCBase
	{
		/// <summary>
		/// Change hint that records background swaps for undo and redo; ChangeValue recognises it.
		/// </summary>
		public const int ChangedBackground = 12000;

		private GoObject back;

		// constructors

		private static void init( SFCDone s )
		{
            s.ClearItems();

			// Remembers the reduced width as initialWidth, the smallest width LayoutChildren will
			// allow.
			s.ItemWidth -= 32f;
			s.initialWidth = s.ItemWidth;
			
            s.back = s.CreateBackground();
            // Inserting before null places the background first among the children, so it draws
            // behind the label.
            s.InsertBefore(null, s.back);

			// don't draw the list group itself
			s.ListGroup.Brush = null;
			s.ListGroup.LinePen = null;
			s.LinePen = null;

			// done label
			s.stepname.TextColor = Color.White;
			s.stepname.TransparentBackground = true;
            s.stepname.Text = "done";
            s.stepname.AutoResizes = true;
            s.stepname.Editable = false;
            s.AddItem(s.stepname, null, null);

		}

		public SFCDone()
		{
			init( this );
		}

		// properties

		public override System.Drawing.PointF Location
		{
			// Location refers to the centre, so positioning the step moves it by its middle point.
			get { return this.Center; }
			set { this.Center = value; }
		}

		// overridden methods

		protected virtual GoObject CreateBackground()
		{
			GoRoundedRectangle brr = new GoRoundedRectangle();
			((GoRoundedRectangle)brr).Corner = new SizeF(8, 8);
			brr.Selectable = false;
			brr.Pen = null;
			brr.Brush = Brushes.BlueViolet;
            return brr;
		}

		public override void ReadXml2( XmlReader r )
		{
		}
		public override void WriteXml2( XmlWriter w )
		{
		}

		public override GoObject CreateEndPort( bool top )
		{
			// Only the top end gets a port, so nothing can connect below a done step.
			if ( !top ) return null;

			SFCPort initial = new SFCPort(true, false, false);
			return initial;
		}

		public override GoObject CreatePort( bool left, int idx )
		{
			return null;
		}

		public virtual GoObject Background
		{
			get { return this.back; }
			set
			{
				GoObject old = this.back;
				if ( old != value )
				{
					if ( old != null )
						Remove( old );
					this.back = value;
					if ( value != null )
						this.InsertBefore( null, value );
					// Reports both the old and the new background, so undo and redo can restore
					// either one through ChangeValue.
					this.Changed( ChangedBackground, 0, old, NullRect, 0, value, NullRect );
				}
			}
		}

		public override void ChangeValue( GoChangedEventArgs e, bool undo )
		{
			int h = e.SubHint;

			if ( h == ChangedBackground )
			{
				this.Background = (GoObject)e.GetValue( undo );
				return;
			}

			base.ChangeValue( e, undo );
		}

		public override void Remove( GoObject obj )
		{
			base.Remove( obj );

			// Clears the field when the background itself is removed, so no stale reference
			// remains.
			if ( obj == this.back )
				this.back = null;
		}
        
		public override void LayoutChildren( GoObject childchanged )
		{
			base.LayoutChildren( childchanged );

			if ( back == null )
				return;

            //setting Done step width - based on step name length
            Graphics g = Graphics.FromHwnd(QBMain.MainForm.Handle);
            
            SizeF size = g.MeasureString(stepname.Text, stepname.Font);
            g.Dispose();

            // The width is the larger of initialWidth and the measured label width; for example, a
            // 40-pixel label with an initialWidth of 60 stays at 60.
            if(size.Width < initialWidth)
                ItemWidth = initialWidth;
            else
                ItemWidth = size.Width;

            GoPort p = this.GetLeftPort(0);
            if (p != null)
            {
                RectangleF pr = p.Bounds;
                // Pins the ports just outside the list group: the left port ends at its left edge
                // and the right port starts at its right edge.
                pr.X = this.ListGroup.Left - pr.Width;
                p.Bounds = pr;
            }
            p = this.GetRightPort(0);
            if (p != null)
            {
                RectangleF pr = p.Bounds;
                pr.X = this.ListGroup.Left + this.ListGroup.Width;
                p.Bounds = pr;
            }
			this.back.Bounds = this.ListGroup.Bounds;
        }
		protected override void CopyChildren( GoGroup newgroup, GoCopyDictionary env )
		{
			base.CopyChildren ( newgroup, env );

			SFCDone done = (SFCDone)newgroup;
			// Maps the background to its counterpart in the copy, so the copy never points at the
			// original's shape.
			done.back = (GoObject)env[back];
		}
		public override GoObject CopyObject( GoCopyDictionary env )
		{
			SFCDone done = (SFCDone)base.CopyObject( env );
			done.back = (GoObject)env[back];
			return done;
		}

        public override ActiproSoftware.SyntaxEditor.Document newDocument(SFCBase obj)
        {
            return new QS.QS4Document("comment", obj);
        }

        public override string GetToolTip(GoView view)
        {
            return getCodeAsText(true).Trim();
        }
    }
}
