// Stand-in for UnityEngine.LayerMask (Unity is not available here): the members the game calls.
namespace UnityEngine
{
    /// <summary>
    /// Only the layer name table. Unity's built-in layers, plus the user layers the game asks for
    /// by name ("GUI", "BodyTriggers", "3D"); their numbers here are this stand-in's choice.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "GUI";
            names[9] = "BodyTriggers";
            names[10] = "3D";
        }

        /// <summary>The layer's number, or -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName) =>
            string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);

        /// <summary>The layer's name, or "" for an unnamed or out-of-range layer.</summary>
        public static string LayerToName(int layer) =>
            layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
    }
}
