// Stand-in for UnityEngine.Rect (Unity is not available here): the members the game calls.
namespace UnityEngine
{
    /// <summary>A screen rectangle: top-left corner x, y and its size.</summary>
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }
}
