/*
 * Enums shared by the scroll views for list and grid arrangement direction, item corners, which
 * grid axis stays fixed, and the stage a snap has reached.
 */
namespace SuperScrollView
{
    public enum ListItemArrangeType { TopToBottom, BottomToTop, LeftToRight, RightToLeft}
    public enum GridItemArrangeType { TopLeftToBottomRight, BottomLeftToTopRight, TopRightToBottomLeft, BottomRightToTopLeft }
    public enum ItemCornerEnum { LeftBottom, LeftTop, RightTop, RightBottom }
    public enum GridFixedType
    {
        ColumnCountFixed,
        RowCountFixed,
    }

    public enum SnapStatus
    {
        NoTargetSet,
        TargetHasSet,
        SnapMoving,
        SnapMoveFinish,
    }

}
