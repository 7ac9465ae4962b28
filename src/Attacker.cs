using System.Linq;
using UnityEngine;

public enum AttackerState
{
	Idle,
	Aiming,
	Attacking
}

public enum DamageType
{
	Melee,
	Sword,
	Canon,
	Spikes,
	Gun,
	Rifle,
	Shotgun,
	MachineGun,
	Fire,
	Explosion,
	Fall,
	Sacrifice
}

/// <summary>
/// A character's target and attacks. Update starts an attack when the target is in range and the attack
/// frequency allows; the attack animation's events, through the form, make it hit and stop.
/// </summary>
public class Attacker : MonoBehaviour
{
	public float AttackRange = 1;
	public float AimRange = 6;
	public float AttackFrequency = 1;
	public float Damage = 10;
	public DamageType DamageType;
	public float DamageRange = 1;
	public bool HitMultipleTargets;
	public int MaxTargets = 1;
	public float NextTargetsDamageMultiplier = 1;
	public LayerMask BlockingView;
	private float nextAttackTime;

	public AttackerState State { get; private set; }
	public Transform Target { get; private set; }
	public Transform AttackOrigin => transform;
	public Transform SelfTarget => transform;
	private CharacterBehaviour Behaviour => GetComponent<Character>().Behaviour;

	/// <summary>Whether there is a target still alive.</summary>
	public bool HasTarget() => Target != null && !(Target.GetComponent<Health>()?.IsDead ?? false);
	public bool IsSelfAttack() => Target != null && Target == SelfTarget;
	public bool IsInAttackRange(Transform target) => DetectionHelper.ObjectInRange(AttackOrigin.position, target, AttackRange, BlockingView);
	public bool IsInFront(Transform target) => target != null && (target.position.x - transform.position.x) * transform.forward.z >= 0;

	public bool IsCloserThanCurrentTarget(Transform target)
	{
		return Target == null || Vector3.Distance(transform.position, target.position) < Vector3.Distance(transform.position, Target.position);
	}

	public void SetTarget(Transform target)
	{
		Target = target;
		Behaviour.OnTargetAcquired();
	}

	public void RemoveTarget()
	{
		bool hadTarget = Target != null;
		Target = null;
		State = AttackerState.Idle;
		if (hadTarget)
		{
			Behaviour.OnTargetLost();
		}
	}

	public void StartAttack()
	{
		State = AttackerState.Attacking;
		nextAttackTime = Time.time + AttackFrequency;
		Behaviour.OnAttackStart();
		Behaviour.OnAttack();
	}

	/// <summary>Back to aiming once a swing is over.</summary>
	public void Aim()
	{
		State = AttackerState.Aiming;
	}

	/// <summary>Ends the attack and lets the next one start at once.</summary>
	public void ResetAttack()
	{
		State = AttackerState.Idle;
		nextAttackTime = 0;
	}

	/// <summary>
	/// Damages the target; when hitting multiple targets, the nearest other enemies within DamageRange
	/// too, up to MaxTargets in all, each next one's damage times NextTargetsDamageMultiplier.
	/// </summary>
	public void AttackHit()
	{
		if (!HasTarget())
		{
			return;
		}
		ApplyDamage(Target, Damage);
		if (HitMultipleTargets)
		{
			float damage = Damage;
			Vector3 origin = AttackOrigin.position;
			Tag enemies = Behaviour.EnemyTag;
			Health[] others = FindObjectsOfType<Health>()
				.Where(other => other.transform != Target && !other.IsDead && other.gameObject.HasAnyTags(enemies))
				.Select(other => (other, distance: Vector3.Distance(origin, other.transform.position)))
				.Where(near => near.distance <= DamageRange)
				.OrderBy(near => near.distance)
				.Take(MaxTargets - 1)
				.Select(near => near.other)
				.ToArray();
			foreach (Health other in others)
			{
				damage *= NextTargetsDamageMultiplier;
				ApplyDamage(other.transform, damage);
			}
		}
	}

	public void ApplyDamage(Transform target, float damage)
	{
		target.GetComponent<Health>()?.Damage(damage, transform, DamageType);
	}

	private void Update()
	{
		if (State != AttackerState.Attacking && HasTarget() && Time.time >= nextAttackTime && IsInAttackRange(Target))
		{
			StartAttack();
		}
	}
}
