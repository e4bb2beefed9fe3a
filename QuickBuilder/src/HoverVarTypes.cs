namespace QuickBuilder
{
    /// <summary>
    /// What hovering over a name in the editors shows: its live value.
    /// </summary>
    public enum HoverVarTypes
    {
        Values
    }
}
