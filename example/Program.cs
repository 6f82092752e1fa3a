// The start: does Unity's part. It lays out the "Garage" and race scenes, plays them as a player
// would and prints what the screens show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

public static class Program
{
	/// <summary>
	/// Seconds of game time per frame, so 50 frames make one unscaled second; Step moves the cars
	/// by this amount and hands it to Host.Frame as the frame length.
	/// </summary>
	public const float FrameTime = 0.02f;
	/// <summary>
	/// Radius of the circular track. Step divides a car's speed by it to get radians per second, so
	/// a car at speed 20 turns 0.4 rad a second and needs about 15.7 s, or about 785 frames, per
	/// lap at time scale 1.
	/// </summary>
	const float TrackRadius = 50;
	// A car on the track: its root, the trigger collider two levels below it, its speed and how far round it is.
	public class Car
	{
		/// <summary>
		/// Destroyed with its scene; from then on it reads as false and Step skips the car.
		/// </summary>
		public GameObject root;
		/// <summary>
		/// Handed to the finish line's OnTriggerEnter each time the car completes a lap.
		/// </summary>
		public Collider collider;
		/// <summary>
		/// speed is in units per second along the track. angle is in radians from the finish line
		/// and grows without wrapping, so whole multiples of 2π count laps.
		/// </summary>
		public float speed, angle;
	}
	/// <summary>
	/// AddCar fills this in the order Player, 2, 3, so Cars[0] is the player. It is cleared only
	/// when a race scene is laid out, so it keeps the destroyed cars of a race that has been left
	/// until then.
	/// </summary>
	public static readonly List<Car> Cars = new List<Car>();
	public static GameObject Menu;
	/// <summary>
	/// Set by each race layout; Step sends OnTriggerEnter messages to its object.
	/// </summary>
	public static FinishDedector FinishLine;

	public static void Main()
	{
		// Install has to come first: it fills the build list that LoadScene searches and wipes the
		// saved settings.
		Install();
		// Loading only lays out objects, and no Awake, Start or Update runs before the next frame,
		// so the first limits printed are SmoothOrbitCam's declared defaults, x -360 to 360 and y
		// -20 to 80.
		SceneManager.LoadScene("Garage");
		SmoothOrbitCam orbit = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<SmoothOrbitCam>();
		Console.WriteLine("Orbit limits at start: " + Limits(orbit));
		// About six frames, during which the Garage scripts get Awake, Start and their first
		// Updates.
		Play(0.12f);
		Console.WriteLine("Orbit limits 0.1 s later: " + Limits(orbit));
		// One limit is changed by hand just before MainMenuCameraManager.Reset, and the next print
		// shows the limits after that call.
		orbit.xMinLimit = -10;
		orbit.GetComponent<MainMenuCameraManager>().Reset();
		Console.WriteLine("Orbit limits after Reset: " + Limits(orbit));
		Play(0.4f);
		FPSCounter panel = FPSCounter.instance;
		Console.WriteLine("Frame-rate panel: " + panel.text1.text + " in " + panel.text1.color);
		// The drag point lies 30 right of and 20 below the press point.
		panel.OnPointerDown(new PointerEventData { position = new Vector2(100, 100) });
		panel.OnDrag(new PointerEventData { position = new Vector2(130, 80) });
		Console.WriteLine("Frame-rate panel dragged to " + panel.panelRectTransform.localPosition);

		FacebookEvents profile = Menu.GetComponent<FacebookEvents>();
		bool told = false;
		// The listener only records that callbackProfilePP fired; it is printed as "listeners
		// told".
		profile.callbackProfilePP += picture => told = true;
		profile.GetTools();
		// These frames let any coroutines that GetTools started resume, each advancing at most one
		// yield per frame.
		Play(0.1f);
		MainMenuManager.FacebookTools player = Menu.GetComponent<MainMenuManager>().fbtools;
		// persistentDataPath is the fresh temporary folder that Install made, so a cached file
		// here can only have been written in this run.
		Console.WriteLine("Facebook profile: " + player.PlayerName + " (" + player.PlayerId + "), picture " + Size(player.PlayerPicture)
			+ ", FacebookTools/0.png cached: " + File.Exists(Application.persistentDataPath + "/FacebookTools/0.png") + ", listeners told: " + told);

		SceneManager.LoadScene("Race1");
		// One frame runs Awake and Start for the race scene's scripts before GameManager.instance
		// is read.
		Step();
		Console.WriteLine("Race scene's own frame-rate panel removed itself: " + (FPSCounter.instance == panel));
		GameManager game = GameManager.instance;
		// Each button's effect is printed through Areas straight after ButtonEvents, with no frame
		// in between.
		foreach (string button in new[] { "Pause", "SettingsButton" })
		{
			game.ButtonEvents(button);
			Console.WriteLine(button + ": " + Areas());
		}
		for (int i = 0; i < 2; i++)
		{
			// Escape is pressed in that one frame only: Host.Frame replaces Input.keys every
			// frame.
			Step(KeyCode.Escape);
			Console.WriteLine("Escape: " + Areas());
		}
		Play(0.5f);
		Console.WriteLine("Frame-rate panel after the pause: " + panel.text1.text);
		game.selectControl("tilt");
		Console.WriteLine("Controls chosen: tilt; the player's car took " + game.MainPlayer.GetComponent<CarControllerV2>().controlType);
		// A Slider only notifies its listeners when the value changes, and both sliders start at
		// 0, so these two assignments reach every listener attached to them.
		game.musicSlider.value = 0.6f;
		game.soundSlider.value = 0.8f;
		Console.WriteLine("Volume: " + Volumes());

		// Plays the race until every car has finished; on the way the player's car takes its
		// collisions.
		RunRace();
		Console.WriteLine("Callout: " + MobileButtons.instance.MultipurposeText.GetComponent<Text>().text);
		Console.WriteLine("Results board:");
		// FinishUIs holds one row per racer, made by Row when the scene was laid out.
		foreach (FinishProfile row in RaceManager.instance.FinishUIs)
			Console.WriteLine("  " + row.Rank.text + ". " + row.Name.text + "  " + row.Time.text + "  picture " + Size(row.image.sprite.texture) + (row.isPlayerObject.activeSelf ? "  <- you" : ""));
		Console.WriteLine("Race times: " + string.Join(", ", Cars.Select(c => c.root.name + " " + RaceTime(c.root))));
		Console.WriteLine("Rewards: place " + game.Rank.text + ", XP " + game.CareerText.text + ", cash " + game.revenueText.text + ", damage " + game.vehicleDamageText.text);
		// PlayerPrefs answers 0 or an empty string for keys never set, so a missing reward reads
		// as 0 rather than failing.
		Console.WriteLine("Saved: XP " + PlayerPrefs.GetInt("XP") + ", cash " + PlayerPrefs.GetInt("Cash") + ", wins " + PlayerPrefs.GetString("playerWonRace")
			+ ", losses " + PlayerPrefs.GetString("playerLostRace") + ", vehicle damage " + PlayerPrefs.GetInt("VehicleDamage0"));
		BloomOptimized bloom = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BloomOptimized>();
		Console.WriteLine("Finish panel shown: " + MobileButtons.instance.OnFinishedGame.activeSelf + ", score area height " + RaceManager.instance.ScoreArea.GetComponent<RectTransform>().sizeDelta.y
			+ ", camera at " + bloom.transform.position + " (finish place " + bloom.FinisedCamPos.position + ")");
		game.ButtonEvents("ShareOnFacebook");

		// Closes the frame-rate panel kept from the Garage; after the next load the check below
		// compares FPSCounter.instance with it.
		panel.Close();
		// Loading is taken from GameManager before the button runs, so its state can still be
		// printed afterwards even if the race scene's objects are gone by then.
		GameObject loading = game.Loading;
		game.ButtonEvents("MainMenuButton");
		Console.WriteLine("Main menu: timeScale " + Time.timeScale + ", loading shown " + loading.activeSelf + ", scene " + SceneManager.GetActiveScene().name);
		// One frame wakes the Garage's scripts, including the scene's own frame-rate panel.
		Step();
		Console.WriteLine("The closed frame-rate panel gave way to the Garage's: " + (FPSCounter.instance != null && FPSCounter.instance != panel));
		// Saved settings survive scene loads because only Install clears PlayerPrefs, so the
		// second race starts from whatever the first one stored.
		SceneManager.LoadScene("Race1");
		Step();
		Console.WriteLine("Race again: tilt toggle " + GameManager.instance.SettingsTiltToggle.isOn + ", buttons toggle " + GameManager.instance.SettingsButtonsToggle.isOn + ", " + Volumes());
	}

	// A fresh install: the build list, no saved settings, an empty data folder.
	public static void Install()
	{
		// Reset destroys every object, kept ones included, clears PlayerPrefs and puts the time
		// scale and listener volume back to 1.
		Host.Reset();
		// Clearing first keeps a second Install from adding duplicate entries. Build indices are
		// list positions: Garage 0, Race1 1 and Race2 2, and both races share one layout.
		Host.Scenes.Clear();
		Host.Scenes.Add(("Garage", Garage));
		Host.Scenes.Add(("Race1", Race));
		Host.Scenes.Add(("Race2", Race));
		// Each call makes a new, empty temporary folder, so no file from an earlier run is
		// visible.
		Application.persistentDataPath = Directory.CreateTempSubdirectory("game").FullName;
	}

	// Runs frames for the given seconds, the cars moving if a race is on.
	public static void Play(float seconds)
	{
		// t grows in float steps of FrameTime, so the frame count is about seconds / 0.02 and can
		// be one more through rounding; zero or negative seconds run no frame.
		for (float t = 0; t < seconds; t += FrameTime)
			Step();
	}

	// One frame: the cars move on at their speeds (physics runs on scaled time), the finish line
	// hears each car that crosses it, then the scripts run.
	public static void Step(params KeyCode[] keys)
	{
		// A car whose root was destroyed reads as false and is skipped, so the cars of a race that
		// has been left no longer move.
		foreach (Car car in Cars.Where(c => c.root))
		{
			// A lap is counted when floor(angle / 2π) goes up. Cars start at small negative
			// angles, where the floor is -1, so their first crossing of angle 0 already reaches
			// the finish line.
			float lapsBefore = MathF.Floor(car.angle / (2 * MathF.PI));
			// Movement is scaled by Time.timeScale, as the host's deltaTime is, so a time scale of
			// 0 stops the cars. Example: speed 20 gives 20 / 50 * 0.02 = 0.008 rad a frame, so the
			// player, starting at -0.02, passes 0 on its third frame (-0.012, -0.004, 0.004).
			car.angle += car.speed / TrackRadius * FrameTime * Time.timeScale;
			car.root.transform.position = OnTrack(car.angle);
			if (MathF.Floor(car.angle / (2 * MathF.PI)) > lapsBefore)
				FinishLine.gameObject.SendMessage("OnTriggerEnter", car.collider);
		}
		// Cars move before the scripts run, so this frame's Updates see the new positions and any
		// finish-line message has already been delivered.
		Host.Frame(FrameTime, keys);
	}

	// Plays the race until every car has finished and the player's finish sequence has ended; the
	// player's car is hit twice on the way.
	public static void RunRace()
	{
		BloomOptimized bloom = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BloomOptimized>();
		// The loop ends once the bloom threshold is above 1.5 and every car reports
		// isFinishedRace, or after 10000 frames (200 s of frame time). The race layout sets the
		// threshold to 1, so it has to rise before the loop can end early.
		for (int frame = 0; frame < 10000 && (bloom.threshold <= 1.5f || Cars.Any(c => !c.root.GetComponent<CarControllerV2>().isFinishedRace)); frame++)
		{
			// At frames 300 and 900 OnCollisionEnter goes to every script on the player's root.
			// PlayerOptions counts each one, so DamageCount goes up by as many of these frames as
			// the race reaches.
			if (frame == 300 || frame == 900)
				Cars[0].root.SendMessage("OnCollisionEnter");
			Step();
		}
	}

	public static string Areas()
	{
		GameManager game = GameManager.instance;
		return "timeScale " + Time.timeScale + ", pause area " + game.PauseArea.activeSelf + " (menu " + game.PauseArea.transform.GetChild(0).gameObject.activeSelf
			+ ", settings " + game.PauseArea.transform.GetChild(1).gameObject.activeSelf + "), on-game " + game.OnGameArea.activeSelf;
	}

	static string Volumes() => "music " + BackgroundMusic.instance.GetComponent<AudioSource>().volume + " (saved " + PlayerPrefs.GetFloat("musicVolume") + "), sound "
		+ AudioListener.volume + " (saved " + PlayerPrefs.GetFloat("soundVolume") + "), sliders " + GameManager.instance.musicSlider.value + " and " + GameManager.instance.soundSlider.value;
	static string Limits(SmoothOrbitCam orbit) => $"x {orbit.xMinLimit} to {orbit.xMaxLimit}, y {orbit.yMinLimit} to {orbit.yMaxLimit}";
	/// <summary>
	/// A null or destroyed texture reads as false and prints as none.
	/// </summary>
	static string Size(Texture2D texture) => texture ? texture.width + "x" + texture.height : "none";
	/// <summary>
	/// The player's time comes from PlayerRank and any other car's from AICarController; F2 rounds
	/// it to two decimals.
	/// </summary>
	static string RaceTime(GameObject car) => (car.GetComponent<PlayerRank>() ? car.GetComponent<PlayerRank>().RaceTime : car.GetComponent<AICarController>().RaceTime).ToString("F2");
	/// <summary>
	/// Angle 0 gives (50, 0, 0), on the finish line, and π/2 gives (0, 0, 50).
	/// </summary>
	static Vector3 OnTrack(float angle) => new Vector3(TrackRadius * MathF.Cos(angle), 0, TrackRadius * MathF.Sin(angle));

	static GameObject Make(string name, Transform parent = null, bool active = true)
	{
		GameObject g = new GameObject(name);
		// activeInHierarchy also needs every parent to be active, so an active child of an
		// inactive parent still gets no Update and is not found by tag.
		g.transform.SetParent(parent);
		g.SetActive(active);
		return g;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		GameObject g = new GameObject(name);
		T component = g.AddComponent<T>();
		// SetParent comes after AddComponent. When T is a Transform type such as RectTransform, it
		// replaces the object's Transform, and parenting first would leave the discarded Transform
		// in the parent's children.
		g.transform.SetParent(parent);
		return component;
	}

	// The frame-rate panel: a canvas holding the panel and its text.
	static void FrameRatePanel()
	{
		RectTransform canvas = Add<RectTransform>("FPS");
		canvas.position = new Vector3(20, 20, 0);
		FPSCounter counter = canvas.gameObject.AddComponent<FPSCounter>();
		counter.parentRectTransform = canvas;
		counter.panelRectTransform = Add<RectTransform>("Panel", canvas);
		counter.text1 = Add<Text>("Text", counter.panelRectTransform);
	}

	static void Garage()
	{
		FrameRatePanel();
		// BackgroundMusic needs an AudioSource on its own object, since setVolume and Volumes read
		// it with GetComponent.
		Add<AudioSource>("Music").gameObject.AddComponent<BackgroundMusic>();
		Menu = Make("Menu");
		Menu.AddComponent<MainMenuManager>();
		Menu.AddComponent<FacebookEvents>();
		// SmoothOrbitCam and MainMenuCameraManager share the object that carries the MainCamera
		// tag, which Main looks up.
		MainMenuCameraManager camera = Add<SmoothOrbitCam>("Main Camera").gameObject.AddComponent<MainMenuCameraManager>();
		camera.tag = "MainCamera";
		camera.CurrentMinX = -45;
		camera.CurrentMaxX = 45;
		camera.CurrentMinY = 5;
		camera.CurrentMaxY = 30;
	}

	static void Race()
	{
		FrameRatePanel();
		GameObject managers = Make("Managers");
		RaceManager race = managers.AddComponent<RaceManager>();
		race.Lap = 2;
		managers.AddComponent<RankManager>();
		MobileButtons buttons = managers.AddComponent<MobileButtons>();
		GameManager game = managers.AddComponent<GameManager>();

		Transform ui = Make("Canvas").transform;
		// The callout object carries both an Animator and a Text; Main reads its Text after the
		// race.
		buttons.MultipurposeText = Add<Animator>("MultipurposeText", ui).gameObject;
		buttons.MultipurposeText.AddComponent<Text>();
		buttons.RaceCompleteText = Make("RaceCompleteText", ui, false);
		buttons.OnGame = game.OnGameArea = Make("OnGame", ui);
		buttons.handbrakeButton = Make("Handbrake", buttons.OnGame.transform);
		buttons.BulletArea = Add<Animator>("BulletArea", ui).gameObject;
		buttons.BulletArea.GetComponent<Animator>().SetInteger("status", 1);
		buttons.MiniMap = Make("MiniMap", ui);
		// One inactive object serves as both MobileButtons.OnFinishedGame and
		// GameManager.FinishArea, and it is the parent of the score area.
		buttons.OnFinishedGame = game.FinishArea = Make("OnFinishedGame", ui, false);
		// PauseArea starts hidden. PauseMenu becomes child 0, shown, and Settings child 1, hidden;
		// Areas reads the two by that order.
		game.PauseArea = Make("PauseArea", ui, false);
		Make("PauseMenu", game.PauseArea.transform);
		Make("Settings", game.PauseArea.transform, false);
		game.Loading = Make("Loading", ui, false);
		game.SettingsWheelToggle = Add<Toggle>("Wheel", ui);
		game.SettingsButtonsToggle = Add<Toggle>("Buttons", ui);
		// Only the buttons toggle starts on; wheel and tilt start off.
		game.SettingsButtonsToggle.isOn = true;
		game.SettingsTiltToggle = Add<Toggle>("Tilt", ui);
		game.musicSlider = Add<Slider>("MusicSlider", ui);
		game.soundSlider = Add<Slider>("SoundSlider", ui);
		game.Rank = Add<Text>("Rank", ui);
		game.CareerText = Add<Text>("XP", ui);
		game.revenueText = Add<Text>("Cash", ui);
		game.vehicleDamageText = Add<Text>("Damage", ui);

		// The circuit: eight waypoints round a circle. The finish line lies at angle 0, between the
		// last waypoint and the first, and the cars start just behind it.
		WaypointCircuit circuit = Add<WaypointCircuit>("Circuit");
		circuit.Waypoints = new Transform[8];
		for (int i = 0; i < 8; i++)
		{
			circuit.Waypoints[i] = Make("Waypoint" + i, circuit.transform).transform;
			// Waypoint i sits at angle (i + 0.5) · π/4, so waypoint 0 is at 22.5° and waypoint 7
			// at 337.5°, with the finish at angle 0 between them. Neighbours are about 38.3 units
			// apart, well beyond RankManager's reach of 5.
			circuit.Waypoints[i].position = OnTrack((i + 0.5f) * MathF.PI / 4);
		}
		FinishLine = Add<FinishDedector>("FinishLine");
		Cars.Clear();
		// Speeds 20, 24 and 16 make racer 2 the fastest and racer 3 the slowest; AddCar appends
		// each car to Racers and to Cars in this order.
		AddCar(race, circuit, "Player", "Player", 20);
		AddCar(race, circuit, "2", "Ai", 24);
		AddCar(race, circuit, "3", "Ai", 16);

		race.ScoreArea = Add<RectTransform>("ScoreArea", buttons.OnFinishedGame.transform).gameObject;
		race.ScoreArea.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 0);
		// One results row per racer, made after all three cars exist so that the counts match.
		race.FinishUIs = race.Racers.Select((racer, i) => Row(i, race.ScoreArea.transform)).ToArray();

		BloomOptimized bloom = Add<BloomOptimized>("Main Camera");
		bloom.tag = "MainCamera";
		// Disabled, and with threshold 1, below the 1.5 that RunRace waits for.
		bloom.enabled = false;
		bloom.threshold = 1;
		bloom.FinisedCamPos = Make("FinishCamPos").transform;
		bloom.FinisedCamPos.position = new Vector3(0, 30, -80);
		bloom.gameObject.AddComponent<CarCamera>();
		bloom.gameObject.AddComponent<ZoomCamera>();
	}

	static void AddCar(RaceManager race, WaypointCircuit circuit, string name, string tag, float speed)
	{
		GameObject root = Make(name);
		if (tag == "Player")
		{
			// The player's root is tagged MainPlayer while its collider is tagged Player; AI roots
			// stay Untagged and their colliders are tagged Ai.
			root.tag = "MainPlayer";
			root.AddComponent<PlayerRank>();
			root.AddComponent<PlayerOptions>();
		}
		else
			root.AddComponent<AICarController>();
		root.AddComponent<WaypointProgressTracker>().circuit = circuit;
		root.AddComponent<CarControllerV2>().RacerName = tag == "Player" ? "You" : "Racer " + name;
		// The collider sits two levels below the root, under a Body object; Step passes it to the
		// finish line.
		Collider collider = Add<Collider>("Collider", Make("Body", root.transform).transform);
		collider.tag = tag;
		race.Racers.Add(root);
		// Start angles are -0.02 times the racer count after adding: -0.02 for the player, -0.04
		// for 2 and -0.06 for 3, all just behind angle 0.
		Cars.Add(new Car { root = root, collider = collider, speed = speed, angle = -0.02f * race.Racers.Count });
	}

	static FinishProfile Row(int index, Transform board)
	{
		FinishProfile row = Add<FinishProfile>("Row" + index, board);
		row.Name = Add<Text>("Name", row.transform);
		row.Time = Add<Text>("Time", row.transform);
		row.Rank = Add<Text>("Rank", row.transform);
		row.image = Add<Image>("Picture", row.transform);
		row.isPlayerObject = Make("PlayerMarker", row.transform, false);
		// DefaultProfile is a blank 64x64 sprite; Main prints the size of whatever sprite texture
		// each row ends up with.
		row.DefaultProfile = Sprite.Create(new Texture2D(64, 64, TextureFormat.RGBA32, false), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f), 100);
		return row;
	}
}
