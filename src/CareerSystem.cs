using UnityEngine;

/// <summary>
/// The player's experience points, saved under "XP".
/// </summary>
public static class CareerSystem
{
	public static void XpAddRemove(int xp)//A negative amount removes XP.
	{
		PlayerPrefs.SetInt("XP", PlayerPrefs.GetInt("XP") + xp);
	}
}
