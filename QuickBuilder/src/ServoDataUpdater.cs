/*
 * Runs one polling step for a worker thread. Unless the servo tuning window is closing or not yet
 * loaded, it calls writeToAxis on the UI thread through Invoke if the window is visible, then
 * pauses 250 ms.
 */
using System.Threading;
using System.Windows.Forms;
using CTCThreadLib;
using Infragistics.Win.UltraWinGrid;

namespace QuickBuilder
{
    class ServoDataUpdater : CTCThreadLib.Updater
    {
        private readonly ServoTune window;

        public ServoDataUpdater(ServoTune window)
        {
            this.window = window;
        }

        public override void work()
        {
            if (window.closing)
                return;
            if (!window.loaded)
                return;
            if (window.Visible)
                window.Invoke(new MethodInvoker(window.writeToAxis));
            Thread.Sleep(250); // do this tiny pause between grabs
        }
    }
}
