/*
 * Pairs a ColorFunc value with a caption that starts empty rather than null.
 */
using Shared;

public sealed class ColorSetting
{
    public ColorFunc ColorFunction;
    public string Caption = string.Empty;
}
