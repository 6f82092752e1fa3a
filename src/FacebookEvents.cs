using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.IO;

/// <summary>
/// Fetches the logged-in player's id, name and 100x100 profile picture, and caches the picture as a
/// PNG for GameManager.LoadPP.
/// </summary>
public class FacebookEvents : MonoBehaviour {
	MainMenuManager MMM;
	public event System.Action<Texture2D> callbackProfilePP;
	string optionsDoc;

	// Use this for initialization
	void Start () {
		MMM = GetComponent<MainMenuManager> ();
		FileInfo sourceFile = new FileInfo (Application.persistentDataPath + "/FacebookTools/Options.txt");
		// The folder has to exist before GetPlayerProfilePicture writes 0.png into it.
		if (!sourceFile.Exists) {
			//--FB Folder
			System.IO.Directory.CreateDirectory (Application.persistentDataPath +"/FacebookTools");
			//-Score File
			System.IO.File.WriteAllText (Application.persistentDataPath + "/FacebookTools/Options.txt", optionsDoc);
		}
	}
	
	public void GetTools(){
		//Okay We Initiated Comms Sorrt Our Stuff Out Now!
		GetPlayer ();

	}
		
	void GetPlayer(){
		FB.API ("/me?fields=id,name", HttpMethod.GET, result => {
			// On error the picture is never requested, so callbackProfilePP does not fire.
			if (string.IsNullOrEmpty (result.Error)) {
				MMM.fbtools.PlayerName = result.ResultDictionary["name"].ToString();
				MMM.fbtools.PlayerId = result.ResultDictionary["id"].ToString();
				optionsDoc = MMM.fbtools.PlayerId + "," + MMM.fbtools.PlayerName;
				File.WriteAllText (Application.persistentDataPath + "/FacebookTools/Options.txt", optionsDoc);
				StartCoroutine(GetPlayerProfilePicture());

			} else {
				Debug.LogError("FB Error: "+result.Error);
			}
		});
	}

	//Starting Getting Your Player Picture to play your game with a more personal touch :)

	IEnumerator GetPlayerProfilePicture (){

		WWW url = new WWW ("https://graph.facebook.com/"+MMM.fbtools.PlayerId+"/picture?width=100&height=100");
		Texture2D tex = new Texture2D (128, 128, TextureFormat.RGBA32, false);

		yield return url;

		// A failed download keeps the cached picture and tells no listener.
		if (!string.IsNullOrEmpty (url.error)) {
			Debug.LogError ("FB Error: " + url.error);
			yield break;
		}

		// LoadImageIntoTexture replaces the 128x128 placeholder size with the downloaded image's
		// size.
		url.LoadImageIntoTexture (tex);

		MMM.fbtools.PlayerPicture = tex;

		byte[] bytes = tex.EncodeToPNG();
		// GameManager.LoadPP reads this same path, so the two must stay in step.
		File.WriteAllBytes(Application.persistentDataPath +"/FacebookTools/0.png", bytes);

		//Okay lets return now.
		if (callbackProfilePP != null) {
			callbackProfilePP (tex);
		} 
		PlayerPrefs.SetInt("isBeforeRefreshFB",1);

	}

}
