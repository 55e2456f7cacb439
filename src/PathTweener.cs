/*
 * An empty MonoBehaviour with no startup or per-frame work.
 */
using UnityEngine;

public class PathTweener : MonoBehaviour
{
	void Start () {
	
	}
	
	void Update () {
	
	}
}
