using UnityEngine;

/// <summary>
/// The layers the scripts put objects on by code.
/// </summary>
public static class LayersHelper
{
	/// <summary>The layer the 3-D camera draws, for characters shown among the GUI (previews).</summary>
	public static int Get3DLayerValue()
	{
		return LayerMask.NameToLayer("3D");
	}
}
