/*
 * Defines editor-tunable settings for a human character and restores the character to defaults on
 * despawn. Most settings are properties with no storage of their own; they read and write fields
 * on the inherited Health, FallDamage and Attacker components, on VisionCone or on Patroller. On
 * despawn, the character is first removed from the end-game kill condition and then reset through
 * the nested ResetHumanBehaviour. That reset restores the inherited character state, then stops
 * timers and coroutines, clears human-specific flags and references, and turns senses, selection
 * and components back on.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TileSystem;
using UnityEngine;
using PoolSystem;

public partial class HumanBehaviour : CharacterBehaviour
{
	/// <summary>
	/// Save only records the inherited character state, so human-specific fields are not captured;
	/// Reset sets them to fixed defaults instead of restoring saved values.
	/// </summary>
	protected class ResetHumanBehaviour : ResetCharacterBehaviour, IResetComponent<HumanBehaviour>
	{
		public void Save(HumanBehaviour component)
		{
			base.Save(component);
		}

		public void Reset(HumanBehaviour component)
		{
			// Inherited state is restored first, then the human-specific state is overwritten, so
			// the values below are what the instance ends with.
			base.Reset(component);
			component.StopAllCoroutines();
			component.StopMovingAttack();
			component.VisionCone.ResetDeviatonAngle();
			component.VisionCone.ResetDirection();
			// Cleared together with the vision cone's own deviation reset, so the stored previous
			// angle matches the cone.
			component.previousDeviationAngle = 0f;
			component.StopAimTweens();
			component.InvertRiseDirection = false;
			component.SetScaredOnAlert = false;
			component.WasMoving = false;
			component.IsGrabbed = false;
			component.cornered = false;
			component.RandomFlipSeed = 0;
			component.StopAllTimers();
			component.FleeChangeDirection.Stop();
			// Dropping these references keeps a reused instance from reacting to a danger or alert
			// from its previous life.
			component.previousDanger = null;
			component.alertPosition = null;
			component.alerter = null;
			// Everything that may have been switched off during play is switched back on
			// unconditionally.
			component.EnableSenses(true);
			component.EnableSelection(true);
			component.AlertReporter.IsActive = true;
			component.Capsule.enabled = true;
			component.enabled = true;
			component.HumanAnimation.SetActive(true);
			component.IsVip = false;
			// The VIP flag and the Vip tag are cleared together so that they stay consistent.
			component.Tags.RemoveTags(Tag.Vip);
			component.lastDamages = null;
		}
	}

	[SerializeInEditor("Is Invincible?", true, false, false)]
	public bool IsInvincible { get; private set; }

	[SerializeInEditor(null, true, false, false)]
	public float AlertRelayRadius = 4f;

	[SerializeInEditor("Rise On Death", true, false, false)]
	public bool RiseOnDeath = true;

	/// <summary>
	/// The setter writes MaxHp before Hp, so setting 50 gives a full 50 of 50. The getter returns
	/// current Hp, not MaxHp, so after 20 damage it reads 30.
	/// </summary>
	[SerializeInEditor("Health", true, false, false)]
	public float HealthValue
	{
		get
		{
			return base.Health.Hp;
		}
		set
		{
			base.Health.MaxHp = value;
			base.Health.Hp = value;
		}
	}

	[SerializeInEditor("Maximum Fall Height", true, false, false)]
	public float MaximumFallHeight
	{
		get
		{
			return base.FallDamage.MaxFallHeight;
		}
		set
		{
			base.FallDamage.MaxFallHeight = value;
		}
	}

	[SerializeInEditor("Fall Velocity Threshold", true, false, false)]
	public float MaxVelocity
	{
		get
		{
			return base.FallDamage.DeathVelocityThreshold;
		}
		set
		{
			base.FallDamage.DeathVelocityThreshold = value;
		}
	}

	[SerializeInEditor("Attack Frequency", true, false, false)]
	public float AttackFrequency
	{
		get
		{
			return base.Attacker.AttackFrequency;
		}
		set
		{
			base.Attacker.AttackFrequency = value;
		}
	}

	[SerializeInEditor("Hit Multiple Targets", true, false, false)]
	public bool HitMulti
	{
		get
		{
			return base.Attacker.HitMultipleTargets;
		}
		set
		{
			base.Attacker.HitMultipleTargets = value;
		}
	}

	[SerializeInEditor("Max Targets", true, false, false)]
	public int MaxTargets
	{
		get
		{
			return base.Attacker.MaxTargets;
		}
		set
		{
			base.Attacker.MaxTargets = value;
		}
	}

	[SerializeInEditor(null, true, false, false)]
	public bool GrabbedOnAttacked = true;

	[SerializeInEditor(null, true, false, false)]
	public bool MoveTowardStaticTargets = true;

	[SerializeInEditor("Vison", true, false, false)]
	public float vision
	{
		get
		{
			return VisionCone.Distance;
		}
		set
		{
			VisionCone.Distance = value;
		}
	}

	[SerializeInEditor("Attack Range", true, false, false)]
	public float AttackRange
	{
		get
		{
			return base.Attacker.AttackRange;
		}
		set
		{
			base.Attacker.AttackRange = value;
		}
	}

	[SerializeInEditor("Aim Range", true, false, false)]
	public float AimRange
	{
		get
		{
			return base.Attacker.AimRange;
		}
		set
		{
			base.Attacker.AimRange = value;
		}
	}

	[SerializeInEditor("Damage", true, false, false)]
	public float Damage
	{
		get
		{
			return base.Attacker.Damage;
		}
		set
		{
			base.Attacker.Damage = value;
		}
	}

	[SerializeInEditor("Damage Type", true, false, false)]
	public DamageType DamageType
	{
		get
		{
			return base.Attacker.DamageType;
		}
		set
		{
			base.Attacker.DamageType = value;
		}
	}

	[SerializeInEditor("Damage Range", true, false, false)]
	public float DamageRange
	{
		get
		{
			return base.Attacker.DamageRange;
		}
		set
		{
			base.Attacker.DamageRange = value;
		}
	}

	[SerializeInEditor("Next Target Damage Multiplyier", true, false, false)]
	public float damagemultiply
	{
		get
		{
			return base.Attacker.NextTargetsDamageMultiplier;
		}
		set
		{
			base.Attacker.NextTargetsDamageMultiplier = value;
		}
	}

	[SerializeInEditor("Voice", true, false, false)]
	public Voice voice
	{
		get
		{
			return this.Patroller.Voice;
		}
		set
		{
			this.Patroller.Voice = value;
		}
	}

	public void StopAllTimers()
	{
		// Stops every timer on the character and also clears fleeingExplosion, which is a flag
		// rather than a timer.
		this.AlertedTimer.Stop();
		this.AlertRelayTimer.Stop();
        this.IgnoreHumanAlertTimer.Stop();
        this.fleeingExplosion = false;
        this.FleeingTimer.Stop();
		this.ScaredTimer.Stop();
		this.FlipTimer.Stop();
        this.ScreamedTimer.Stop();
        this.TargetLostTimer.Stop();
	}


	private void OnDespawned()
	{
		// The character is removed from the kill condition before its state is reset.
		ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Remove(this);
		this.Reset<ResetHumanBehaviour, HumanBehaviour>(this);
    }

	public override IResetComponent<BaseComponent> Save()
	{
		// A fresh snapshot is built on each call, and it only holds what the base Save records.
		ResetHumanBehaviour reset = new ResetHumanBehaviour();
		reset.Save(this);
		return reset;
	}

    [SerializeInEditor("ADN Gain", true, false, false)]
	public int AdnGainOnDeath = GameConf.AdnGain;
}
