/*
 * Holds one finish-table row's UI references. UpdateProfile writes name, time, rank and picture
 * into them and shows the player marker only when player is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishProfile : MonoBehaviour
{
//Name,Time,Rank (1-15),Profile Image
public Text Name;
public Text Time;
public Text Rank;
public Image image;
public GameObject isPlayerObject;
public Sprite DefaultProfile;
public Sprite UnkownProfile;
	void Start()
	{
		
	}

	public void UpdateProfile(string name,string time,string rank,Sprite picture ,bool  player){
		Name.text = name;
		Time.text = time;
		Rank.text = rank;
		image.sprite = picture;
		if (player) {
			isPlayerObject.SetActive(true);
		} else{
			isPlayerObject.SetActive (false);
		}
	}
}
