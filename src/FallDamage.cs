using UnityEngine;

/// <summary>How hard a character may land: at a death threshold's velocity the fall kills it.</summary>
public class FallDamage : MonoBehaviour
{
	public float MaxFallHeight = 6;
	public float DeathVelocityThreshold = 15;
	public float JumpDeathVelocityThreshold = 20;
}
