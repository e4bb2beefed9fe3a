/*
 * Base for SFC blocks that own parameters and locals. Each is a QS2Resource held in one
 * dictionary, keyed by "#" plus the name for parameters and "$" plus the name for locals, and its
 * register range decides which kind it is. updatePT is the hub: after any load, add or delete it
 * rebuilds the collapsible Parameters and Locals lists and renumbers registers consecutively in
 * enumeration order. The set is saved and loaded as a param-locals XML element, and the context
 * menu builds add and delete entries that edit the dictionary and then call updatePT.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;
using Northwoods.Go;

using QuickBuilder.QS;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.SFC
{


public
abstract class TFE : SFCBase
{
	/// <summary>
	/// Parameters use 36001 to 36009, nine registers. 36010 is shared by the return value and event
	/// enable and counts as neither kind. Locals use 36011 to 36100, ninety registers.
	/// </summary>
	public const int FIRST_PARAM_REGISTER = 36001;
	public const int N_PARAM_REGISTERS = 9;
	public const int LAST_PARAM_REGISTER = 36009;
	public const int RETURN_REGISTER = 36010;
	public const int EVTENABLE_REGISTER = 36010;
	public const int FIRST_LOCAL_REGISTER = 36011;
	public const int N_LOCAL_REGISERS = 90;
	public const int LAST_LOCAL_REGISTER = 36100;

	public const int TASK_MAIN_BLOCK_WIDTH_ADJUSTMENT = 32;

	public CollapsingRecordNode param;
	protected Dictionary<string, QS2Resource> local;

	public TFE()
	{
		local = new Dictionary<string, QS2Resource>();
	}

	/// <summary>
	/// Widens the block by 32, records that as the minimum width, and appends the record node after
	/// whatever items the caller has already added. SFCEvent's init calls it after its label and
	/// name rows, which puts param at item 2 and the condition at item 3.
	/// </summary>
	public static void initAndAdd(TFE obj)
	{
		obj.widthAdj = TASK_MAIN_BLOCK_WIDTH_ADJUSTMENT;
		obj.ItemWidth += obj.widthAdj;
		obj.initialWidth = obj.ItemWidth;
		obj.param = new CollapsingRecordNode();
		obj.AddItem(obj.param, null, null);

		obj.updatePT(false);
	}

	//	ACCESSORS
	//--------------------------------------------------------------------------

	public Dictionary<string, QS2Resource> LocalResources
	{
		get
		{
			return local;
		}
	}

	public static
	bool isParameter(QS2Resource r)
	{
		return	r.QS2RegNum >= FIRST_PARAM_REGISTER &&
				r.QS2RegNum <= LAST_PARAM_REGISTER;
	}

	public static
	bool isLocal(QS2Resource r)
	{
		return	r.QS2RegNum >= FIRST_LOCAL_REGISTER &&
				r.QS2RegNum <= LAST_LOCAL_REGISTER;
	}

//	IO
//------------------------------------------------------------------------------

	public override
	void ReadXml2(XmlReader r)
	{
		// The param-locals element is read only when the reader is on it, but updatePT runs either
		// way so registers and display are refreshed before the base class reads on.
		if(r.LocalName.Equals("param-locals"))
			readPT(r);

		updatePT(false);
		base.ReadXml2(r);
	}

	private
	void readPT(XmlReader r)
	{
		local.Clear();

		// An empty element still has to be consumed so the reader moves past it.
		if(r.IsEmptyElement)
		{
			r.ReadElementString("param-locals");
			return;
		}

		r.ReadStartElement("param-locals");

		while(r.NodeType != XmlNodeType.EndElement)
		{
			// Each resource is preceded by an i element written by writePT; its value is read and
			// discarded.
			r.ReadElementString("i");
			QS2Resource res = QS2Resource.ReadXml(r, this);
			// Resources outside both ranges are dropped, and a repeated name makes Dictionary.Add
			// throw.
			if(isLocal(res))
				local.Add("$" + res.localName, res);
			else if(isParameter(res))
				local.Add("#" + res.localName, res);
		}

		r.ReadEndElement();
	}

	public override
	void WriteXml2(XmlWriter w)
	{
		writePT(w);
		base.WriteXml2(w);
	}

	private
	void writePT(XmlWriter w)
	{
		w.WriteStartElement("param-locals");

		int i = 0;
		foreach(string n in local.Keys)
		{
			w.WriteElementString("i", i.ToString());
			local[n].WriteXml(w);
			i++;
		}

		w.WriteEndElement();
	}

	/// <summary>
	/// Returns the i-th parameter, counting from 0 in enumeration order, or null if there are
	/// fewer: with parameters a and b, i = 1 gives b and i = 2 gives null.
	/// </summary>
	public QS2Resource getParam(int i)
	{
		foreach(QS2Resource r in local.Values)
			if(isParameter(r))
				if(i>0)
					i--;
				else
					return r;
		return null;
	}

	public int NextLocal
	{
		// First register past the existing locals: with 3 locals this is 36014.
		get{return LocalCount + FIRST_LOCAL_REGISTER;}
	}
	public int LocalCount
	{
		get
		{
			int r = 0;
			foreach(QS2Resource res in local.Values)
				if(isLocal(res))
					r++;
			return r;
		}
	}
	public int NextParam
	{
		get{return ParamCount + FIRST_PARAM_REGISTER;}
	}
	public int ParamCount
	{
		get
		{
			int r = 0;
			foreach(QS2Resource res in local.Values)
				if(isParameter(res))
					r++;
			return r;
		}
	}

	public void updatePT(bool expanded)
	{
		param.List.Clear();

		CollapsingRecordNodeItemList pGroup = new CollapsingRecordNodeItemList();
		pGroup.Text = "Parameters"; pGroup.Selectable = false;
		param.List.Add(pGroup);
		CollapsingRecordNodeItemList lGroup = new CollapsingRecordNodeItemList();
		lGroup.Text = "Locals"; lGroup.Selectable = false;
		param.List.Add(lGroup);

		int pi = FIRST_PARAM_REGISTER;
		int li = FIRST_LOCAL_REGISTER;

		foreach(QS2Resource r in local.Values)
			if(isParameter(r))
			{
				// Registers are reassigned from the start of each range, so after a deletion the
				// remaining entries close the gap: parameters a and c become 36001 and 36002.
				r.QS2RegNum = pi++;
				string s = "#" + r.localName
					+ (r.indirect ? "* " : " ")
					+ r.TypeAndStorage + " (" + r.QS2RegNum + ")";
				CollapsingRecordNodeItem it = param.MakeItem(s);
				it.Tag = r;
				pGroup.Add(it);
			}
			else if(isLocal(r))
			{
				r.QS2RegNum = li++;
				string s = "$" + r.localName
					+ (r.indirect ? "* " : " ")
					+ r.TypeAndStorage + " (" + r.QS2RegNum + ")";
				CollapsingRecordNodeItem it = param.MakeItem(s);
				it.Tag = r;
				lGroup.Add(it);
			}

		if(expanded)
		{
			pGroup.Expand();
			lGroup.Expand();
		}
		else
		{
			pGroup.Collapse();
			lGroup.Collapse();
		}

		// Children are laid out again within the current bounds so the node fits the rebuilt
		// lists.
		RescaleChildren(this.Bounds);
	}

	//	Cloning

	public override
	GoObject CopyObject(GoCopyDictionary env)
	{
		TFE obj = (TFE)base.CopyObject(env);
		// The base copy has already copied the record node; env maps the original to that copy, so
		// the field points into the new block.
		obj.param = (CollapsingRecordNode)env[param];
		CopyLocalObjects(obj);
		return obj;
	}

	public
	void CopyLocalObjects(TFE obj)
	{
		Dictionary<string, QS2Resource> newlocals = new Dictionary<string, QS2Resource>();

		foreach(string s in local.Keys)
		{
			// Each resource goes through QS2Resource.Clone and has localTFE set to the new block;
			// keys are rebuilt from the prefix and the name.
			QS2Resource r2 = QS2Resource.Clone(local[s]);
			r2.localTFE = obj;

			if(isLocal(r2))
				newlocals.Add("$" + r2.localName, r2);
			else if(isParameter(r2))
				newlocals.Add("#" + r2.localName, r2);
		}

		obj.local = newlocals;
	}


//	CONTEXT MENU
//------------------------------------------------------------------------------

	// types of taskib.base that are either modules or functions

	internal
	bool HasParameterMenu
	{
		// Events never get parameters, functions always do, and modules get them only when they
		// are not the starting step.
		get
		{
			if(this is SFCEvent)
				return false;
			else if(this is SFCFunction)
				return true;
			else if(this is SFCModule && (!(this as SFCModule).StartingStep))
				return true;
			else
				return false;
		}
	}

	void param_mi_Click(Object sender, EventArgs e)
	{
		// The menu item's Tag is a blank template resource made in handleContextMenu; it receives
		// the typed name and is itself added to the dictionary.
		QS2Resource r = (sender as MenuItem).Tag as QS2Resource;
		string o = LorsaLia.InputForm.InputBox("Resource name?", "QuickBuilder", "") as string;
		if(o == null)
			return;
		// The duplicate check runs before the name check, and either failure leaves the dictionary
		// unchanged.
		if(local.ContainsKey("#" + o))
		{
			QBMain.Error("Duplicate name found - resource not created.");
			return;
		}
		if(!ResourceObjectNode.isValidResourceName(o))
		{
			QBMain.Error("Invalid name - resource not created.");
			return;
		}

		r.localName = o;
		local.Add("#" + r.localName, r);
		updatePT(true);
	}

	void local_mi_Click(Object sender, EventArgs e)
	{
		QS2Resource r = (sender as MenuItem).Tag as QS2Resource;
		string o = LorsaLia.InputForm.InputBox("Resource name?", "QuickBuilder", "") as string;
		if(o == null)
			return;
		if(local.ContainsKey("$" + o))
		{
			QBMain.Error("Duplicate name found - resource not created.");
			return;
		}
		if(!ResourceObjectNode.isValidResourceName(o))
		{
			QBMain.Error("Invalid name - resource not created.");
			return;
		}

		r.localName = o;
		local.Add("$" + r.localName, r);
		updatePT(true);
	}

	void del_mi_Click(Object sender, EventArgs e)
	{
		// Tag holds the record items that were selected when the menu was built; items without a
		// resource Tag are skipped.
		List<CollapsingRecordNodeItem> li = (sender as MenuItem).Tag
					as List<CollapsingRecordNodeItem>;

		foreach(CollapsingRecordNodeItem it in li)
		{
			QS2Resource r = it.Tag as QS2Resource;
			if(r == null)
				continue;
			if(isLocal(r))
				local.Remove("$" + r.localName);
			else if(isParameter(r))
				local.Remove("#" + r.localName);
		}

		// The remaining entries are copied out and re-added to the cleared dictionary in their
		// current enumeration order, and updatePT then renumbers them.
		List<KeyValuePair<string, QS2Resource>> kept = new List<KeyValuePair<string, QS2Resource>>(local);
		local.Clear();
		foreach(KeyValuePair<string, QS2Resource> kv in kept)
			local.Add(kv.Key, kv.Value);

		updatePT(true);
	}

	//	handleContextMenu()
	internal
	void handleContextMenu(ContextMenu cm, GoInputEventArgs evt, GoView view)
	{
		List<CollapsingRecordNodeItem> li = param.SelectedItems;
		MenuItem ami = new MenuItem("add"),
		pmi = new MenuItem("parameter"),
		lmi = new MenuItem("local");
		ami.MenuItems.Add(pmi);
		ami.MenuItems.Add(lmi);
		// Adding parameters needs HasParameterMenu and fewer than nine parameters; adding locals
		// needs fewer than ninety locals.
		pmi.Enabled = HasParameterMenu;
		pmi.Enabled &= ParamCount < N_PARAM_REGISTERS;
		lmi.Enabled &= LocalCount < N_LOCAL_REGISERS;
		// For each type except any and each array kind, four entries are built: a direct and an
		// indirect ("* ") variant for parameters and for locals, each tagged with its own template
		// resource. Direct parameter entries are enabled only for scalar storage.
		foreach(ResourceObjectNode.oType t in Enum.GetValues(typeof(ResourceObjectNode.oType)))
			if(!t.Equals(ResourceObjectNode.oType.any))
			{
				MenuItem	ptmi = new MenuItem(t.ToString()),
							ltmi = new MenuItem(t.ToString());

				pmi.MenuItems.Add(ptmi);
				lmi.MenuItems.Add(ltmi);

				foreach(ResourceObjectNode.oArray ar in Enum.GetValues(typeof(ResourceObjectNode.oArray)))
				{
					MenuItem imi;

					imi = new MenuItem("", param_mi_Click);
					imi.Tag = QS2Resource.CreateParam(t, ar, "", this, false);
					imi.Text = (imi.Tag as QS2Resource).TypeAndStorage;
					imi.Enabled = ar == ResourceObjectNode.oArray.scalar;
					ptmi.MenuItems.Add(imi);

					imi = new MenuItem("", param_mi_Click);
					imi.Tag = QS2Resource.CreateParam(t, ar, "", this, true);
					imi.Text = "* " + (imi.Tag as QS2Resource).TypeAndStorage;
					ptmi.MenuItems.Add(imi);


					imi = new MenuItem("", local_mi_Click);
					imi.Tag = QS2Resource.CreateLocal(t, ar, "", this, false);
					imi.Text = (imi.Tag as QS2Resource).TypeAndStorage;
					ltmi.MenuItems.Add(imi);

					imi = new MenuItem("", local_mi_Click);
					imi.Tag = QS2Resource.CreateLocal(t, ar, "", this, true);
					imi.Text = "* "  + (imi.Tag as QS2Resource).TypeAndStorage;
					ltmi.MenuItems.Add(imi);
				}
			}

		cm.MenuItems.Add(ami);

// Without a selection list, only the add menu is shown.
if(li == null)
		return;


		// you cannot delete them if there are none
			if(li.Count > 0)
			{
				// A single item is named in the label; several give "delete selected items".
				MenuItem dmi = new MenuItem("delete" +
					(li.Count > 1 ? " selected items" : " '" + li[0].Text + "'"),
					new EventHandler(del_mi_Click));
				dmi.Tag = li;
				cm.MenuItems.Add(dmi);
			}
	}

};

}
