/*
 * Finish-line trigger that counts laps and ends the race for each car that crosses it.
 * OnTriggerEnter finds the car root two parents above the collider and adds a lap when the car is
 * near the end of its waypoint circuit. It also copies the lap count into RankManager.RacersLaps.
 * Once laps reach RaceManager.Lap, it marks the car finished, appends a PlayerData and fills that
 * rank's row through ScorePanel. For the player it also gives the car an AICarController and runs
 * GetFinishPanel, which fades the bloom, swaps the UI and parks the camera at the finish view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FinishDedector : MonoBehaviour
{
	[HideInInspector]//It show inside the array but developer dont have opportunity for changes.PlayersData include every player and their detail.
	public List<PlayerData> playersData = new List<PlayerData>();
	private void OnTriggerEnter(Collider other)//This function check if some other object dont his collision.
	{
		// Only the GameObject's first Collider is handled, so a car with several colliders is
		// counted once per crossing, not once per collider.
		if(other == other.gameObject.GetComponents<Collider>()[0])//Function works once for each object.
		{
			if(other.tag =="Ai")//If dedect Ai object
			{
				// A lap counts only once the first-way flag is set, before the finish, and when
				// currentWaypoint is within the last two indexes. With 20 waypoints it must be 18
				// or higher, so touching the trigger early in a lap adds nothing.
				if(other.transform.parent.parent.GetComponent<AICarController>().isFirstWay && !other.transform.parent.parent.GetComponent<AICarController>().isRaceFinished  && other.transform.parent.parent.GetComponent<AICarController>().currentWaypoint>=other.transform.parent.parent.GetComponent<UnityStandardAssets.Utility.WaypointProgressTracker>().circuit.Waypoints.Length-2)//Check if this ai 
				{
					other.transform.parent.parent.GetComponent<AICarController>().lap +=1;//Plus 1 his lap.
					// An AI car's slot is its root name parsed as a number minus one, so "3" gives
					// index 2. Slot 0 belongs to the player.
					RankManager.instance.RacersLaps[int.Parse(other.transform.parent.parent.name)-1] = other.transform.parent.parent.GetComponent<AICarController>().lap;//Save lap and send to Rankmanager
				}
				
				// This is checked after the lap increment, so the crossing that completes the last
				// lap also finishes the race. isRaceFinished keeps it from running twice.
				if(other.transform.parent.parent.gameObject.GetComponent<AICarController>().lap >= RaceManager.instance.Lap && !other.transform.parent.parent.GetComponent<AICarController>().isRaceFinished)
				{
					//All Lap completed its finish job
					other.transform.parent.parent.gameObject.GetComponent<CarControllerV2>().isFinishedRace = true;
					other.transform.parent.parent.gameObject.GetComponent<AICarController>().StartTime = false;
					other.transform.parent.parent.gameObject.GetComponent<AICarController>().isRaceFinished = true;
					PlayerData Data = new PlayerData();
					Data.Player = other.transform.parent.parent;
					Data.Rank = other.transform.parent.parent.GetComponent<AICarController>().Rank;
					Data.time = other.transform.parent.parent.GetComponent<AICarController>().RaceTime;
					playersData.Add(Data);
					ScorePanel(Data.Rank,false);
				}
				
			}else if(other.tag == "Player"){//If detect player object
				if(other.transform.parent.parent.GetComponent<PlayerRank>().isFirstWayPassed &&  !other.transform.parent.parent.GetComponent<PlayerRank>().isRaceFinished && other.transform.parent.parent.GetComponent<PlayerRank>().currentWaypoint>=other.transform.parent.parent.GetComponent<UnityStandardAssets.Utility.WaypointProgressTracker>().circuit.Waypoints.Length-2)
				{
					//If play has completed a lap plus 1 his lap
					other.transform.parent.parent.GetComponent<PlayerRank>().laps +=1;//if finishing last lap appear this callout.
					RankManager.instance.RacersLaps[0] = other.transform.parent.parent.GetComponent<PlayerRank>().laps;
					// The callout fires only when the first lap is done in a two-lap race, as the
					// final lap begins.
					if(RankManager.instance.RacersLaps[0] == 1 && RaceManager.instance.Lap == 2)
					{
						MobileButtons.instance.MultipurposeText.GetComponent<Text>().text="FINAL LAP!";
						MobileButtons.instance.MultipurposeText.GetComponent<Animator>().SetInteger("status",1);
						StartCoroutine(MultipurposeText());
					}
				}//Check last lap
				// The player root gets an AICarController once it finishes, so this check and
				// isRaceFinished both stop a second finish.
				if(other.transform.parent.parent.gameObject.GetComponent<PlayerRank>().laps >= RaceManager.instance.Lap && !other.transform.parent.parent.GetComponent<PlayerRank>().isRaceFinished && !other.transform.parent.parent.gameObject.GetComponent<AICarController>()) 
				{
					//All Laps Completed
					other.transform.parent.parent.gameObject.GetComponent<CarControllerV2>().isFinishedRace = true;
					//Add this datas to playerdata.PlateNo could add a leader board.
					PlayerData Data = new PlayerData();
					Data.Player = other.transform.parent.parent;
					Data.Rank = other.transform.parent.parent.GetComponent<PlayerRank>().Rank;
					Data.time = other.transform.parent.parent.GetComponent<PlayerRank>().RaceTime;
					playersData.Add(Data);
					ScorePanel(Data.Rank,true);
					ADSManager.instance.CreateBannerTop();
					MobileButtons.instance.RaceCompleteText.SetActive(true);
					StartCoroutine(GetFinishPanel());
					other.transform.parent.parent.gameObject.GetComponent<PlayerRank>().StartTime = false;
					other.transform.parent.parent.gameObject.GetComponent<CarControllerV2>().Ignition = false;
					other.transform.parent.parent.gameObject.AddComponent<AICarController>();
					other.transform.parent.parent.gameObject.GetComponent<PlayerRank>().isRaceFinished = true;
                    other.transform.parent.parent.gameObject.GetComponent<AICarController>().isRaceFinished = true;
					MobileButtons.instance.OnGame.SetActive(false);
					MobileButtons.instance.handbrakeButton.SetActive(false);
					// The bullet area animator is sent to -1 only when it is currently in state 1.
					if(MobileButtons.instance.BulletArea.GetComponent<Animator>().GetInteger("status") == 1)
					{
						MobileButtons.instance.BulletArea.GetComponent<Animator>().SetInteger("status",-1);
					}	

				}

			}
			
		}
	}

	/// <summary>
	/// Sets the final-lap callout's animator back to -1 after 2.6 seconds of scaled time.
	/// </summary>
	IEnumerator MultipurposeText(){
		
		yield return new WaitForSeconds(2.6f);
		MobileButtons.instance.MultipurposeText.GetComponent<Animator>().SetInteger("status",-1);
	}

	/// <summary>
	/// Timed finish sequence on scaled time, so a pause stalls it. It hides the minimap, then hides
	/// the race-complete text, then lowers the bloom threshold in 0.02 steps until it is below 0.
	/// It then swaps to the finished UI and camera pose and raises the threshold until it passes
	/// 1.5.
	/// </summary>
	IEnumerator GetFinishPanel(){
	
		// A zero wait still yields once, so the lookups below run a frame after the finish.
		yield return new WaitForSeconds(0.0f);
		
		GameObject MainCamera = GameObject.FindGameObjectWithTag("MainCamera");
		BloomOptimized BO = MainCamera.GetComponent<BloomOptimized>();
		MobileButtons.instance.MiniMap.SetActive(false);

		yield return new WaitForSeconds(2f);
		MobileButtons.instance.RaceCompleteText.SetActive(false);

		yield return new WaitForSeconds(0.4f);
		BO.enabled = true;
		while (BO.threshold >=0)
		{
			BO.threshold-=0.02f;
			yield return new WaitForSeconds(0.02f);
		}
		yield return new WaitForSeconds(0.05f);

		
		MobileButtons.instance.OnGame.SetActive(false);
		// The score list is 135 units high per racer, so 8 racers give 1080.
		RaceManager.instance.ScoreArea.GetComponent<RectTransform>().sizeDelta = new Vector2 (RaceManager.instance.ScoreArea.GetComponent<RectTransform>().sizeDelta.x, RaceManager.instance.Racers.Count*135);
		MobileButtons.instance.OnFinishedGame.SetActive(true);
		// Both camera scripts are turned off so they no longer act on the camera once it is placed
		// at the finish pose.
		MainCamera.GetComponent<CarCamera> ().enabled = false;
		MainCamera.GetComponent<ZoomCamera> ().enabled = false;
		MobileButtons.instance.BulletArea.SetActive(false);
		// The camera is parented to the finish anchor's parent, then given the anchor's world
		// position and rotation.
		MainCamera.transform.SetParent(BO.FinisedCamPos.parent);
		MainCamera.transform.position = BO.FinisedCamPos.position;
		MainCamera.transform.rotation = BO.FinisedCamPos.rotation;
		while (BO.threshold <=1.5f)
		{
			BO.threshold+=0.02f;
			yield return new WaitForSeconds(0.02f);
		}

	}

	/// <summary>
	/// Fills the FinishUIs row at RANK-1 from playersData at the same index, so rank 1 uses row 0,
	/// and resets its picture to DefaultProfile. For the player it also sends the rank and
	/// Racers[0]'s damage count to GameManager.SetFinishUis and shows the player marker. If a
	/// profile picture was loaded, it becomes a centred sprite at 100 pixels per unit.
	/// </summary>
	void ScorePanel(int RANK,bool isPlayer)
	{
		RaceManager.instance.FinishUIs [RANK-1].Name.text = playersData[RANK-1].Player.GetComponent<CarControllerV2>().RacerName;
		RaceManager.instance.FinishUIs [RANK-1].Time.text = TimeToStandartTime(playersData[RANK-1].time);
		RaceManager.instance.FinishUIs [RANK-1].Rank.text = playersData[RANK-1].Rank.ToString();
		RaceManager.instance.FinishUIs [RANK-1].image.sprite = RaceManager.instance.FinishUIs [RANK-1].DefaultProfile;
		if (isPlayer) {
			GameManager.instance.SetFinishUis (RANK,RaceManager.instance.Racers [0].GetComponent<PlayerOptions>().DamageCount);
			RaceManager.instance.FinishUIs [RANK-1].isPlayerObject.SetActive(true);
			if(GameManager.instance.profilePicture != null )
			{
			RaceManager.instance.FinishUIs [RANK-1].image.sprite = Sprite.Create (
				GameManager.instance.profilePicture, new Rect (0f, 0f, GameManager.instance.profilePicture.width, GameManager.instance.profilePicture.height),
				new Vector2 (0.5f, 0.5f), 100f);
			}
		}

	}
	/// <summary>
	/// Formats seconds as MM:SS:hh. For example, 75.456 gives "01:15:45". The time is written with a
	/// "." and at least two decimals in any locale, and hundredths are truncated, not rounded.
	/// </summary>
	public string TimeToStandartTime(float time)
	{
		// Trace for 5.07: the text "5.07" has its dot at 1, so the digits start at 2 and give
		// "07", which is hundredths 7. Minutes 0, seconds 5 and hundredths 7 are each one digit,
		// so the last branch returns "00:05:07".
		string hundredthsText = time.ToString ("0.00#######", System.Globalization.CultureInfo.InvariantCulture);
		int CommaPlaceNumber = hundredthsText.IndexOf (".") + 1;
		hundredthsText = hundredthsText.Substring (CommaPlaceNumber, 2);
		int minutes = (int)(time/60);
		int seconds = ((int)(time))%60;
		int hundredths = int.Parse (hundredthsText);
		if (minutes.ToString ().Length == 2) {
			if (seconds.ToString ().Length == 2) {
				if (hundredths.ToString ().Length == 2) {
					return minutes.ToString () + ":" + seconds.ToString () + ":" + hundredths.ToString ();
				} else
					return minutes.ToString () + ":" + seconds.ToString () + ":0" + hundredths.ToString ();
			} else {
				if (hundredths.ToString ().Length == 2) {
					return minutes.ToString () + ":0" + seconds.ToString () + ":" + hundredths.ToString ();
				} else
					return minutes.ToString () + ":0" + seconds.ToString () + ":0" + hundredths.ToString ();
			}
		} else {
			if(seconds.ToString ().Length == 2){
				if (hundredths.ToString ().Length == 2) {
					return "0" + minutes.ToString () + ":" + seconds.ToString () + ":" + hundredths.ToString ();
				} else
					return "0" + minutes.ToString () + ":" + seconds.ToString () + ":0" + hundredths.ToString ();
			}else{
				if (hundredths.ToString ().Length == 2) {
					return"0" + minutes.ToString () + ":0" + seconds.ToString () + ":" + hundredths.ToString ();
				} else
					return "0" + minutes.ToString () + ":0" + seconds.ToString () + ":0" + hundredths.ToString ();
			}
		}

	}
	/// <summary>
	/// One finished racer: its root transform, its rank at the finish and the race time that
	/// ScorePanel formats.
	/// </summary>
	[Serializable]
	public class PlayerData
	{
		public Transform Player;
		public int Rank;
		public float time;

	}
}
