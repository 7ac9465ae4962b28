using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A damage report: "Attacker" (the attacker's transform) and "DamageType".</summary>
public class Parameters : Dictionary<string, object>
{
	public T GetValue<T>(string key)
	{
		return (T)this[key];
	}
}

/// <summary>
/// A character's hit points. Damage lowers them (not while invincible) and is reported to the character's
/// form; at 0, or on Kill (invincible or not), the character dies.
/// </summary>
public class Health : MonoBehaviour
{
	public float MaxHp = 100;
	public float Hp = 100;

	public bool IsDead { get; private set; }
	public bool Invincible { get; private set; }
	private CharacterBehaviour Behaviour => GetComponent<Character>().Behaviour;

	public void SetInvincible(bool invincible)
	{
		Invincible = invincible;
	}

	public void Damage(float damage, Transform attacker, DamageType damageType)
	{
		if (IsDead)
		{
			return;
		}
		if (!Invincible)
		{
			Hp = Math.Max(0, Hp - damage);
		}
		Parameters report = Report(attacker, damageType);
		Behaviour.OnDamage(report);
		if (Hp <= 0 && !IsDead)
		{
			Die(report);
		}
	}

	public void Kill(Transform killer, DamageType damageType)
	{
		if (!IsDead)
		{
			Hp = 0;
			Die(Report(killer, damageType));
		}
	}

	private void Die(Parameters report)
	{
		IsDead = true;
		Behaviour.OnDie(report);
	}

	private static Parameters Report(Transform attacker, DamageType damageType)
	{
		return new Parameters { ["Attacker"] = attacker, ["DamageType"] = damageType };
	}
}
