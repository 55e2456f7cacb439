/*
 * Unity component that receives NGUI OnClick messages and takes no action on them.
 */
using UnityEngine;

public class NGUIButtonClick : MonoBehaviour {
	
	public int ia;
	
	void OnClick(){
	}
	
}
