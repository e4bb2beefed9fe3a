namespace QuickBuilder.SFC
{
    using Northwoods.Go;

    /// <summary>
    /// Subclass of the general GoText class
    /// </summary>
    public class GoTextLabel : GoText {
        #region Overrides
        /// <summary> Keeps track of our text to help us perform updates to our parents, if needed</summary>
        public override string Text {
            get {
                return base.Text;
            }
            // base.Text is set first so that parents see the new value. When an SFCLink rejects
            // the change, the text goes back to its previous value, and the parent notifications
            // below still run.
            set {
                string old = base.Text;
                base.Text = value;
                // A label with no parent skips all notifications.
                if( Parent == null )
                    return; // Just incase we're being deleted
                if( Parent is SFCLink && !( Parent as SFCLink ).TransitionChanged( this ) )
                    base.Text = old; // Don't allow the change
                if( Parent is SFCBase )
                    ( Parent as SFCBase ).ConditionOrStepNameChanged( this );
                if( Parent.Parent is SFCBase )
                    ( Parent.Parent as SFCBase ).ConditionOrStepNameChanged( this );
            }
        }
        #endregion

        #region Constructors
        /// <summary>Default Constructor</summary>
        public GoTextLabel() : base() {}
        #endregion
    }
}
