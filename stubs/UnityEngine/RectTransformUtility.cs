// Stand-in for Unity's RectTransformUtility, for a rect that covers the whole screen (the master canvas).
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The point relative to the screen centre, scaled from screen pixels to the rect's size
        /// (unscaled when the rect has no size). The camera is not needed for a full-screen rect.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Rect r = rect.rect;
            float sx = r.width > 0f ? r.width / Screen.width : 1f;
            float sy = r.height > 0f ? r.height / Screen.height : 1f;
            localPoint = new Vector2((screenPoint.x - Screen.width / 2f) * sx, (screenPoint.y - Screen.height / 2f) * sy);
            return true;
        }
    }
}
