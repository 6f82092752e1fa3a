using UnityEngine;

/// <summary>
/// The player's cash, saved under "Cash".
/// </summary>
public static class CashSystem
{
	public static void CashAddRemove(int cash)//A negative amount removes cash.
	{
		PlayerPrefs.SetInt("Cash", PlayerPrefs.GetInt("Cash") + cash);
	}
}
