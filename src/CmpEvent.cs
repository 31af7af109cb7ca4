/*
 * A Unity component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class CmpEvent : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
