using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the race's laps, racers and results board, and starts the race.
/// </summary>
public class RaceManager : MonoBehaviour
{
	public static RaceManager instance;
	public int Lap;//Laps in this race.
	public GameObject ScoreArea;
	// Racers[0] is the player; each AI car is named by its slot plus one, for example "2" for slot 1.
	public List<GameObject> Racers = new List<GameObject>();
	public FinishProfile[] FinishUIs;//One results row per racer.
	void Awake()
	{
		instance = this;
	}
	void Start()//Starts every racer's timer and engine.
	{
		foreach (GameObject racer in Racers)
		{
			if (racer.GetComponent<PlayerRank>())
			{
				racer.GetComponent<PlayerRank>().StartTime = true;
			} else {
				racer.GetComponent<AICarController>().StartTime = true;
			}
			racer.GetComponent<CarControllerV2>().Ignition = true;
		}
	}
}
