using System;
using System.Drawing;
using System.Xml;
using ActiproSoftware.SyntaxEditor;

using Northwoods.Go;

using QuickBuilder.QS;
using QuickBuilder.ProjectResources;


namespace QuickBuilder.SFC
{

[Serializable]
public
class SFCEvent : TFE
{
	// condition text object
	public GoText condition;	// "LD M100"
	/// <summary>
	/// Used nowhere in the code shown here.
	/// </summary>
	public int evtID;

//	STATIC
//---------------------------------------------------------------------

	static void init(SFCEvent e)
	{
		// Rebuilds the item list in a fixed order: title, step name, parameter table, condition,
		// triangle. CopyObject depends on the condition being item 3.
		e.ClearItems();
		e.Brush = null;
		e.BorderPen = null;
		GoText etext = GoTextQB.CreateText("Event", false, -1);
		etext.BackgroundColor = Color.Gold;
		etext.Bold = true;
		etext.Alignment = GoObject.MiddleLeft;
		GoTriangle et = new GoTriangle();
		et.Brush = Brushes.Black;
		et.Pen = null;
		et.Resizable = false;
		et.Selectable = false;
		// Gives the triangle the height of the step name.
		et.Height = e.stepname.Height;
		e.AddItem(etext, null, null);
		e.condition = GoTextQB.CreateText("", true, 2);
		e.condition.TextColor = Color.Black;
		e.condition.BackgroundColor = Color.LightGray;
		e.condition.Wrapping = true;
		// The condition wraps at the node's width as it was before the parameter table widened it.
		e.condition.WrappingWidth = e.ItemWidth;
		e.condition.FontSize = 8f;
		e.condition.Italic = true;
		e.condition.AutoResizes = true;
		e.stepname.Alignment = GoObject.MiddleLeft;
		e.AddItem(e.stepname, null, null);
		TFE.initAndAdd(e);
		e.AddItem(e.condition, null, null);
		e.AddItem(et, null, null);
	}

//	CONSTRUCTOR
//---------------------------------------------------------------------

	public
	SFCEvent()
	{
		init(this);
	}

	//	IO
	//---------------------------------------------------------------------

	public override
	void ReadXml2(XmlReader r)
	{
		if(r.LocalName.Equals("condition"))
			condition.Text = r.ReadElementString("condition");

		base.ReadXml2(r);
	}

	public override
	void WriteXml2(XmlWriter w)
	{
		// Writes the condition before the base data, because ReadXml2 expects the condition
		// element first.
		w.WriteElementString("condition", condition.Text);

		base.WriteXml2(w);
	}

//	EDITING
//------------------------------------------------------------------------------

	public
	override GoObject CreateEndPort(bool top)
	{
		// The event has no top port; only the bottom port is created.
		return top ? null : (GoObject)new SFCPort(false, false, false);
	}

	//	Cloning

	public override
	GoObject CopyObject(GoCopyDictionary env)
	{
		SFCEvent obj = (SFCEvent)base.CopyObject(env);

		// Builds a fresh condition text object and puts it back at item 3, replacing whatever the
		// base copy placed there.
		obj.condition = GoTextQB.CreateText(obj.condition.Text, true, 2);
		obj.condition.TextColor = Color.Black;
		obj.condition.BackgroundColor = Color.LightGray;
		obj.condition.Wrapping = true;
		obj.condition.WrappingWidth = condition.WrappingWidth;
		obj.condition.FontSize = 8f;
		obj.condition.Italic = true;
		obj.condition.AutoResizes = true;
		obj.SetItem(3, obj.condition);

		return obj;
	}

//	UPDATE
//------------------------

	public override
	ActiproSoftware.SyntaxEditor.Document newDocument(SFCBase obj)
	{
		return new QS4Document("comment", obj);
	}

//	DRAWING
//------------------------------------------------------------------------------

	public override void colorCodeAsError(bool err){
		condition.BackgroundColor = err ? Color.Pink : Color.LightGray;
	}

		// This method is called when one of the GoObjects' properties changes.
	// If "observed" is part of a port, this method will be called with "observed" equal to the port.
	// This is called before OnChildChanged.
	protected override
	void OnObservedChanged(GoObject observed, int subhint,
							int oldI, Object oldVal, RectangleF oldRect,
							int newI, Object newVal, RectangleF newRect)
	{
		base.OnObservedChanged(observed, subhint, oldI, oldVal, oldRect, newI, newVal, newRect);

		if(observed.Equals(stepname))
		switch(subhint)
		{
			// for all Taks objects, the Text string is the same as the taskname
			case GoText.ChangedText:
				// Keeps the node where it is while resizing it to fit the new step name.
				PointF loc = Location;
				xLayoutChildren(observed);
				Location = loc;
				break;
		}
	}

		// This method is called when one of the panel's children (other than ports) has changed.
	// This is called after OnObservedChanged.
	private void xLayoutChildren(GoObject childchanged)
	{
		if(!(childchanged is GoTextQB))
			return;

		Graphics g = Graphics.FromHwnd(QBMain.MainForm.Handle);

		if(stepname == null)
			return;

		SizeF sz = g.MeasureString(stepname.Text, stepname.Font);

		// Width fits the measured name, but never goes below initialWidth.
		ItemWidth = sz.Width < initialWidth ? initialWidth : sz.Width;
	}
};

}
