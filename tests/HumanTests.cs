/*
 * Checks that editor values, given as a label-to-value dictionary, reach a human's health, fall
 * damage, attacker, vision, patroller and invincibility. It also checks that StopAllTimers clears
 * every timer and the explosion-flight flag, and that despawning through the pool takes a human
 * out of the kill condition and puts its defaults back. The last test shows that a grabbing zombie
 * holds a human only when that human's GrabbedOnAttacked setting allows it.
 */
using UnityEngine;
using Xunit;
using static Level;

public class HumanTests
{
	[Fact]
	public void The_editor_settings_land_on_the_human_s_parts_and_its_attacker_hits_several_targets_with_them()
	{
		Voice voice = new Voice();
		// The labels are dictionary keys, not members, so they must match the editor labels
		// exactly, odd spellings included.
		HumanBehaviour human = Scene.Human(400, Values(("Health", 50f), ("Maximum Fall Height", 3f), ("Fall Velocity Threshold", 9f),
			("Attack Frequency", 0.5f), ("Hit Multiple Targets", true), ("Max Targets", 2), ("Attack Range", 2f), ("Aim Range", 8f),
			("Damage", 10f), ("Damage Type", DamageType.Shotgun), ("Damage Range", 3f), ("Next Target Damage Multiplyier", 0.5f),
			("Vison", 7f), ("Voice", voice), ("Is Invincible?", true)));
		Assert.Equal((50f, 50f, 3f, 9f), (human.Health.Hp, human.Health.MaxHp, human.FallDamage.MaxFallHeight, human.FallDamage.DeathVelocityThreshold));
		Attacker attacker = human.Attacker;
		Assert.Equal((0.5f, 2f, 8f, DamageType.Shotgun), (attacker.AttackFrequency, attacker.AttackRange, attacker.AimRange, attacker.DamageType));
		// AdnGainOnDeath is not among the values, so it is expected to keep the GameConf default.
		Assert.Equal((7f, voice, GameConf.AdnGain, true), (human.VisionCone.Distance, human.Patroller.Voice, human.AdnGainOnDeath, human.Health.Invincible));

		ZombieBehaviour target = Scene.Zombie(401), next = Scene.Zombie(402), third = Scene.Zombie(402.5f), far = Scene.Zombie(410);
		attacker.SetTarget(target.transform);
		// AttackHit is called directly, so the damage lands without any frames running.
		attacker.AttackHit();
		// Worked numbers, with zombies starting at 100. The target takes the full 10 and drops to
		// 90. next is 1 unit past it, inside Damage Range 3, so it takes 10 × 0.5 = 5 and drops to
		// 95. third is also in range but stays at 100 because Max Targets 2 is used up. far is 9
		// units off, out of range, and stays at 100.
		Assert.Equal((90f, 95f, 100f, 100f), (target.Health.Hp, next.Health.Hp, third.Health.Hp, far.Health.Hp));
	}

	[Fact]
	public void Stopping_all_timers_stops_every_timer_and_the_explosion_flight()
	{
		HumanBehaviour human = Scene.Human(0);
		human.AlertedTimer.Start(1);
		human.AlertRelayTimer.Start(1);
		human.IgnoreHumanAlertTimer.Start(1);
		human.FleeingTimer.Start(1);
		human.ScaredTimer.Start(1);
		human.FlipTimer.Start(1);
		human.ScreamedTimer.Start(1);
		human.TargetLostTimer.Start(1);
		// fleeingExplosion is a plain field, not a timer, yet StopAllTimers is expected to clear
		// it too.
		human.fleeingExplosion = true;
		human.StopAllTimers();
		Assert.False(human.AlertedTimer.Started || human.AlertRelayTimer.Started || human.IgnoreHumanAlertTimer.Started || human.FleeingTimer.Started);
		Assert.False(human.ScaredTimer.Started || human.FlipTimer.Started || human.ScreamedTimer.Started || human.TargetLostTimer.Started);
		Assert.False(human.fleeingExplosion);
	}

	[Fact]
	public void Despawned_a_human_leaves_the_humans_to_kill_and_comes_back_fresh()
	{
		HumanBehaviour human = Scene.Human(0);
		// The human joins the kill condition when it is created, which is what gives the later
		// DoesNotContain its meaning.
		KillHumanCondition humans = ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition;
		Assert.Contains(human, humans.Humans);
		// Each flag, tag, timer and setting changed from here on is one the despawn is expected to
		// reset.
		human.IsVip = human.IsGrabbed = human.cornered = human.WasMoving = true;
		human.Tags.AddTags(Tag.Vip);
		human.FleeChangeDirection.Start(1);
		human.alertPosition = Vector3.up;
		human.VisionCone.DeviationAngle = 30;
		human.EnableSenses(false);
		human.EnableSelection(false);
		human.AlertReporter.IsActive = human.Capsule.enabled = human.enabled = false;
		human.HumanAnimation.SetActive(false);
		Pool.Despawn(human.transform);
		Assert.DoesNotContain(human, humans.Humans);
		Assert.False(human.IsVip || human.IsGrabbed || human.cornered || human.WasMoving || human.FleeChangeDirection.Started);
		Assert.False(human.gameObject.HasAnyTags(Tag.Vip) || human.alertPosition.HasValue);
		Assert.Equal(0, human.VisionCone.DeviationAngle);
		Assert.True(human.SensesEnabled && human.Selectable && human.AlertReporter.IsActive && human.Capsule.enabled && human.enabled);
		Assert.True(human.HumanAnimation.gameObject.activeSelf);
	}

	[Fact]
	public void A_zombie_that_grabs_holds_a_human_only_when_it_is_grabbed_on_attack()
	{
		ZombieBehaviour grabber = Scene.Zombie(0), other = Scene.Zombie(10);
		// Both zombies grab on attack, so the only difference between the cases is free's
		// GrabbedOnAttacked, set to false.
		grabber.GrabTargetOnAttack = other.GrabTargetOnAttack = true;
		HumanBehaviour held = Scene.Human(0.5f), free = Scene.Human(10.5f, Values(("GrabbedOnAttacked", false)));
		held.Mover.Move(MoveSpeed.Walk);
		free.Mover.Move(MoveSpeed.Walk);
		Scene.Enter(grabber.Vision, held);
		Scene.Enter(other.Vision, free);
		// One 0.02 s frame is enough for each zombie to attack the human 0.5 units away: the held
		// human stands while the free one keeps walking.
		Scene.Frames(0.02f, grabber, other);
		Assert.Equal((true, MoveableState.Stand), (held.IsGrabbed, held.Mover.State));
		Assert.Equal((false, MoveableState.Moving), (free.IsGrabbed, free.Mover.State));
	}
}
