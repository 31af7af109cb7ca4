/*
 * Placeholder Unity component whose Start and Update methods do nothing.
 */
using UnityEngine;

public class CmpItemIcon : MonoBehaviour {
    void Start()
    {
    }

    void Update()
    {
    }
}
