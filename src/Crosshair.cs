using UnityEngine;

/// <summary>
/// A weapon's aim: the sprite shown at the screen's centre, and the ray from the main camera through
/// it that finds what a shot hits. Display-only copies of a weapon (saloon, previews) switch it off.
/// </summary>
public class Crosshair : MonoBehaviour
{
	/// <summary>The sprite object; hidden while reloading.</summary>
	public GameObject Sprite;

	public void SetSpriteActive(bool state)
	{
		if (Sprite != null)
			Sprite.SetActive(state);
	}

	/// <summary>
	/// The point where the aim ray hits and, in hitObj, what it hit (left as it is on a miss). The
	/// ray passes a random point within radius pixels of the centre: the weapon's spread.
	/// </summary>
	public Vector3 GetRayIntersectionPoint(int radius, ref Transform hitObj)
	{
		Vector2 spread = Random.insideUnitCircle * radius;
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f + spread.x, Screen.height / 2f + spread.y, 0));
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit))
			return ray.origin + ray.direction * 100f;
		hitObj = hit.transform;
		return hit.point;
	}
}
