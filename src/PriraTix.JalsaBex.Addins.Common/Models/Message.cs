/*
 * Enums for message boxes: which buttons to show, which one was pressed, and the severity.
 */
namespace PriraTix.JalsaBex.Addins.Common.Models;

public enum MessageButton
{
    OK,
    Cancel,
    YesNoCancel,
    YesNo,
    OkCancel,
    Close,
    /// <summary>
    /// Aliases share values, so Ok and OK name the same member.
    /// </summary>
    Ok = OK,
    OKCancel = OkCancel
}

public enum MessageResult
{
    None,
    Ok,
    Yes,
    No,
    Cancel,
    OK = Ok
}

public enum MessageType
{
    None,
    Error,
    Warning,
    Information
}
