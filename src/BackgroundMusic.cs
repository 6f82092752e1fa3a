using UnityEngine;

/// <summary>
/// The music. The first instance persists across scene loads, and any later copy destroys itself.
/// </summary>
public class BackgroundMusic : MonoBehaviour
{
	public static BackgroundMusic instance;
	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else if (this != instance) {
			Destroy(gameObject);
		}
	}
	public void setVolume(float volume)//Sets the music volume and saves it.
	{
		GetComponent<AudioSource>().volume = volume;
		PlayerPrefs.SetFloat("musicVolume", volume);
	}
}
