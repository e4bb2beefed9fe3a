namespace QuickBuilder
{
    /// <summary>
    /// Images of the IntelliPrompt member lists, as indexes into QBMain.resIL.
    /// </summary>
    public enum IntelliImageIndex
    {
        ID_VARIABLE = 28,
        ID_PROPERTY = 52,
        ID_QMCOMMANDS = 53,
        ID_EVENT = 65,
        ID_FUNCTION = 66,
        ID_TASK = 68,
        ID_MSB = 70,
        ID_STEP = 71
    }
}
