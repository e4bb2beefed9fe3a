/*
 * Declares event argument types for a popup's opening, closing and closed notifications. The
 * closing and closed types carry a public aborted flag, which stays false unless the constructor
 * sets it.
 */
using System;

namespace QuickBuilder.Util
{
    public class PopupOpeningEventArgs:EventArgs
    {
        public PopupOpeningEventArgs()
            : base()
        {
        }
    }

    public class PopupClosingEventArgs : EventArgs
    {
        public bool aborted = false;
        public PopupClosingEventArgs(bool aborted)
            : base()
        {
            this.aborted = aborted;
        }
    }

    public class PopupClosedEventArgs : EventArgs
    {
        public bool aborted = false;
        public PopupClosedEventArgs(bool aborted)
            : base()
        {
            this.aborted = aborted;
        }
    }
}
