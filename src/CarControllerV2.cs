using UnityEngine;

/// <summary>
/// A car's driving state: its name on the results board, its engine, its controls and whether it
/// has finished.
/// </summary>
public class CarControllerV2 : MonoBehaviour
{
	public string RacerName;
	public bool Ignition;
	public bool isFinishedRace;
	[HideInInspector]
	public string controlType;//"wheel", "buttons" or "tilt"
	public void SetControls()//Takes the control type saved in the settings.
	{
		controlType = PlayerPrefs.GetString("control");
	}
}
