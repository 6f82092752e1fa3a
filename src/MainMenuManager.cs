using System;
using UnityEngine;

/// <summary>
/// The main menu. fbtools holds what FacebookEvents fetched of the player.
/// </summary>
public class MainMenuManager : MonoBehaviour
{
	public FacebookTools fbtools = new FacebookTools();
	[Serializable]
	public class FacebookTools
	{
		public string PlayerName;
		public string PlayerId;
		public Texture2D PlayerPicture;
	}
}
