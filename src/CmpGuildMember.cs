/*
 * A Unity component whose Start and Update methods are both empty.
 */
using UnityEngine;

public class CmpGuildMember : MonoBehaviour
{
	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
