/*
 * Option sets for placing printed items: how an item is laid out, and how its position is measured
 * on each axis.
 */
using System.Windows;

namespace Shared.Print
{
    public enum LayoutType
    {
        NA,
        InLine,
        InBox,
        InWidth,
    }
    /// <summary>
    /// The bits combine per axis; Absolute, Logical and Margin each set both axis bits, e.g.
    /// Absolute is 0x01 | 0x02 = 0x03.
    /// </summary>
    [System.Flags]
    public enum PositionType
    {
        AbsoluteX = 0x01,
        AbsoluteY = 0x02,
        Absolute = AbsoluteX | AbsoluteY,
        LogicalX = 0x4,
        LogicalY = 0x8,
        Logical = LogicalX | LogicalY,
        MarginX = 0x10,
        MarginY = 0x20,
        Margin = MarginX | MarginY,
        FollowHorizontal = 0x40,
        FollowVertical = 0x80,
    }
}
