using UnityEngine;

/// <summary>
/// An AI car's race: its timer, the last waypoint it reached, its laps and its rank. The host
/// drives the car.
/// </summary>
public class AICarController : MonoBehaviour
{
	public bool StartTime;//While on, RaceTime runs.
	public float RaceTime;
	public int currentWaypoint;
	public bool isFirstWay;//Set when the first waypoint is reached.
	public int lap;
	public int Rank;
	public bool isRaceFinished;
	void Update()
	{
		if (StartTime)
			RaceTime += Time.deltaTime;
		isFirstWay |= RankManager.PassWaypoint(this, ref currentWaypoint);
	}
}
