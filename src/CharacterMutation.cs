using UnityEngine;

/// <summary>A mutation the player gives a zombie; its Type says which effect it runs.</summary>
public abstract class CharacterMutation : ScriptableObject
{
	public abstract MutationType Type { get; }
}

public class BoomerMutation : CharacterMutation
{
	public ExplosionAsset Explosion;
	/// <summary>The warning zone spawned on the zombie before it explodes.</summary>
	public Transform AlertExplosion;
	public override MutationType Type => MutationType.Explode;
}

public class RunnerMutation : CharacterMutation
{
	public float Duration = 5;
	public float AttackRange = 3;
	public float DeathVelocityThreshold = 20;
	public override MutationType Type => MutationType.Run;
}

public class ScreamerMutation : CharacterMutation
{
	public ScreamAsset Scream;
	public override MutationType Type => MutationType.Scream;
}

public class SacrificeMutation : CharacterMutation
{
	public int DnaGain = 5;
	public override MutationType Type => MutationType.Sacrifice;
}

public class JumpMutation : CharacterMutation
{
	public Vector2 StartVelocity = new Vector2(4, 8);
	public override MutationType Type => MutationType.Jump;
}

public class SpitMutation : CharacterMutation
{
	public SpitProjectile Basic;
	public SpitProjectile Tank;
	public override MutationType Type => MutationType.Spit;
}

public class TankMutation : CharacterMutation
{
	public ExplosionAsset Explosion;
	public ExplosionAsset TankJumpExplosion;
	public ScreamAsset TankScream;
	public Vector2 TankScreamSize = new Vector2(4, 3);
	public float DashDuration = 2;
	public int DnaGain = 10;
	public Transform DashBreaker;
	/// <summary>The trigger the tank fires when it hits what blocks it.</summary>
	public Transform AttackTrigger;
	public override MutationType Type => MutationType.Tank;

	/// <summary>Spawns the breaker box on the tank, offset the way it faces.</summary>
	public GameObject SpawnDashBreaker(TankBehaviour tank, Vector2 offset, Vector2 size)
	{
		BoxDetection breaker = ComponentSingleton<GamePoolManager>.Instance.Spawn(DashBreaker, tank.transform).GetComponent<BoxDetection>();
		breaker.Origin = tank.transform;
		breaker.Offset = tank.transform.TransformDirection(offset);
		breaker.Size = size;
		return breaker.gameObject;
	}
}
