using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Utility;

/// <summary>
/// Ranks the racers every frame. Finished racers keep their rank, and those still running follow
/// them: more laps first, then the further waypoint, then the nearer to its next waypoint.
/// </summary>
public class RankManager : MonoBehaviour
{
	public static RankManager instance;
	public const float WaypointReach = 5f;//A racer reaches a waypoint when it comes this near.
	[HideInInspector]
	public int[] RacersLaps;//Laps of each racer, by its slot in RaceManager.Racers.
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		RacersLaps = new int[RaceManager.instance.Racers.Count];
	}
	void Update()
	{
		List<GameObject> racers = RaceManager.instance.Racers;
		int rank = racers.Count(racer => State(racer).finished);
		List<int> running = Enumerable.Range(0, racers.Count).Where(i => !State(racers[i]).finished)
			.OrderByDescending(i => RacersLaps[i])
			.ThenByDescending(i => State(racers[i]).waypoint)
			.ThenBy(i => DistanceToNextWaypoint(racers[i].transform, State(racers[i]).waypoint, out _)).ToList();
		foreach (int i in running)
		{
			rank++;
			if (racers[i].GetComponent<PlayerRank>())
			{
				racers[i].GetComponent<PlayerRank>().Rank = rank;
			} else {
				racers[i].GetComponent<AICarController>().Rank = rank;
			}
		}
	}
	// A racer's state comes from its PlayerRank if it has one, else from its AICarController.
	static (bool finished, int waypoint) State(GameObject racer)
	{
		PlayerRank player = racer.GetComponent<PlayerRank>();
		AICarController ai = racer.GetComponent<AICarController>();
		return player ? (player.isRaceFinished, player.currentWaypoint) : (ai.isRaceFinished, ai.currentWaypoint);
	}
	/// <summary>
	/// How far a racer is from the waypoint after its current one, whose index is handed out.
	/// </summary>
	public static float DistanceToNextWaypoint(Component racer, int currentWaypoint, out int next)
	{
		Transform[] waypoints = racer.GetComponent<WaypointProgressTracker>().circuit.Waypoints;
		next = (currentWaypoint + 1) % waypoints.Length;
		return Vector3.Distance(racer.transform.position, waypoints[next].position);
	}
	/// <summary>
	/// Moves the current waypoint on, wrapping after the last, when the racer comes within reach of
	/// the next one. Returns whether it moved.
	/// </summary>
	public static bool PassWaypoint(Component racer, ref int currentWaypoint)
	{
		int next;
		if (DistanceToNextWaypoint(racer, currentWaypoint, out next) >= WaypointReach)
		{
			return false;
		}
		currentWaypoint = next;
		return true;
	}
}
