namespace SELDAVEX.Common.UI.Resources
{
    /// <summary>
    /// The buttons a dialog shows. Ok and OK are two spellings of the same value.
    /// </summary>
    public enum DialogButtons
    {
        Ok,
        OK = Ok,
        OkCancel,
        YesNo,
        YesNoCancel,
        ApplyCancel,
        Close
    }

    /// <summary>
    /// The icon beside a dialog's message; Info and Information, Query and Question are one value each.
    /// </summary>
    public enum DialogIcon
    {
        None,
        Info,
        Information = Info,
        Query,
        Question = Query,
        Warning,
        Error
    }
}
