using UnityEngine;
using UnityEngine.Events;      // Required when using Event_UnityEvent

/// <summary>
/// Has no members, so it adds nothing beyond being present on a GameObject.
/// </summary>
public class LineCalculator : MonoBehaviour
{
    
}
