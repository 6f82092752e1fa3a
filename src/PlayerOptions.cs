using UnityEngine;

/// <summary>
/// The player car's options. DamageCount counts the collisions it takes.
/// </summary>
public class PlayerOptions : MonoBehaviour
{
	public int DamageCount;
	void OnCollisionEnter()
	{
		DamageCount++;
	}
}
