// Stand-in for Unity's SkinnedMeshRenderer, TextMesh and TrailRenderer (Unity is not available
// here): the members the game calls; they keep their state and nothing is drawn.
namespace UnityEngine
{
	/// <summary>A mesh skinned to the character's bones (CharacterGenerator binds them by name).</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones = new Transform[0];
		public Transform rootBone;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5;
	}
}
