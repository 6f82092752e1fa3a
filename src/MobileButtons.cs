using UnityEngine;

/// <summary>
/// The race's on-screen controls, callouts and panels.
/// </summary>
public class MobileButtons : MonoBehaviour
{
	public static MobileButtons instance;
	public GameObject MultipurposeText;//Callout text with an Animator.
	public GameObject RaceCompleteText;
	public GameObject OnGame;
	public GameObject handbrakeButton;
	public GameObject BulletArea;
	public GameObject MiniMap;
	public GameObject OnFinishedGame;
	void Awake()
	{
		instance = this;
	}
}
