using UnityEngine;

/// <summary>
/// Marks the object of a value-and-label pair (CmpValueLabelPair) that takes its updates.
/// </summary>
public class ValueLabelReceiver : MonoBehaviour
{
}
