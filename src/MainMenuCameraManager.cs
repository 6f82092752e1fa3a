/*
 * Applies this component's orbit limits to the SmoothOrbitCam on the same GameObject. It does this
 * 0.1 s after Start and again on each Reset, after ResetValues.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;      // Required when using Event_UnityEvent

public class MainMenuCameraManager : MonoBehaviour
{
	public float CurrentMinX;
	public float CurrentMaxX;
	public float CurrentMinY;
	public float CurrentMaxY;
	SmoothOrbitCam SOC;
	void Start ()
	{
		SOC = this.gameObject.GetComponent<SmoothOrbitCam> ();
		StartCoroutine(OptimizeSmooth ());
	}
	

	public void Reset()
	{
		SOC.ResetValues();
		SOC.xMinLimit = CurrentMinX;
		SOC.yMinLimit = CurrentMinY;
		SOC.xMaxLimit = CurrentMaxX;
		SOC.yMaxLimit = CurrentMaxY;
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so while timeScale is 0 the limits are not applied.
	/// </summary>
	IEnumerator OptimizeSmooth()
	{
		yield return new WaitForSeconds(0.1f);
		SOC.xMinLimit = CurrentMinX;
		SOC.yMinLimit = CurrentMinY;
		SOC.xMaxLimit = CurrentMaxX;
		SOC.yMaxLimit = CurrentMaxY;
	}
}
