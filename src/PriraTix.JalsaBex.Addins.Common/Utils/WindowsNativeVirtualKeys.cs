namespace PriraTix.JalsaBex.Addins.Common.Utils;

/// <summary>
/// Windows virtual-key codes of the modifier keys.
/// </summary>
public enum WindowsNativeVirtualKeys
{
    /// <summary>
    /// Values must match the Windows virtual-key codes, because GetKeyState receives them
    /// unchanged.
    /// </summary>
    Shift = 0x10,
    Control = 0x11,
    Alt = 0x12,
    VK_ESCAPE = 0x1B
}
