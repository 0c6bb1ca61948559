namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum MessageButton
{
    OK,
    Cancel,
    YesNoCancel,
    YesNo,
    OkCancel,
    Close
}

public enum MessageResult
{
    None,
    Ok,
    Yes,
    No,
    Cancel
}

public enum MessageType
{
    None,
    Error,
    Warning,
    Information
}
