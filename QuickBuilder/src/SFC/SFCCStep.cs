/*
 * Draws a step node as a wheat-colored name row with a left and a right port, above an empty text
 * row, and keeps the node wide enough for the name. init sets the minimum width once, 16 narrower
 * than the inherited width. After that, each text change on the name reaches OnObservedChanged,
 * which remeasures the text and resizes the node while holding its location fixed.
 */
using Northwoods.Go;
using ActiproSoftware.SyntaxEditor;
using System;
using System.Drawing;
using QuickBuilder.QS;


namespace QuickBuilder.SFC
{

[Serializable]
public
class SFCCStep : SFCBase
{
//	STATIC
//---------------------------------------------------------------------

	static void init(SFCCStep s)
	{
		s.ClearItems();
		s.ItemWidth -= 16f;
		s.initialWidth = s.ItemWidth;
		s.stepname.TextColor = Color.Black;
		s.stepname.BackgroundColor = Color.Wheat;
		s.AddItem(s.stepname, s.CreatePort(true, 0), s.CreatePort(false, 0));
		s.AddItem(GoTextQB.CreateEmpty(1, -1), null, null);
	}

//	CONSTRUCTOR
//---------------------------------------------------------------------

	public
	SFCCStep()
	{
		init(this);
	}


//	EDIT
//------------------------------------------------------------------------------

	public override
	GoObject CreateEndPort(bool top)
	{
		return new SFCPort(top, false, false);
	}
	public override
	GoObject CreatePort(bool left, int idx)
	{
		// Only item 0, the name row, gets a port; every other index returns null.
		return idx > 0 ? null :
				new SFCPort(true, true, left);
	}
	//	Cloning

	public override
	GoObject CopyObject(GoCopyDictionary env)
	{
		SFCCStep obj = (SFCCStep)base.CopyObject(env);

		return obj;
	}

//	UPDATE
//------------------------

	public override
	ActiproSoftware.SyntaxEditor.Document newDocument(SFCBase obj)
	{
		return new QS4Document("c", obj);
	}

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
				// Location is saved before resizing and put back afterward so the node stays in
				// place.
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

		// Width becomes the larger of the measured text and the minimum: with initialWidth 80, a
		// name measuring 120 gives 120, and one measuring 50 gives 80.
		ItemWidth = sz.Width < initialWidth ? initialWidth : sz.Width;
	}
};

}
