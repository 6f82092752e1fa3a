/*
 * Tests for the racing game, driven through the Program harness. The constructor sets the Facebook
 * and web-root environment variables, installs fresh and steps one frame in the Garage scene. Each
 * test then loads a race or stays in the garage, advances frames with Step, Play or RunRace, and
 * checks UI text, PlayerPrefs, component state and captured console output. Tests share
 * PlayerPrefs, static singletons, the current culture and Console.Out, so the assembly attribute
 * below turns off parallel runs. Every scene load is followed by a Step before anything in the new
 * scene is read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a fresh install in the example's "Garage" scene, with its Facebook account.
public class GameTests
{
	public GameTests()
	{
		// These variables are set before Install. Tests that change FB_USER_ID later do so before
		// the call that signs in or fetches the profile.
		Environment.SetEnvironmentVariable("FB_USER_ID", "1001");
		Environment.SetEnvironmentVariable("FB_USER_NAME", "Sam Driver");
		Environment.SetEnvironmentVariable("WWW_ROOT", "www");
		Program.Install();
		SceneManager.LoadScene("Garage");
		Program.Step();
	}

	/// <summary>
	/// Defaults to Race1. The Step lets the newly loaded scene come up before a test reads
	/// RaceManager or GameManager.
	/// </summary>
	static void LoadRace(string scene = "Race1")
	{
		SceneManager.LoadScene(scene);
		Program.Step();
	}

	/// <summary>
	/// Swaps Console.Out for a StringWriter and returns everything written during the action. The
	/// finally block puts the old writer back even if the action throws.
	/// </summary>
	static string Output(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { action(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>
	/// Cases are minutes, seconds and hundredths joined by colons. For example, 75.456 s is 1 min,
	/// 15 s and 45 hundredths, so the fractional .456 does not round up to 46. The de-DE case shows
	/// colons stay even where the decimal mark is a comma.
	/// </summary>
	[Theory]
	[InlineData(75.456f, "01:15:45", "")]
	[InlineData(5.07f, "00:05:07", "de-DE")]
	[InlineData(26.2f, "00:26:20", "")]
	[InlineData(26f, "00:26:00", "")]
	public void RaceTimeShowsAsMinutesSecondsHundredths(float time, string shown, string locale)
	{
		// An empty locale name gives the invariant culture.
		CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(locale);
		Assert.Equal(shown, new FinishDedector().TimeToStandartTime(time));
		// Restores invariant formatting for later tests, such as the float.Parse of the frame-rate
		// text.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}

	[Fact]
	public void LapsAndFinishOrder()
	{
		LoadRace();
		Program.RunRace();
		FinishProfile[] rows = RaceManager.instance.FinishUIs;
		Assert.Equal(new[] { "Racer 2", "You", "Racer 3" }, rows.Select(row => row.Name.text));
		Assert.Equal(new[] { "1", "2", "3" }, rows.Select(row => row.Rank.text));
		Assert.Equal(new[] { false, true, false }, rows.Select(row => row.isPlayerObject.activeSelf));
		// Formats with the same method the game uses, so the expected text follows whatever race
		// time the player's PlayerRank recorded.
		Assert.Equal(new FinishDedector().TimeToStandartTime(Program.Cars[0].root.GetComponent<PlayerRank>().RaceTime), rows[1].Time.text);
		Assert.Equal("FINAL LAP!", MobileButtons.instance.MultipurposeText.GetComponent<Text>().text);
	}

	[Fact]
	public void LapCountsOnlyAfterTheFirstWaypointAndAFinisherIsRecordedOnce()
	{
		LoadRace();
		// 0.3 s is too short to reach the first waypoint, so the start-line crossing must leave
		// both lap counters at 0.
		Program.Play(0.3f);
		Assert.Equal(0, Program.Cars[0].root.GetComponent<PlayerRank>().laps);
		Assert.Equal(0, Program.Cars[2].root.GetComponent<AICarController>().lap);
		Program.RunRace();
		// Re-sending the trigger for cars that have already finished must not add rows. Three
		// racers give exactly three entries.
		Program.FinishLine.gameObject.SendMessage("OnTriggerEnter", Program.Cars[0].collider);
		Program.FinishLine.gameObject.SendMessage("OnTriggerEnter", Program.Cars[1].collider);
		Assert.Equal(3, Program.FinishLine.playersData.Count);
	}

	[Fact]
	public void PlayersFinishSequence()
	{
		LoadRace();
		string log = Output(Program.RunRace);
		BloomOptimized bloom = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BloomOptimized>();
		Assert.Contains("Ad: banner shown at the top", log);
		Assert.True(bloom.enabled && bloom.threshold > 1.5f);
		Assert.Equal(bloom.FinisedCamPos.position, bloom.transform.position);
		Assert.False(bloom.GetComponent<CarCamera>().enabled || bloom.GetComponent<ZoomCamera>().enabled);
		Assert.True(MobileButtons.instance.OnFinishedGame.activeSelf);
		Assert.False(MobileButtons.instance.OnGame.activeSelf || MobileButtons.instance.MiniMap.activeSelf);
		// Each finisher's row adds 135 units to the score area's height, so three racers give 405.
		Assert.Equal(3 * 135, RaceManager.instance.ScoreArea.GetComponent<RectTransform>().sizeDelta.y);
	}

	[Fact]
	public void RewardsForThePlayersPlace()
	{
		LoadRace();
		Program.RunRace();
		GameManager game = GameManager.instance;
		// Second place in Race1 pays 50 XP and 1300 cash and adds 3 damage to car 0, starting from
		// a fresh install.
		Assert.Equal(new[] { "2nd", "50", "1300", "%3" }, new[] { game.Rank.text, game.CareerText.text, game.revenueText.text, game.vehicleDamageText.text });
		Assert.Equal(new[] { 50, 1300, 3 }, new[] { PlayerPrefs.GetInt("XP"), PlayerPrefs.GetInt("Cash"), PlayerPrefs.GetInt("VehicleDamage0") });
		Assert.Equal("1", PlayerPrefs.GetString("playerWonRace"));
	}

	/// <summary>
	/// In Race2 first place pays 80 XP and 1800 cash, and each lower place in the cases pays 10 XP
	/// and 100 cash less. Fifth place pays nothing and bumps the lost counter instead of the won
	/// counter.
	/// </summary>
	[Theory]
	[InlineData(1, "1st", 80, 1800, "playerWonRace")]
	[InlineData(2, "2nd", 70, 1700, "playerWonRace")]
	[InlineData(3, "3rd", 60, 1600, "playerWonRace")]
	[InlineData(5, "5th", 0, 0, "playerLostRace")]
	public void RewardByPlaceAndBuildIndex(int rank, string place, int xp, int cash, string counter)
	{
		LoadRace("Race2");
		// Selecting car 2 points the damage key at VehicleDamage2. Its starting 5 plus the 10
		// shown gives the saved 15.
		PlayerPrefs.SetInt("SelectedCar", 2);
		PlayerPrefs.SetInt("VehicleDamage2", 5);
		GameManager.instance.SetFinishUis(rank, 7);
		GameManager game = GameManager.instance;
		Assert.Equal(new[] { place, xp.ToString(), cash.ToString(), "%10" }, new[] { game.Rank.text, game.CareerText.text, game.revenueText.text, game.vehicleDamageText.text });
		Assert.Equal(new[] { xp, cash, 15 }, new[] { PlayerPrefs.GetInt("XP"), PlayerPrefs.GetInt("Cash"), PlayerPrefs.GetInt("VehicleDamage2") });
		Assert.Equal("1", PlayerPrefs.GetString(counter));
	}

	[Fact]
	public void ResultsRowSetsThePlayersMarkerEitherWay()
	{
		LoadRace();
		FinishProfile row = RaceManager.instance.FinishUIs[0];
		// Sets the row up as the player first, so the second call must switch the marker off
		// again, not just leave it off.
		row.UpdateProfile("You", "00:31:46", "1", row.DefaultProfile, true);
		Assert.True(row.isPlayerObject.activeSelf);
		row.UpdateProfile("Racer 2", "00:26:26", "2", row.DefaultProfile, false);
		Assert.Equal(new[] { "Racer 2", "00:26:26", "2" }, new[] { row.Name.text, row.Time.text, row.Rank.text });
		Assert.Same(row.DefaultProfile, row.image.sprite);
		Assert.False(row.isPlayerObject.activeSelf);
	}

	[Fact]
	public void PauseAndSettingsPage()
	{
		LoadRace();
		GameManager.instance.ButtonEvents("Pause");
		Assert.Equal("timeScale 0, pause area True (menu True, settings False), on-game False", Program.Areas());
		GameManager.instance.ButtonEvents("SettingsButton");
		Assert.Equal("timeScale 0, pause area True (menu False, settings True), on-game False", Program.Areas());
		GameManager.instance.ButtonEvents("SettingsBackButton");
		// The second Pause resumes play and shows the menu page again, not the settings page left
		// open before.
		GameManager.instance.ButtonEvents("Pause");
		Assert.Equal("timeScale 1, pause area False (menu True, settings False), on-game True", Program.Areas());
		Program.RunRace();
		// Once the race is over, two Escapes must leave the finish screen up and the in-game area
		// hidden.
		Program.Step(KeyCode.Escape);
		Program.Step(KeyCode.Escape);
		Assert.True(GameManager.instance.FinishArea.activeSelf && !GameManager.instance.OnGameArea.activeSelf);
	}

	[Fact]
	public void EscapeLeavesTheSettingsPageFirstElsePauses()
	{
		LoadRace();
		// The first Escape pauses. The second leaves the settings page but stays paused. The third
		// unpauses.
		Program.Step(KeyCode.Escape);
		GameManager.instance.ButtonEvents("SettingsButton");
		Program.Step(KeyCode.Escape);
		Assert.Equal("timeScale 0, pause area True (menu True, settings False), on-game False", Program.Areas());
		Program.Step(KeyCode.Escape);
		Assert.Equal("timeScale 1, pause area False (menu True, settings False), on-game True", Program.Areas());
	}

	[Fact]
	public void ControlTypeIsSavedAppliedAndShown()
	{
		LoadRace();
		GameManager.instance.selectControl("wheel");
		Assert.Equal("wheel", Program.Cars[0].root.GetComponent<CarControllerV2>().controlType);
		// Reloading the race checks the choice was saved: only the wheel toggle comes back on.
		LoadRace();
		GameManager game = GameManager.instance;
		Assert.Equal(new[] { true, false, false }, new[] { game.SettingsWheelToggle.isOn, game.SettingsButtonsToggle.isOn, game.SettingsTiltToggle.isOn });
	}

	[Fact]
	public void VolumeSlidersStartAtTheSavedValuesAndSaveChanges()
	{
		// Set before the scene loads, so the sliders, music source and listener start from these
		// values.
		PlayerPrefs.SetFloat("musicVolume", 0.3f);
		PlayerPrefs.SetFloat("soundVolume", 0.7f);
		LoadRace();
		GameManager game = GameManager.instance;
		AudioSource music = BackgroundMusic.instance.GetComponent<AudioSource>();
		Assert.Equal(new[] { 0.3f, 0.3f, 0.7f, 0.7f }, new[] { game.musicSlider.value, music.volume, game.soundSlider.value, AudioListener.volume });
		// Assigning Slider.value fires its change event, which applies the volume and saves it.
		game.musicSlider.value = 0.5f;
		game.soundSlider.value = 0.9f;
		Assert.Equal(new[] { 0.5f, 0.5f, 0.9f, 0.9f }, new[] { music.volume, PlayerPrefs.GetFloat("musicVolume"), AudioListener.volume, PlayerPrefs.GetFloat("soundVolume") });
	}

	[Fact]
	public void MainMenuButtonLeavesForTheGarage()
	{
		LoadRace();
		GameObject loading = GameManager.instance.Loading;
		GameManager.instance.ButtonEvents("Pause");
		// Leaving from the paused state must reset timeScale to 1. The banner is removed before
		// the interstitial shows.
		string log = Output(() => GameManager.instance.ButtonEvents("MainMenuButton"));
		Assert.Equal(1, Time.timeScale);
		Assert.True(loading.activeSelf);
		Assert.Equal("Garage", SceneManager.GetActiveScene().name);
		Assert.Equal("Ad: banner removed\nAd: interstitial shown\n", log);
	}

	[Theory]
	[InlineData("1001", "Facebook share by 1001: \"I am 1st in this Race!\"")]
	[InlineData(null, "")]
	public void ShareOnFacebookSignsInFirstAndACancelledSignInSharesNothing(string account, string shared)
	{
		// A null ID makes sign-in fail as if cancelled. Nothing is printed and facebookId stays
		// empty.
		Environment.SetEnvironmentVariable("FB_USER_ID", account);
		LoadRace();
		// Rank 1 gives the "1st" text used in the share message.
		GameManager.instance.SetFinishUis(1, 0);
		string log = Output(() => GameManager.instance.ButtonEvents("ShareOnFacebook"));
		// Keeps only the text before the link. An empty log splits to a single empty string.
		Assert.Equal(shared, log.Split(" https")[0]);
		Assert.Equal(account ?? "", PlayerPrefs.GetString("facebookId"));
	}

	[Fact]
	public void FacebookProfileIsFetchedAndItsPictureCached()
	{
		bool told = false;
		// Subscribed before GetTools, and the Step lets the fetch finish before anything is read.
		Program.Menu.GetComponent<FacebookEvents>().callbackProfilePP += picture => told = true;
		Program.Menu.GetComponent<FacebookEvents>().GetTools();
		Program.Step();
		MainMenuManager.FacebookTools player = Program.Menu.GetComponent<MainMenuManager>().fbtools;
		Assert.Equal(new[] { "Sam Driver", "1001" }, new[] { player.PlayerName, player.PlayerId });
		Assert.Equal(100, player.PlayerPicture.width);
		Texture2D cached = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		// LoadImage resizes the 1x1 texture to the cached picture's size.
		cached.LoadImage(File.ReadAllBytes(Application.persistentDataPath + "/FacebookTools/0.png"));
		Assert.Equal(100, cached.height);
		Assert.True(told);
	}

	[Fact]
	public void FacebookProfileErrorIsLoggedAndAsksForNoPicture()
	{
		Environment.SetEnvironmentVariable("FB_USER_ID", null);
		bool told = false;
		Program.Menu.GetComponent<FacebookEvents>().callbackProfilePP += picture => told = true;
		string log = Output(() => { Program.Menu.GetComponent<FacebookEvents>().GetTools(); Program.Step(); });
		Assert.StartsWith("FB Error", log);
		// A failed fetch must write no cached picture and never raise the picture callback.
		Assert.False(File.Exists(Application.persistentDataPath + "/FacebookTools/0.png") || told);
	}

	[Fact]
	public void ProfilePictureShowsOnThePlayersResultsRow()
	{
		// The profile is fetched in the garage before the race. The picture then shows on row 1,
		// because the player finishes second.
		Program.Menu.GetComponent<FacebookEvents>().GetTools();
		Program.Step();
		LoadRace();
		Program.RunRace();
		Assert.Equal(100, RaceManager.instance.FinishUIs[1].image.sprite.texture.width);
	}

	[Fact]
	public void FrameRatePanelShowsDragsStaysAndCloses()
	{
		FPSCounter panel = FPSCounter.instance;
		Program.Play(0.5f);
		Assert.Equal("50.00 FPS", panel.text1.text);
		// The drag moves the panel by the pointer's change, (130,80) minus (100,100), giving
		// (30,-20).
		panel.OnPointerDown(new PointerEventData { position = new Vector2(100, 100) });
		panel.OnDrag(new PointerEventData { position = new Vector2(130, 80) });
		Assert.Equal(new Vector3(30, -20, 0), panel.panelRectTransform.localPosition);
		LoadRace();
		// The panel lives on across the scene load as the same instance. After Close, the next
		// garage load makes a new one.
		Assert.True(panel && FPSCounter.instance == panel);
		panel.Close();
		SceneManager.LoadScene("Garage");
		Program.Step();
		Assert.True(FPSCounter.instance && FPSCounter.instance != panel);
	}

	[Theory]
	[InlineData(0.2f, "5.00 FPS", 0f)]
	[InlineData(0.05f, "20.00 FPS", 0.92f)]
	[InlineData(0.02f, "50.00 FPS", 1f)]
	public void FrameRateColourBands(float frame, string shown, float green)
	{
		// Runs about 1.5 s of frames, so the 0.2 s case takes 8 frames. Each band is checked by
		// its text and by the green channel: 0 at 5 FPS, 0.92 at 20 and 1 at 50.
		for (int i = 0; i < 1.5f / frame; i++)
			Host.Frame(frame);
		Assert.Equal(shown, FPSCounter.instance.text1.text);
		Assert.Equal(green, FPSCounter.instance.text1.color.g);
	}

	[Fact]
	public void PausedFramesAddNothingToTheFrameRate()
	{
		Program.Play(0.5f);
		// Frames played while timeScale is 0 must not count toward the rate. The later reading
		// falls between 1 and 49.9 instead of 50.
		Time.timeScale = 0;
		Program.Play(0.2f);
		Time.timeScale = 1;
		Program.Play(0.5f);
		Assert.InRange(float.Parse(FPSCounter.instance.text1.text.Split(' ')[0]), 1, 49.9f);
	}

	[Fact]
	public void MainMenuCameraTakesTheMenusLimitsAfterStartAndReset()
	{
		SmoothOrbitCam orbit = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothOrbitCam>();
		// Before any frame runs, the orbit camera still has its wide default limit. After 0.12 s
		// and after Reset it takes the menu's narrower limits.
		Assert.Equal(-360, orbit.xMinLimit);
		Program.Play(0.12f);
		Assert.Equal(new[] { -45f, 45, 5, 30 }, new[] { orbit.xMinLimit, orbit.xMaxLimit, orbit.yMinLimit, orbit.yMaxLimit });
		orbit.xMinLimit = 0;
		orbit.GetComponent<MainMenuCameraManager>().Reset();
		Assert.Equal(new[] { -45f, 45, 5, 30 }, new[] { orbit.xMinLimit, orbit.xMaxLimit, orbit.yMinLimit, orbit.yMaxLimit });
	}
}
