/*
 * Each call to work sleeps for the view's timer interval and then advances a state machine kept in
 * the view's state and tickcounter fields. Every 8th call in normal running compares the device
 * symbol table GUID with the view's GUID. An empty GUID leads to a lost-contact wait; a different
 * GUID leads to a symbol re-sync that ends by calling updateSymbols. Only while the state stays
 * NORMAL does the call go on to send a requested motion stop and to read and show the value of
 * each selected symbol. All changes to controls are made through view.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CTCThreadLib;
using LorriRio;
using LorsaLia;

namespace QuickScope
{
	public enum TickState
	{
		INIT,
		NORMAL,
		CHECKGUID,
		LOSTCONTACT,
		WAITCONNECT,
		UPDATESYMS,
		UPDATESYMSWAIT,
		UPDATESYMSDELAY
	}

	class DataUpdater : Updater
	{
		private readonly QBQuickView view;
		
		public DataUpdater(QBQuickView view)
		{
			this.view = view;
		}
		
		public override void work()
		{
			System.Threading.Thread.Sleep(view.timerInterval);
			try
			{
				// INIT and CHECKGUID loop again in the same call. After INIT the count is 1, so
				// calls 1 to 7 refresh values, and on the 8th the GUID check sends the state back
				// through INIT to NORMAL, so that call refreshes too.
				bool outloop = true;
				while(outloop)
				{
					outloop = false;
					switch( view.state )
					{
						case TickState.INIT:
							view.state = TickState.NORMAL;
							view.tickcounter = 0;
							outloop = true;
							break;
						case TickState.NORMAL:
							view.tickcounter++;
							if( view.tickcounter >= 8 )
							{
								view.state = TickState.CHECKGUID;
								outloop = true;
							}
							break;
						case TickState.CHECKGUID:
							string guid = view.con.getSymbolTableGUID();
							// An empty GUID is taken as lost contact; the stored GUID is cleared,
							// so the later compare fails and a re-sync follows.
							if( guid.Length == 0 )
							{
								view.guid = "";
								view.state = TickState.LOSTCONTACT;
								return;
							}
							else
							{
								if( view.guid.Equals(guid) )
								{
									view.state = TickState.INIT;
								}
								else
								{
									view.state = TickState.UPDATESYMS;
								}
								outloop = true;
							}
							break;
						case TickState.LOSTCONTACT:
							view.tickcounter = 0;
							view.Invoke(new MethodInvoker(delegate() {
								// The selection is saved only once, so the selection from before
								// the first loss or re-sync is kept until savedSelections is
								// cleared.
								if( !view.savedSelections )
								{
									view.lastSelections = new Symbol[view.resList.Items.Count];
									view.resList.SelectedItems.CopyTo(view.lastSelections, 0);
									view.savedSelections = true;
								}
								view.resList.Items.Clear();
								view.listView.Items.Clear();
								view.count.Text = "";
								view.updateTime.Text = "Communication error...will re-sync";
							}));
							view.state = TickState.WAITCONNECT;
							return;
						case TickState.WAITCONNECT:
							view.Invoke(new MethodInvoker(delegate() {
								view.listView.Items.Clear();
							}));
							view.tickcounter++;
							// After a loss of contact, 17 calls are made before a re-sync is
							// tried.
							if( view.tickcounter > 16 )
							{
								view.state = TickState.UPDATESYMS;
							}
							return;
						case TickState.UPDATESYMS:
							view.tickcounter = 0;
							view.state = TickState.UPDATESYMSDELAY;
							view.Invoke(new MethodInvoker(delegate() {
								if( !view.savedSelections )
								{
									view.lastSelections = new Symbol[view.resList.Items.Count];
									view.resList.SelectedItems.CopyTo(view.lastSelections, 0);
									view.savedSelections = true;
								}
								view.resList.Items.Clear();
								view.listView.Items.Clear();
								view.count.Text = "";
								view.updateTime.Text = "Re-syncing symbol table...";
							}));
							return;
						case TickState.UPDATESYMSDELAY:
							view.tickcounter++;
							// The re-sync waits 8 calls, then asks updateSymbols to reload.
							// UPDATESYMSWAIT only returns, so leaving that state depends on code
							// outside this method.
							if( view.tickcounter < 8 )
								return;
							view.state = TickState.UPDATESYMSWAIT;
							view.Invoke(new MethodInvoker(delegate() {
								if( !view.savedSelections )
								{
									view.lastSelections = new Symbol[view.resList.Items.Count];
									view.resList.SelectedItems.CopyTo(view.lastSelections, 0);
									view.savedSelections = true;
								}
								view.resList.Items.Clear();
								view.listView.Items.Clear();
								view.count.Text = "";
								view.updateTime.Text = "Re-syncing symbol table...";
								view.updateSymbols(null);
							}));
							return;
						case TickState.UPDATESYMSWAIT:
							return;
					} // end switch view.state
				}
			}
			catch (Exception)
			{
				// Any exception in the state handling drops the displayed rows and goes to
				// LOSTCONTACT on the next call.
				view.Invoke(new MethodInvoker(delegate() { view.listView.Items.Clear(); }));
				view.state = TickState.LOSTCONTACT;
				return;
			} // end try-catch for states
			
			// see if the user requested a motion stop
			if( view.doStopMotion )
			{
				view.doStopMotion = false;
				// Only LorriRio.DataError is caught here, and the stop request is already cleared,
				// so a failed stop is not retried.
				try {
					BinaryConnection con = view.con;
					if (con != null) {
						con.putvector(36820,1,-8,1024,new object[]{0});
					}
				} catch (LorriRio.DataError)
				{}
			} // end if user requested a stop
			
			// obtain the selection items in the list box
			Symbol[] actives = new Symbol[0];
			// The array is sized to all items but filled only with the selected ones, so the
			// entries after the selection stay null and the loop below counts up to the first
			// null.
			view.Invoke(new MethodInvoker(delegate() {
				actives = new Symbol[view.resList.Items.Count];
				view.resList.SelectedItems.CopyTo(actives, 0);
			}));
			
			// count the true active symbols
			int symcnt = 0;
			for(int i=0;i<actives.Length;i++)
			{
				if( actives[i] == null )
					break;
				++symcnt;
			}
			
			// A change in the number of selected symbols clears the rows, so they are rebuilt in
			// order below.
			if( symcnt != view.listView.Items.Count )
			{
				view.Invoke(new MethodInvoker(delegate() {
					view.listView.Items.Clear();
				}));
			} // end if list box selection count is not equal to var count
			
			// if empty, report and leave
			if( symcnt == 0 )
			{
				view.Invoke(new MethodInvoker(delegate() {
					view.count.Text = "";
					view.updateTime.Text = DateTime.Now.ToLongTimeString();
				}));
				return;
			} // end if no symbol was selected
			
			// otherwise update information for each symbol
			for( int i = 0; i < symcnt; ++i )
			{
				int idx = i;
				object vi;
				try {
					// Register symbols are read by register number. Object symbols with a negative
					// object number use a fixed boolean read with the property number. Other
					// object symbols read their property from 36822 if they are axis registers, or
					// from 36820 otherwise.
					if (actives[i].IsRegister)
					{
						vi = view.con.get1vWithError(actives[i].RegisterOrObjectNumber,actives[i].VariantType,0,0);
					}
					else
					{
						if (actives[i].RegisterOrObjectNumber < 0)
						{
							vi = view.con.get1vWithError(36820,0x10/*bool*/,-9/*ch value OP*/,actives[i].PropertyNumber);
						}
						else
						{
							vi = view.con.get1vWithError((actives[i].IsAxisRegister ? 36822 : 36820), actives[i].VariantType, actives[i].RegisterOrObjectNumber,actives[i].PropertyNumber);
						}
					}
				} catch (Exception)
				{
					// A failed read clears the rows, sets LOSTCONTACT and skips the remaining
					// symbols in this call.
					view.Invoke(new MethodInvoker(delegate() {
						view.listView.Items.Clear();
						view.state = TickState.LOSTCONTACT;
					}));
					return;
				}
				
				//  we currently have no way of determining the correct format specifier for the data
				//  this should be enhanced so that the symbol table contains the real var type
				//  until that time, we print it out without format to avoid other problems
				if (vi == null)
					vi = "<unknown/offline>";
				string vas = vi.ToString();

				// now we have the resource value as a string, update the list
				view.Invoke(new MethodInvoker(delegate() {
					try
					{
						ListViewItem lvi;
						// A row is added when the list has fewer rows than idx+1; otherwise the
						// existing row at idx is reused.
						if( idx >= view.listView.Items.Count )
						{
							lvi = new ListViewItem();
							lvi.SubItems.Add("resource");
							lvi.SubItems.Add("value");
							view.listView.Items.Add(lvi);
						}
						else
						{
							lvi = view.listView.Items[idx];
						}
						
						// make sure the displayed text is current
						if( lvi.SubItems[0].Text != actives[idx].Name )
						{
							lvi.SubItems[0].Text = actives[idx].Name;
						}
						// The text is written, and the fault tooltip rebuilt, only when the value
						// text has changed, which avoids redrawing unchanged rows.
						if( lvi.SubItems[1].Text != vas )
						{
							lvi.SubItems[1].Text = vas;
							// if name ends with ".fault1" decode the fault
							if (lvi.SubItems[0].Text.EndsWith(".fault1"))
							{
								lvi.ToolTipText = "";
								int fault1;
								// A value that does not parse as an int leaves the tooltip empty.
								// Otherwise the second element of each decoded entry is joined
								// with carriage returns.
								if (int.TryParse(vas,out fault1))
								{
									List<object[]> fstrlist = new List<object[]>();
									LorsaLia.QS4FaultDecode.interpretFault1(fault1, 0, fstrlist);
									
									string faultstr = "";
									foreach(object[] fs in fstrlist)
									{
										var s = (string)fs[1];
										if (faultstr.Length > 0) {
											faultstr += "\r";
										}
										faultstr += s;
									}
								
									lvi.ToolTipText = faultstr;
								}
								
							}
						}
						lvi.Tag = actives[idx];
					
						view.count.Text = symcnt + " item(s)";
						view.updateTime.Text = "@ " + DateTime.Now.ToLongTimeString();
					}
					catch (Exception)
					{
						view.Invoke(new MethodInvoker(delegate() {
							view.listView.Items.Clear();
							view.state = TickState.LOSTCONTACT;
						}));
					}
				}));
			} // next symbol
		} // end of work()
	}
}
