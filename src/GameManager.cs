/*
 * Runs the race scene's pause, settings, results and sharing. Awake sets the static instance and
 * restores the control toggles from the "control" pref. Start binds the volume sliders and loads
 * the profile picture that FacebookEvents saves as 0.png. FinishDedector's ScorePanel calls
 * SetFinishUis when the player finishes; it writes the placing, pays XP and cash, and stores win,
 * loss and damage prefs. UI buttons and the Escape key route through ButtonEvents and Pause, which
 * switch panels and Time.timeScale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Facebook.Unity;
using System;
using System.IO;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;
	bool isPaused = false;
	bool isAdvancedSettings = false;
	bool isFinishAreaShown = false;
	public GameObject Camera;
	public GameObject PauseArea;
	public GameObject FinishArea;
	public GameObject OnGameArea;
	public GameObject Loading;
	public Toggle SettingsTiltToggle;
	public Toggle SettingsButtonsToggle;
	public Toggle SettingsWheelToggle;
	public Slider musicSlider;
	public Slider soundSlider;
	[HideInInspector]
	public GameObject MainPlayer;
	[HideInInspector]
	public Texture2D profilePicture;
	public Text revenueText;
	public Text CareerText;
	public Text vehicleDamageText;
	public Text Rank;
	string rankforFB;
	void Awake()//Singleton
	{
		// Each Awake overwrites instance, so the newest GameManager wins and no duplicate is
		// destroyed.
		instance = this;
		// With no saved control the toggles keep their scene state, and an unmatched value changes
		// nothing.
		if(!string.IsNullOrEmpty(PlayerPrefs.GetString("control"))){
			if (PlayerPrefs.GetString ("control") == "wheel") {
				SettingsButtonsToggle.isOn = false;
				SettingsTiltToggle.isOn = false;
				SettingsWheelToggle.isOn = true;
			}
			if (PlayerPrefs.GetString ("control") == "buttons") {
				SettingsTiltToggle.isOn = false;
				SettingsWheelToggle.isOn = false;
				SettingsButtonsToggle.isOn = true;
			}
			if (PlayerPrefs.GetString ("control") == "tilt") {
				SettingsButtonsToggle.isOn = false;
				SettingsWheelToggle.isOn = false;
				SettingsTiltToggle.isOn = true;
			}
		}
			
	}
	void Start()
	{
		// GetFloat returns 0 for a missing key, so with no saved value both volumes start at 0.
		musicSlider.value = PlayerPrefs.GetFloat ("musicVolume");
		musicSlider.onValueChanged.AddListener (delegate(float arg0) {
			BackgroundMusic.instance.setVolume (musicSlider.value);
		});
		BackgroundMusic.instance.setVolume (PlayerPrefs.GetFloat ("musicVolume"));

		soundSlider.value = PlayerPrefs.GetFloat ("soundVolume");
		// Sound changes apply to AudioListener.volume at once and are saved to soundVolume.
		soundSlider.onValueChanged.AddListener (delegate(float arg0) {
			AudioListener.volume =  soundSlider.value;
			PlayerPrefs.SetFloat("soundVolume",soundSlider.value);
		});
		AudioListener.volume =  PlayerPrefs.GetFloat ("soundVolume");

			LoadPP ();
	}
	public void SetFinishUis(int rank,int damageCount)//When race finished runs.
	{ 
		// Ranks 1 to 16 get an ordinal. Any other rank leaves Rank.text as it was, and that text
		// is what the share post uses.
		switch(rank)
		{
		case 1:
			Rank.text = "1st";
			break;
		case 2:
			Rank.text = "2nd";
			break;
		case 3:
			Rank.text = "3rd";
			break;
		case 4:
			Rank.text= "4th";
			break;
		case 5:
			Rank.text = "5th";
			break;
		case 6:
			Rank.text = "6th";
			break;
		case 7:
			Rank.text = "7th";
			break;
		case 8:
			Rank.text = "8th";
			break;
		case 9:
			Rank.text = "9th";
			break;
		case 10:
			Rank.text = "10th";
			break;
		case 11:
			Rank.text = "11th";
			break;
		case 12:
			Rank.text = "12th";
			break;
		case 13:
			Rank.text = "13th";
			break;
		case 14:
			Rank.text= "14th";
			break;
		case 15:
			Rank.text = "15th";
			break;
		case 16:
			Rank.text = "16th";
			break;
		}
		rankforFB = Rank.text;

		// Rewards grow with the scene's build index. At index 3, xMax = 40+20*2 = 80 and cMax =
		// 1200+400*2 = 2000. So 1st earns 100 XP and 2200 cash, 2nd earns 90 and 2100, 3rd earns
		// 80 and 2000, and lower places earn nothing.
		int race = SceneManager.GetActiveScene ().buildIndex;
		int xMax = 40+20*(race-1);
		int cMax = 1200+400*(race-1);
		// The damage count times 1.5, truncated, so a count of 7 gives 10.
		int damagePercent = (int)(damageCount * 1.5f);
		if (rank == 1) {
			CareerText.text = (xMax+20).ToString ();
			revenueText.text = (cMax+200).ToString ();
			CareerSystem.XpAddRemove (xMax + 20);
			CashSystem.CashAddRemove (cMax+200);
			// Places 1 to 3 add to the playerWonRace counter, which is kept as a string. Lower
			// places add to playerLostRace.
			int QuantatyOfPLayerWins = string.IsNullOrEmpty(PlayerPrefs.GetString("playerWonRace")) ? 0 : int.Parse(PlayerPrefs.GetString("playerWonRace"));
			PlayerPrefs.SetString ("playerWonRace",(QuantatyOfPLayerWins+1).ToString());

		}else if(rank == 2){
			CareerText.text =( xMax +10).ToString ();
			revenueText.text = (cMax+100).ToString ();
			CareerSystem.XpAddRemove (xMax + 10);
			CashSystem.CashAddRemove (cMax+100);
			int QuantatyOfPLayerWins = string.IsNullOrEmpty(PlayerPrefs.GetString("playerWonRace")) ? 0 : int.Parse(PlayerPrefs.GetString("playerWonRace"));
			PlayerPrefs.SetString ("playerWonRace",(QuantatyOfPLayerWins+1).ToString());
		}else if(rank == 3)
		{
			
			CareerText.text = (xMax ).ToString ();
			revenueText.text = (cMax).ToString ();
			CareerSystem.XpAddRemove (xMax);
			CashSystem.CashAddRemove (cMax);
			int QuantatyOfPLayerWins = string.IsNullOrEmpty(PlayerPrefs.GetString("playerWonRace")) ? 0 : int.Parse(PlayerPrefs.GetString("playerWonRace"));
			PlayerPrefs.SetString ("playerWonRace",(QuantatyOfPLayerWins+1).ToString());
		} else{
			CareerText.text = 0.ToString ();
			revenueText.text = 0.ToString ();
			int QuantatyOfPLayerLose = string.IsNullOrEmpty(PlayerPrefs.GetString("playerLostRace")) ? 0 : int.Parse(PlayerPrefs.GetString("playerLostRace"));
			PlayerPrefs.SetString ("playerLostRace",(QuantatyOfPLayerLose+1).ToString());
		}
		vehicleDamageText.text = "%" + damagePercent;
		// Damage piles up across races under one key per selected car index, such as
		// VehicleDamage2.
		int CurrentDamage = PlayerPrefs.GetInt("VehicleDamage" + PlayerPrefs.GetInt("SelectedCar"));
		PlayerPrefs.SetInt("VehicleDamage" + PlayerPrefs.GetInt("SelectedCar"),CurrentDamage+damagePercent);

	}
	/// <summary>
	/// Loads the picture FacebookEvents saves, and LoadImage resizes the texture to the file's
	/// size. profilePicture stays null when no file exists, and ScorePanel checks for that before
	/// using it.
	/// </summary>
	void LoadPP(){
		FileInfo sourceFile = new FileInfo (Application.persistentDataPath + "/FacebookTools/0.png");
		if (sourceFile.Exists) {
		
			string folder =Application.persistentDataPath+"/FacebookTools/0.png" ;	
			byte[] textureBytes=System.IO.File.ReadAllBytes(folder);
			Texture2D tex = new Texture2D(128, 128, TextureFormat.RGBA32, false);
			tex.LoadImage(textureBytes);	

			profilePicture = tex;
		} else{
			profilePicture = null;
		}
	}
	public void selectControl(string control)//Save your control type to playerpref	
	{
		PlayerPrefs.SetString ("control",control);
		// Update keeps looking up MainPlayer until it is found, so before then the choice is only
		// saved.
		if(MainPlayer)
		{
			MainPlayer.GetComponent<CarControllerV2>().SetControls();
		}
	}
	public void ButtonEvents(string EVENT)//Buttons Runs in this function when touched.Also escape button get pause.
	{
		
		switch (EVENT) {
		case "Pause":
			Pause ();
			break;
		case "SettingsButton":
			// Child 0 is the main pause panel and child 1 the settings panel. isAdvancedSettings
			// makes Escape go back instead of unpausing.
			PauseArea.transform.GetChild (0).gameObject.SetActive (false);
			PauseArea.transform.GetChild (1).gameObject.SetActive (true);
			isAdvancedSettings = true;
		break;

		case "SettingsBackButton":
			PauseArea.transform.GetChild (0).gameObject.SetActive (true);
			PauseArea.transform.GetChild (1).gameObject.SetActive (false);
			isAdvancedSettings = false;
			break;

		case "MainMenuButton":
			// timeScale is global and would stay at 0 across the scene load after a pause, so it
			// is reset before leaving.
			Time.timeScale = 1;
			ADSManager.instance.destroyBanner();
			ADSManager.instance.ShowInter();
			Loading.SetActive (true);
			SceneManager.LoadScene ("Garage");
			break;

		case "ShareOnFacebook":

			// Share uses the saved facebookId. If the user is not logged in, FB is initialised,
			// the user is logged in with read permissions if needed, and the id is fetched from
			// /me before sharing. A cancelled login or a failed request shares nothing.
			if (FB.IsLoggedIn) {
				Share (rankforFB);
			} else {
				FB.Init (delegate() {
					if (FB.IsLoggedIn) {

						FB.API ("/me?fields=id,name", HttpMethod.GET, result => {
							if (string.IsNullOrEmpty (result.Error)) {
								PlayerPrefs.SetString ("facebookId", result.ResultDictionary ["id"].ToString ());
								Share (rankforFB);
							} else {
								Debug.LogError ("FB Error: " + result.Error);
							}
						});		

					} else {
					 FB.LogInWithReadPermissions (new List<string>() { "public_profile", "email", "user_friends"}, delegate(ILoginResult result) {
							if (FB.IsLoggedIn) {

								FB.API ("/me?fields=id,name", HttpMethod.GET, result2 => {
									if (string.IsNullOrEmpty (result2.Error)) {
										PlayerPrefs.SetString ("facebookId", result2.ResultDictionary ["id"].ToString ());
										Share (rankforFB);
									} else {
										Debug.LogError ("FB Error: " + result2.Error);
									}
								});		

							} else {
								
							}
						});						            
					}
				}, delegate(bool b) {
				}, null);

			} 

			break;
		}
	
		}
	void Share(string Rank) {
		FB.FeedShare (
			PlayerPrefs.GetString ("facebookId"),
			new System.Uri ("https://play.google.com/store/apps/details?id=com.example.carwar"),
			"I am " + rankforFB + " in this Race!",
			"Car War Mobile Game",
			"Download and challenge your friends!",
			null,
			string.Empty,
			null 
		);
	}
		void Pause()//Pause game.
	{
		// Resuming shows FinishArea again if it was shown before the pause, else the in-game area.
		// timeScale 0 freezes anything driven by scaled time.
		isPaused = !isPaused;
		if (isPaused) {
			isFinishAreaShown = FinishArea.activeSelf;
			OnGameArea.SetActive (false);
			FinishArea.SetActive (false);
			PauseArea.SetActive (true);
			Time.timeScale = 0;
		} else {
			OnGameArea.SetActive (!isFinishAreaShown);
			FinishArea.SetActive (isFinishAreaShown);
			PauseArea.SetActive (false);
			Time.timeScale = 1;
		}
	}
	void Update()
	{
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			
			if(isAdvancedSettings)
			{
				ButtonEvents("SettingsBackButton");
			}else{
				Pause();
			}
		}
		if (!MainPlayer)
		{
			// Searched by tag every frame until an object tagged MainPlayer exists.
			MainPlayer =GameObject.FindGameObjectWithTag ("MainPlayer");
		}
	}

	}
