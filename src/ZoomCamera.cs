/*
 * An empty script with no members, so the host finds nothing to call on it.
 */
using UnityEngine;

public class ZoomCamera : MonoBehaviour
{
	
}
