// Stand-ins for Unity's Standard Assets: the waypoint circuit and its tracker, and the bloom image
// effect, which is the renderer's part and here only holds its settings.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class WaypointCircuit : MonoBehaviour { public Transform[] Waypoints; }
	public class WaypointProgressTracker : MonoBehaviour { public WaypointCircuit circuit; }
}

public class BloomOptimized : MonoBehaviour
{
	public float threshold = 0.25f;
	public Transform FinisedCamPos;
}
