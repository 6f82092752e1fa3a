// Stand-in for the Unity engine, which is the host and is not rebuilt: the members of UnityEngine,
// UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.SceneManagement and UnityEngine.Events that
// the game's scripts call, plus the host's side that Unity keeps from its scripts (class Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BigGustave;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
#pragma warning disable 660, 661
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }
		internal virtual bool Alive => !destroyed;
		// As in Unity, a destroyed object reads as false and compares equal to null.
		public static implicit operator bool(Object o) => o is not null && o.Alive;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		/// <summary>
		/// Destroy acts at once and only on GameObjects, because a component would fail the cast;
		/// Unity waits until the end of the frame and can also remove a single component.
		/// </summary>
		public static void Destroy(Object o) => Host.Destroy((GameObject)o);
		public static void DontDestroyOnLoad(Object o) => (o as GameObject ?? ((Component)o).gameObject).kept = true;
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		public GameObject gameObject => this;
		public Transform transform;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Host.objects.Add(this);
		}
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			if (component is Transform t)
			{
				components.Remove(transform);
				transform = t;
			}
			components.Add(component);
			return component;
		}
		public static GameObject FindGameObjectWithTag(string tag) => Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		// Calls the method of that name, private too, on each script of this object.
		public void SendMessage(string methodName, object value = null)
		{
			// Unity's SendMessage logs an error when no script has the method; here a missing
			// method is silently skipped.
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
				Host.Call(script, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool Alive => gameObject.Alive;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool awake;
		public void StartCoroutine(IEnumerator routine) => Host.Resume(this, routine);
	}

	public class HideInInspector : Attribute { }

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 position;
		/// <summary>
		/// position and localPosition are separate fields that never update each other, unlike
		/// Unity, where both describe one place through the parent.
		/// </summary>
		public Vector3 localPosition;
		public Quaternion rotation;
		public Transform parent => parentTransform;
		public void SetParent(Transform parent)
		{
			parentTransform?.children.Remove(this);
			parentTransform = parent;
			parent?.children.Add(this);
		}
		public Transform GetChild(int index) => children[index];
	}

	public class RectTransform : Transform { public Vector2 sizeDelta; }

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			// Camera, pivot, rotation and scale are ignored and the result is always true; Unity
			// can return false when the point misses the rectangle's plane.
			localPoint = new Vector2(screenPoint.x - rect.position.x, screenPoint.y - rect.position.y);
			return true;
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
	}

	public struct Quaternion { }

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
		public static Color red => new Color(1, 0, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color green => new Color(0, 1, 0);
		public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static KeyCode[] keys = new KeyCode[0];
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the process, while Unity writes PlayerPrefs to disk.
		/// </summary>
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static T Get<T>(string key, T missing) => values.TryGetValue(key, out object value) && value is T t ? t : missing;
		public static string GetString(string key) => Get(key, "");
		public static int GetInt(string key) => Get(key, 0);
		public static float GetFloat(string key) => Get(key, 0f);
		public static void SetString(string key, string value) => values[key] = value;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
	}

	public static class Application
	{
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "GameData");
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine(message);
	}

	public static class AudioListener { public static float volume = 1; }
	public class AudioSource : Behaviour { public float volume = 1; }
	public class Collider : Component { }
	public class Camera : Behaviour { }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;
		public void SetInteger(string name, int value) => integers[name] = value;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum TextureFormat { RGBA32 }

	public class Texture2D : Object
	{
		Pixel[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new Pixel[width * height];
		}
		// Decodes a PNG and takes its size.
		public bool LoadImage(byte[] data)
		{
			Png png = Png.Open(data);
			width = png.Width;
			height = png.Height;
			pixels = new Pixel[width * height];
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] = png.GetPixel(i % width, i / width);
			return true;
		}
		public byte[] EncodeToPNG()
		{
			PngBuilder builder = PngBuilder.Create(width, height, true);
			for (int i = 0; i < pixels.Length; i++)
				builder.SetPixel(pixels[i], i % width, i / width);
			return builder.Save();
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture, rect = rect };
	}

	// Reads the file that the URL's host and path name under the folder of the setting WWW_ROOT.
	public class WWW
	{
		readonly byte[] bytes;
		public string error;
		public WWW(string url)
		{
			Uri uri = new Uri(url);
			string file = Path.Combine(Environment.GetEnvironmentVariable("WWW_ROOT") ?? "", uri.Host, uri.AbsolutePath.TrimStart('/'));
			if (File.Exists(file))
				bytes = File.ReadAllBytes(file);
			else
				error = "404 Not Found: " + url;
		}
		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (bytes != null)
				texture.LoadImage(bytes);
		}
	}

	// The host's side, which Unity does not show its scripts: the build list, scene loading and frames.
	public static class Host
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float wait;
		}
		// The build list: each scene's name, in build order, with the code that lays it out.
		public static readonly List<(string name, Action layout)> Scenes = new List<(string, Action)>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Routine> routines = new List<Routine>();

		internal static void Load(string sceneName)
		{
			foreach (GameObject g in objects.ToArray())
				if (!Kept(g))
					Destroy(g);
			int index = Scenes.FindIndex(s => s.name == sceneName);
			SceneManager.active = new Scene { name = sceneName, buildIndex = index };
			Scenes[index].layout();
		}
		static bool Kept(GameObject g) => g.kept || (g.transform.parent != null && Kept(g.transform.parent.gameObject));
		internal static void Destroy(GameObject g)
		{
			g.destroyed = true;
			objects.Remove(g);
			foreach (Transform child in g.transform.children.ToArray())
				Destroy(child.gameObject);
		}
		// Quits the game: every object goes, kept ones too, with the saved settings and the time scale.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				Destroy(g);
			routines.Clear();
			PlayerPrefs.values.Clear();
			Time.timeScale = 1;
			AudioListener.volume = 1;
		}
		// One frame of the given seconds, with the given keys pressed in it.
		public static void Frame(float seconds, params KeyCode[] keys)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Input.keys = keys;
			Routine[] due = routines.ToArray();
			MonoBehaviour[] scripts = objects.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
			MonoBehaviour[] woken = scripts.Where(s => !s.awake).ToArray();
			foreach (MonoBehaviour script in woken)
			{
				script.awake = true;
				// Awake is called for scripts on inactive objects too, and Start for them as long
				// as the script is enabled; Unity calls neither until the object is active.
				Call(script, "Awake");
			}
			foreach (MonoBehaviour script in woken.Where(s => s && s.enabled))
				Call(script, "Start");
			foreach (MonoBehaviour script in scripts)
				if (script && script.enabled && script.gameObject.activeInHierarchy)
					Call(script, "Update");
			foreach (Routine routine in due)
			{
				routine.wait -= Time.deltaTime;
				if (routine.owner && routine.wait > 0)
					continue;
				routines.Remove(routine);
				if (routine.owner)
					Resume(routine.owner, routine.steps);
			}
		}
		// Runs a coroutine to its next yield: null or a WWW waits one frame, WaitForSeconds scaled time.
		internal static void Resume(MonoBehaviour owner, IEnumerator steps)
		{
			// A yielded WWW waits one frame here, whereas Unity resumes only when the download is
			// done.
			if (steps.MoveNext())
				routines.Add(new Routine { owner = owner, steps = steps, wait = (steps.Current as WaitForSeconds)?.seconds ?? 0 });
		}
		internal static void Call(MonoBehaviour script, string methodName, object value = null)
		{
			MethodInfo method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
		public int buildIndex;
	}

	public static class SceneManager
	{
		internal static Scene active;
		public static Scene GetActiveScene() => active;
		// Destroys every object not kept by DontDestroyOnLoad, then lays the scene out.
		public static void LoadScene(string sceneName) => Host.Load(sceneName);
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		UnityAction<T0> calls;
		public void AddListener(UnityAction<T0> call) => calls += call;
		public void Invoke(T0 arg0) => calls?.Invoke(arg0);
	}
}

namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }

	public class PointerEventData
	{
		public Vector2 position;
		public Camera pressEventCamera;
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
		public Color color;
	}

	public class Image : Behaviour { public Sprite sprite; }
	public class Toggle : Behaviour { public bool isOn; }

	public class Slider : Behaviour
	{
		float current;
		public readonly Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
		// Setting a new value tells the listeners.
		public float value
		{
			get => current;
			set
			{
				// The value is not clamped to a minimum and maximum, as Unity's Slider clamps it.
				if (current == value)
					return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}
}
