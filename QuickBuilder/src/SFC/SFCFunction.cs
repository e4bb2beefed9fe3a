/*
 * Diagram node for a function, with a dark gray bold Function header above the step name, followed
 * by whatever TFE.initAndAdd adds. It has an end port only at the bottom. When the step name's
 * text changes, the node is resized to fit the text and put back at its old location.
 */
using System;
using System.Drawing;
using Northwoods.Go;
using Northwoods.Go.Layout;
using ActiproSoftware.SyntaxEditor;

namespace QuickBuilder.SFC
{
	[Serializable]
	public class SFCFunction : TFE
	{
		public SFCFunction() : base()
		{
			init(this);
		}


		private static void init(SFCFunction f)
		{
			f.ClearItems();
			
			GoText label=GoTextQB.CreateText("Function",false,-1);
			label.BackgroundColor=Color.DarkGray;
			label.TextColor=Color.Black;
			label.Bold=true;
			f.AddItem(label,null,null);

			f.AddItem(f.stepname,null,null);
					
			TFE.initAndAdd(f);			
		}

		public override GoObject CreateEndPort(bool top)
		{			
			// The top end returns null, so no port is created there.
			return top?null:new SFCPort(false,false,false);					
		}

		public override GoObject CopyObject(GoCopyDictionary env)
		{
			SFCFunction fb=(SFCFunction)base.CopyObject(env);
			return fb;
		}

		public override Document newDocument(SFCBase obj)			
		{
			return new QS.QS4Document("comment",obj);
		}


		protected override void OnObservedChanged(GoObject observed, int subhint, int oldI, object oldVal, System.Drawing.RectangleF oldRect, int newI, object newVal, System.Drawing.RectangleF newRect)
		{
			base.OnObservedChanged (observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);
			
			if (!observed.Equals(stepname)){return;}							
			PointF pp;
			switch(subhint){case GoText.ChangedText:
								pp=this.Location;							
								this.xLayoutChildren(observed);
								this.Location=pp;
								break;
			}
		}

		public void xLayoutChildren(GoObject childchanged)
		{
			if (!(childchanged is GoTextQB)){return;}
					
			Graphics g=Graphics.FromHwnd(QBMain.MainForm.Handle);			
			if (stepname==null) {return;}
			SizeF ss=g.MeasureString(stepname.Text,stepname.Font);
			// Width never drops below initialWidth: if initialWidth is 80, text measuring 120
			// gives 120 and text measuring 50 gives 80.
			ItemWidth=(ss.Width<initialWidth?initialWidth:ss.Width);
		}					
	}
}
