namespace PriraTix.JalsaBex.Addins.Common;

using System;
using PriraTix.JalsaBex.Addins.Common.Models;

public class ShowMessageEventArgs : EventArgs
{
    #region Public properties

    // The title can be omitted if no title is wanted.
    public string? Title { get; }

    // The main instruction the message to be displayed.
    public string MainInstruction { get; }

    public string? ExpandedInformation { get; set; } = null;

    // The actual message used to display in the content.
    public string? ContentMessage { get; set; } = null;

    public MessageType Type { get; }

    public MessageButton Button { get; }

    /// <summary>
    /// The default of 200 matches the constructor default, so every path starts at the same width.
    /// </summary>
    public int Width { get; set; } = 200;

    /// <summary>
    /// Settable so a handler can pass its result back to the raiser.
    /// </summary>
    public MessageResult Result { get; set; }

    public bool EnableHyperlinks { get; set; } = true;

    #endregion

    #region Constructors

    public ShowMessageEventArgs(string mainInstruction, string? title = null,
        MessageType type = MessageType.Information,
        MessageButton button = MessageButton.OK, int width = 200)
    {
        MainInstruction = mainInstruction;
        Title = title;
        Type = type;
        Button = button;
        Width = width;
    }

    #endregion
}
