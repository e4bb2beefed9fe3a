/*
 * A background worker refreshes the Value column of a debug watch window, handling one watched
 * node for each call to work. The first call, and every call after the last key, copies the keys
 * of window.debugData into an array under a lock on the window. Every pass start except the first
 * also sleeps for the controller's debug timeout. Each other call looks up one key and writes one
 * of three things: polled property values into propsTable rows, a data point's value with units
 * into watchTable, or the storage type name for other assignments. Every access to the window's
 * dictionary and tables locks the window object itself.
 */
using System;
using System.Collections.Generic;
using CTCThreadLib;
using System.Threading;
using System.Data;
using QuickBuilder.ProjectResources;
using static DebugWatch;

namespace QuickBuilder.Project
{
    class DebugDataUpdater : Updater
    {
        /// <summary>
        /// Milliseconds to sleep between passes; it starts at 500 and is overwritten from each
        /// found node's root controller.
        /// </summary>
        private int timeout = 500;
        private DebugWatchWindow window;
        /// <summary>
        /// Snapshot of the dictionary keys for the current pass; i is the index of the next key to
        /// process.
        /// </summary>
        private string[] keys;
        private int i = 0;
        /// <summary>
        /// Skips the sleep on the very first pass so that values appear at once.
        /// </summary>
        private bool firstThru = true;
        public DebugDataUpdater(DebugWatchWindow window)
        {
            this.window = window;
        }
        public override void work()
        {
            // Each call either starts a new pass or handles exactly one key. For example, with 3
            // keys, call 1 takes the snapshot, calls 2 to 4 process keys 0 to 2, and call 5 sleeps
            // and takes a new snapshot.
            if (keys == null || i >= keys.Length)
            {
                // This takes care of multi-threading - rebuild array of keys
                //  so that modifying the dictionary by another thread is taken into account.
                lock (window)
                {
                    keys = new string[window.debugData.Keys.Count];
                    window.debugData.Keys.CopyTo(keys, 0);
                }
                this.i = 0; // new thru
                if (firstThru)
                    firstThru = false;
                else
                    Thread.Sleep(timeout);
            }
            else
            {
                DebugWatchWindow.DebugDataInfo info;
                bool found;
                lock (window)
                    found = window.debugData.TryGetValue(keys[this.i], out info);
                if (found)
                {
                    ControllerResource cr = info.node.RootController;
                    if (cr != null) this.timeout = cr.Timeout_DEBUG_WINDOW;
                    if (info.node.Assignment == null)
                    {
                        // A node without an assignment is polled only if it is an IQS4Object or an
                        // IPO; any other such node gets no update.
                        if (info.node is IQS4Object || info.node is IPO)
                        {
                            lock (window)
                            {
                                // Selects every property row bound to this node's GUID, and the
                                // window stays locked across all of the polls for those rows.
                                DebugWatch.PropertyTableRow[] rows = (PropertyTableRow[])window.propsTable.Select("GUID='" + info.node.Guid + "'");
                                foreach (PropertyTableRow row in rows)
                                {
                                    // Starts at -1 and is passed by reference so that
                                    // getQS4PropertyValue can report why a read failed.
                                    int error = -1;
                                    object value = info.node.getQS4PropertyValue(row.ObjIndex, row.ObjOffset, row.Type, ref error);
                                    if (value == null)
                                    {
                                        if (error == 12)
                                        {
                                            value = "<offline/timeout>";
                                        }
                                        else
                                        {
                                            value = "<unknown/offline>";
                                        }
                                    }
                                    row["Value"] = value;

                                    /*
                                     * When polling for value of multiple IQ S4 Objects, poll until error to see
                                     * if it is reasonable to continue reading the values. 
                                     */                                    
                                    if (error == 12)
                                    {
                                        // Any rows after this one keep their previous values until
                                        // the next pass.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (info.node.Assignment.storage == GeneralEnum.IOStorageTypeEnum.DataPoint)
                    {
                        object value = info.node.Value;
                        if (value == null)
                        {
                            value = "<unknown/offline>";
                        }
                        else
                        {
                            string units = info.node.Units;
                            // For example, a value of 42 with units "rpm" is shown as "42 rpm",
                            // and value then becomes a string.
                            if (units.Length > 0) value = value + " " + units;
                        }
                        lock (window)
                        {
                            // IndexOf returns -1 if the row has left watchTable since the
                            // snapshot, and the write is then skipped.
                            int index = window.watchTable.Rows.IndexOf(info.row);
                            if (index >= 0)
                            {
                                window.watchTable.Rows[index]["Value"] = value;
                            }
                            // Because units are appended as text, value is still an int only when
                            // units is empty, so the binary dialog is updated only in that case.
                            if (info.binaryDialog != null && info.node.Assignment.type == GeneralEnum.DataTypeEnum.Binary && value is int)
                            {
                                info.binaryDialog.updateBooleanInvoke((int)value);
                            }
                        }
                    }
                    else
                    {
                        lock (window)
                        {
                            int index = window.watchTable.Rows.IndexOf(info.row);
                            if (index >= 0)
                            {
                                // For assignments that are not data points, the storage type name
                                // is shown in place of a value.
                                window.watchTable.Rows[index]["Value"] = info.node.Assignment.storage.ToString();
                            }
                        }
                    }
                }
                // Advances whether or not the key was found, so a missing key cannot stall the
                // pass.
                this.i++;
            }
            // Runs on every call, including pass starts and skipped keys.
            window.updateLastUpdate();
        }
    }
}
