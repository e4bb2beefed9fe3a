/*
 * Shows a controller's symbol table in the left list and selected symbols with their values in the
 * right list view, and writes a value typed in the edit box back to the controller. Load connects
 * to initialController, fills the list through updateSymbols and then starts an UpdaterThread
 * built around a DataUpdater given this form; FormClosing stops that thread. The connection,
 * symbol table GUID, tick state, saved selections and stop-motion flag are internal fields, so
 * other classes in the assembly can read and set them. The edit box and change button stay
 * disabled unless exactly one row is selected and the typed text suits that symbol.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LorriRio;
using CTCThreadLib;

namespace QuickScope {
	[NUnit.Framework.TestFixture]
	public partial class QBQuickView : Form {

        /// <summary>
        /// Stays null until a connection succeeds; updateSymbols tries to connect again while it is
        /// null.
        /// </summary>
        internal BinaryConnection con;

        /// <summary>
        /// Symbol table GUID read last; set to empty when loading the table fails.
        /// </summary>
        internal String guid;

        internal int tickcounter;

        /// <summary>
        /// Reset to TickState.INIT at the end of every updateSymbols call, including the early
        /// return for an empty GUID.
        /// </summary>
        internal TickState state;

        /// <summary>
        /// When true, the next updateSymbols reselects the symbols in lastSelections by name and
        /// then clears this flag.
        /// </summary>
        internal bool savedSelections;

        /// <summary>
        /// Starts as an empty array, so the restore loop does nothing if no selections were saved.
        /// </summary>
        internal Symbol[] lastSelections = new Symbol[0];

        /// <summary>
        /// Set by the stop motion button; nothing in this form clears it.
        /// </summary>
        internal bool doStopMotion;
        /// <summary>
        /// Must be set before the form loads; if it is null, Load makes no connection and the list
        /// stays empty.
        /// </summary>
        public string initialController;

		/**
		 * Instantiate the form.
		 */
		public QBQuickView() {
			InitializeComponent();
		}

        /// <summary>
        /// Created at the end of Load and stopped in FormClosing.
        /// </summary>
        UpdaterThread updater;

		private void QBQuickView_Load(object sender, EventArgs e) {
            tickcounter = 0;

            if (initialController != null) {
                // A failed connection or symbol load only changes the title to "not connected";
                // the form still opens and the updater still starts.
                try {
                    con = BinaryConnection.getConnection(initialController);
                    guid = con.getSymbolTableGUID();
                    updateSymbols(null);
                    this.Text = "QuickView : " + initialController;
                } catch (Exception) {
                    this.Text = "QuickView : not connected";
                }
            }

			handleResize();

            updater = new UpdaterThread(new DataUpdater(this));
		}

        private void QBQuickView_FormClosing(object sender, FormClosingEventArgs e) {
            updater.stop();
        }

        /**
         * create and display the form
         */
        [NUnit.Framework.Test]
        public void Test_QuickView() {
            // ShowDialog blocks until the window is closed.
            initialController = "con5300";
            this.ShowDialog();
        }

        /**
         * set value registers
         */
        private void changeButton_Click(object sender, EventArgs e) {
            String txt = editTB.Text;
            ListView.SelectedIndexCollection sel = listView.SelectedIndices;
            // A write happens only when exactly one row is selected and its Tag is a Symbol;
            // anything else does nothing.
            if (sel.Count == 1) {
                ListViewItem lvi = listView.Items[sel[0]]; // The listview item that is selected.
                if (lvi.Tag is Symbol) {
                    Symbol sym = lvi.Tag as Symbol;
                    // String symbols send the raw text, while numeric symbols need text that
                    // Double.TryParse accepts; text that fails to parse is dropped without a
                    // message.
                    if (sym.IsString) {
                        try {
                            if (sym.IsRegister) {
                                // Registers are written by their own number with zero object and
                                // property; other symbols go through 36822 for axis registers and
                                // 36820 otherwise, passing object and property numbers.
                                con.put1v(sym.RegisterOrObjectNumber, sym.VariantType, 0, 0, txt);
                            } else {
                                con.put1v((sym.IsAxisRegister ? 36822 : 36820), sym.VariantType, sym.RegisterOrObjectNumber, sym.PropertyNumber, txt);
                            }
                        } catch (Exception) {
                            MessageBox.Show(this, "Unable to write new value to controller.", "QuickView", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    } else {
                        double val;
                        if (Double.TryParse(txt, out val)) {
                            try {
                                if (sym.IsRegister) {
                                    con.put1v(sym.RegisterOrObjectNumber, sym.VariantType, 0, 0, val);
                                } else if (sym.RegisterOrObjectNumber < 0) {
                                    // A negative object number is sent as object -9 with variant
                                    // type 0x10, whatever the symbol's own type.
                                    con.put1v(36820, 0x10, -9, sym.PropertyNumber, val);
                                } else {
                                    con.put1v((sym.IsAxisRegister ? 36822 : 36820), sym.VariantType, sym.RegisterOrObjectNumber, sym.PropertyNumber, val);
                                }
                            } catch (Exception) {
                                MessageBox.Show(this, "Unable to write new value to controller.", "QuickView", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                }
            }
        }

        /**
         * call changeButton_Click to handle value setting when the return key is pressed.
         */
        private void editTB_KeyPress(object sender, KeyPressEventArgs e) {
            // Enter is marked handled so the text box does not take it, and the text is selected
            // so the next typing replaces it; the button state is checked again before the write.
            if (e.KeyChar == '\r') {
                e.Handled = true;
                editTB.SelectAll();
                changeButton.Enabled = validChangeValue();
                if (changeButton.Enabled) {
                    changeButton_Click(this, null);
                }
            }
        }

        /**
         * enable editing only when exactly one item is selected.
         */
        private void listView_SelectedIndexChanged(object sender, EventArgs e) {
            if (listView.SelectedIndices.Count == 1) {
                editTB.Enabled = true;
                changeButton.Enabled = validChangeValue();
            } else {
                editTB.Enabled = false;
                changeButton.Enabled = false;
            }
        }

        /**
         * @return true if the user has chosen a valid register to set.
         */
        internal bool validChangeValue() {
            // Any string symbol is valid; a numeric one is valid only if the text parses, so
            // "12.5" passes and "abc" fails, and separators follow the current culture.
            ListView.SelectedIndexCollection sel = listView.SelectedIndices;
            if (sel.Count == 1) {
                ListViewItem lvi = listView.Items[sel[0]];
                if(lvi.Tag is Symbol) {
                    Symbol sym = lvi.Tag as Symbol;
                    if (sym.IsString) {
                        return true;
                    } else {
                        String txt = editTB.Text;
                        double val;
                        if (Double.TryParse(txt, out val)) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void editTB_KeyUp(object sender, KeyEventArgs e) {
            // Checked again after every key so the button follows the typed text.
            changeButton.Enabled = validChangeValue();
        }

        private void QBQuickView_ResizeEnd(object sender, EventArgs e) {
            handleResize();
        }

        private void QBQuickView_Resize(object sender, EventArgs e) {
            handleResize();
        }

        /**
         * make changes to the display when the window is resized.
         */
        internal void handleResize() {
            // Fills the strip beside the button, e.g. a 322-wide strip with the 23-wide button
            // gives 322 - 23 - 8 = 291.
            editTB.Width = editStrip.Width - changeButton.Width - 8;
        }

        /**
         * update the symbol table data.
         */
        public void updateSymbols(List<Symbol> syms) {
            // A null list means reading from the controller; otherwise the given symbols are shown
            // as they are.
            resList.Items.Clear();
            if (syms == null) {
                // update from the controller
                try {
                    // DoEvents between controller calls keeps the window responsive while the
                    // table loads.
                    System.Windows.Forms.Application.DoEvents();
                    // A controller that could not be reached at open is tried again here.
                    if (con == null && initialController != null) con = BinaryConnection.getConnection(initialController);
                    String newGuid = con.getSymbolTableGUID();
                    // An empty GUID leaves the list empty and returns before selections are
                    // restored, so savedSelections stays set for a later call.
                    if (newGuid.Length == 0) {
                        resList.Items.Clear();
                        Application.DoEvents();
                        state = TickState.INIT;
                        return;
                    }
                    guid = newGuid;

                    System.Windows.Forms.Application.DoEvents();
                    // A negative count is treated as 0, so no symbols are read.
                    int cnt = (con == null) ? 0 : con.getSymbolTableCount();
                    if (cnt < 0) {
                        cnt = 0;
                    }
                    System.Windows.Forms.Application.DoEvents();
                    for (int i=0; i<cnt; i++) {
                        Symbol sym = con.getSymbol(i);
                        System.Windows.Forms.Application.DoEvents();
                        resList.Items.Add(sym);
                    }
                } catch (Exception) {
                    // Any failure during loading leaves an empty list and an empty GUID.
                    guid = "";
                    resList.Items.Clear();
                }
            } else {
                resList.Items.AddRange(syms.ToArray());
            }

            if (savedSelections) {
                // Each saved symbol reselects only the first item with the same name; names no
                // longer present are skipped.
                foreach (Symbol restoreSym in lastSelections) {
                    if (restoreSym != null) {
                        // reselect the symbol with the same name
                        String rsName = restoreSym.Name;
                        for (int i=0; i<resList.Items.Count; i++) {
                            Symbol match = resList.Items[i] as Symbol;
                            if (match.Name.Equals(rsName)) {
                                resList.SelectedItems.Add(match);
                                break;
                            }
                        }
                    }
                }
                savedSelections = false;
            }

            System.Windows.Forms.Application.DoEvents();
            state = TickState.INIT;
        }

        public int timerInterval = 500;

        private void stopMotionButton_Click(object sender, EventArgs e) {
            // Only raises the flag; no motion command is sent from this form.
            doStopMotion = true;
        }

	}
}
