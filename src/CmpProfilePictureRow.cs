/*
 * A MonoBehaviour whose Start and Update methods are both empty.
 */
using UnityEngine;

public class CmpProfilePictureRow : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
