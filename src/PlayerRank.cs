using UnityEngine;

/// <summary>
/// The player car's race: its timer, the last waypoint it reached, its laps and its rank.
/// </summary>
public class PlayerRank : MonoBehaviour
{
	public bool StartTime;//While on, RaceTime runs.
	public float RaceTime;
	public int currentWaypoint;
	public bool isFirstWayPassed;//Set when the first waypoint is reached.
	public int laps;
	public int Rank;
	public bool isRaceFinished;
	void Update()
	{
		if (StartTime)
			RaceTime += Time.deltaTime;
		isFirstWayPassed |= RankManager.PassWaypoint(this, ref currentWaypoint);
	}
}
