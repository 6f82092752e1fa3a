using UnityEngine;

/// <summary>
/// The menu's orbit camera and its limits.
/// </summary>
public class SmoothOrbitCam : MonoBehaviour
{
	public float xMinLimit = -360;
	public float xMaxLimit = 360;
	public float yMinLimit = -20;
	public float yMaxLimit = 80;
	float[] startLimits;
	/// <summary>
	/// Records the limits as they stand at Awake; calling ResetValues before Awake meets a null
	/// array.
	/// </summary>
	void Awake()
	{
		startLimits = new float[] { xMinLimit, xMaxLimit, yMinLimit, yMaxLimit };
	}
	public void ResetValues()//Puts the limits back to those it started with.
	{
		xMinLimit = startLimits[0];
		xMaxLimit = startLimits[1];
		yMinLimit = startLimits[2];
		yMaxLimit = startLimits[3];
	}
}
