// Stand-in for UnityEngine.Color (Unity is not available here): the members the game calls.
namespace UnityEngine
{
    /// <summary>RGBA colour, each channel 0..1.</summary>
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color magenta => new Color(1f, 0f, 1f);
        // Unity's yellow is not pure: RGB 255, 235, 4.
        public static Color yellow => new Color(1f, 235f / 255f, 4f / 255f);
    }
}
