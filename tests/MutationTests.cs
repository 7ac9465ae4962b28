/*
 * Drives each zombie mutation through ZombieBehaviour.Mutate with the assets Scene exposes. It
 * reaches each phase either by advancing time with Scene.Frames or by calling the animation-event
 * methods (OnExplode, OnJump, OnStep, OnSpit, StopSpit) directly. Several tests save the zombie's
 * attack range, fall threshold or speed before mutating, because an ending effect is expected to
 * restore them and set Mutation.EffectType back to None. The last test shows that only one effect
 * runs at a time and that ApplyMutationFromBlocker applies an effect without its start events.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

public class MutationTests
{
	[Fact]
	public void A_runner_sprints_with_the_runner_range_then_slows_to_a_walk_or_stops_at_once_in_the_air()
	{
		ZombieBehaviour runner = Scene.Zombie(0), airborne = Scene.Zombie(0);
		// The defaults are saved before Mutate, because the runner replaces the attack range and
		// the end of the effect must bring it back.
		float range = runner.Attacker.AttackRange, threshold = runner.FallDamage.DeathVelocityThreshold;
		runner.Mutate(Scene.Runner);
		airborne.Mutate(Scene.Runner);
		Assert.Equal((MoveSpeed.Sprint, Scene.Runner.AttackRange), (runner.Mover.CurrentSpeed, runner.Attacker.AttackRange));
		// CanStartRunning is false straight after mutating and only turns true once 1.05 s of
		// frames have passed.
		Assert.False(runner.CanStartRunning());
		Scene.Frames(1.05f, runner, airborne);
		Assert.True(runner.CanStartRunning());
		// Falling ends the airborne runner's effect outright, with no deceleration: its range and
		// threshold are already the defaults by the next check.
		airborne.Mover.Fall();
		// Worked time: 1.05 + (Duration − 0.95) = Duration + 0.1 s, just past the effect's end.
		Scene.Frames(Scene.Runner.Duration - 0.95f, runner, airborne);
		Assert.Equal((MutationType.None, range, threshold), (airborne.Mutation.EffectType, airborne.Attacker.AttackRange, airborne.FallDamage.DeathVelocityThreshold));
		Assert.True(runner.Decelerating);
		// The grounded runner decelerates instead and plays RunnerStop, and its attack range is
		// already back to the default.
		Assert.Equal(("RunnerStop", range), (runner.ZombieAnimation.Playing, runner.Attacker.AttackRange));
		// A further 1.1 s finishes the slowdown at Walk and clears the effect.
		Scene.Frames(1.1f, runner);
		Assert.Equal((MoveSpeed.Walk, MutationType.None, threshold), (runner.Mover.CurrentSpeed, runner.Mutation.EffectType, runner.FallDamage.DeathVelocityThreshold));
		// OnAttackStop after the effect has ended must not put the runner back to Sprint.
		runner.OnAttackStop();
		Assert.Equal(MoveSpeed.Walk, runner.Mover.CurrentSpeed);
	}

	[Fact]
	public void A_runner_lunges_at_a_human_further_than_its_default_attack_range()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		zombie.Mutate(Scene.Runner);
		// The human is 2 units off, beyond the default range. One frame starts a sprint attack,
		// and the next frame must carry the zombie more than 0.2 units forward.
		Scene.Enter(zombie.Vision, Scene.Human(2));
		Scene.Frames(0.02f, zombie);
		Assert.True(zombie.SprintAttack);
		float x = zombie.transform.position.x;
		Scene.Frames(0.02f, zombie);
		Assert.True(zombie.transform.position.x > x + 0.2f);
	}

	[Fact]
	public void A_boomer_fuses_frozen_and_invincible_behind_a_warning_then_explodes()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		zombie.Mutate(Scene.Boomer);
		Assert.True(zombie.Frozen && zombie.Exploding && zombie.Health.Invincible);
		Assert.False(zombie.Selectable || zombie.SensesEnabled);
		SphereDetection warning = Spawned(zombie, "AlertExplosion").Single().GetComponent<SphereDetection>();
		// The warning's radius is the asset's damage radius plus 1, so a damage radius of 3 gives
		// a warning of 4.
		Assert.Equal(Scene.Boomer.Explosion.DamageRadius + 1, warning.Radius);
		Assert.Single(Spawned(zombie, "Explosion"));
		// OnExplode is the animation event; after it the capsule is off and the warning is hidden.
		zombie.OnExplode();
		Assert.False(zombie.Capsule.enabled || warning.gameObject.activeSelf);
	}

	[Fact]
	public void A_screamer_screams_frozen_for_the_scream_duration_then_walks_again()
	{
		ZombieBehaviour zombie = Scene.Zombie(20);
		zombie.Mutate(Scene.Screamer);
		ScreamAsset scream = Scene.Screamer.Scream;
		// The Scream object sits at the zombie's position plus the asset's OriginOffset, while
		// ScreamEffect sits on the position itself.
		Assert.Equal(zombie.transform.position + scream.OriginOffset, Spawned(zombie, "Scream").Single().transform.position);
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "ScreamEffect" && t.position == zombie.transform.position);
		Assert.Equal((true, MoveableState.Stand), (zombie.Frozen, zombie.Mover.State));
		ZombieBehaviour hurt = Sleeper(40);
		hurt.Mutate(Scene.Screamer);
		// The damage wakes the static screamer, which then also ends Idle and walking once the
		// scream time passes.
		hurt.Health.Damage(1, Scene.Human(37).transform, DamageType.Melee);
		// 0.05 s past ScreamDuration is enough for both zombies to come out of the scream.
		Scene.Frames(scream.ScreamDuration + 0.05f, zombie, hurt);
		Assert.Equal((false, MoveSpeed.Walk, MutationType.None), (zombie.Frozen, zombie.Mover.CurrentSpeed, zombie.Mutation.EffectType));
		Assert.Equal((BehaviourState.Idle, MoveSpeed.Walk), (hurt.State, hurt.Mover.CurrentSpeed));
	}

	[Fact]
	public void A_sacrifice_gives_its_dna_when_it_kills_the_zombie_and_other_damage_interrupts_it()
	{
		ZombieBehaviour zombie = Scene.Zombie(0), sleeper = Sleeper();
		HumanBehaviour human = Scene.Human(0.5f);
		// The target is set before mutating so the assertion can show that the sacrifice clears
		// it.
		zombie.Attacker.SetTarget(human.transform);
		int dna = Dna;
		zombie.Mutate(Scene.Sacrifice);
		Assert.Equal((true, false, null), (zombie.Frozen, zombie.Selectable, zombie.Attacker.Target));
		// A Sacrifice-type kill credits the asset's DnaGain. Dna is read beforehand because the
		// MutationSelector keeps its total between tests.
		zombie.Health.Kill(zombie.transform, DamageType.Sacrifice);
		Assert.Equal(dna + Scene.Sacrifice.DnaGain, Dna);

		// A sacrificing zombie is frozen and so deaf to damage, unless static: damage wakes a static one.
		sleeper.Mutate(Scene.Sacrifice);
		sleeper.Health.Damage(1, human.transform, DamageType.Melee);
		Assert.Equal(MutationType.None, sleeper.Mutation.EffectType);
		Assert.True(sleeper.SensesEnabled && sleeper.Selectable);
		// The damage has already ended the sleeper's effect, so this kill adds no DNA and the
		// total stays at one gain.
		sleeper.Health.Kill(sleeper.transform, DamageType.Sacrifice);
		Assert.Equal(dna + Scene.Sacrifice.DnaGain, Dna);
	}

	[Fact]
	public void A_jump_stops_the_zombie_launches_it_mirrored_when_facing_left_and_ends_on_a_step_or_landing()
	{
		ZombieBehaviour zombie = Scene.Zombie(0), stepper = Scene.Zombie(0);
		// Facing Left mirrors the launch: a start velocity of (3, 5) would become (−3, 5).
		zombie.Mover.Orientation = Left;
		zombie.Mutate(Scene.Jump);
		stepper.Mutate(Scene.Jump);
		Assert.Equal((true, MoveableState.Stand), (zombie.Frozen, zombie.Mover.State));
		// OnJump is the launching event: before it the zombie is frozen and standing, after it
		// jumping and unfrozen.
		zombie.OnJump();
		Vector2 velocity = Scene.Jump.StartVelocity;
		Assert.Equal((new Vector2(-velocity.x, velocity.y), MoveableState.Jumping, false), (zombie.Body.velocity, zombie.Mover.State, zombie.Frozen));
		// The jump ends either way: on a landing at velocity 3, or on OnStep for stepper, which
		// never launched.
		Land(zombie, 3);
		stepper.OnStep();
		Assert.Equal((MutationType.None, MutationType.None), (zombie.Mutation.EffectType, stepper.Mutation.EffectType));
	}

	[Fact]
	public void The_spit_menu_opens_for_the_zombie_and_its_confirm_makes_it_spit_then_turn_back_and_walk()
	{
		ZombieBehaviour zombie = Scene.Zombie(40);
		zombie.Mover.Orientation = Left;
		zombie.Mutate(Scene.Spit);
		// Mutate opens a SpitMenu bound to this zombie; Single picks it out from every menu in the
		// scene.
		SpitMenu menu = Object.FindObjectsOfType<SpitMenu>().Single(m => m.Zombie == zombie);
		Assert.Equal((true, Left), (zombie.Frozen, zombie.Mover.Orientation));
		menu.OnConfirm();
		Assert.False(menu.gameObject.activeSelf);
		// The facing changes between the mutation and the spit. The spit follows the current
		// facing, forward, and StopSpit then restores Left, the facing at the mutation.
		zombie.Mover.Orientation = Vector3.forward;
		zombie.OnSpit();
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "Spit" && t.position == zombie.transform.position && t.forward == Vector3.forward);
		zombie.StopSpit();
		Assert.Equal((Left, MoveSpeed.Walk, false), (zombie.Mover.Orientation, zombie.Mover.CurrentSpeed, zombie.Frozen));
		Assert.Equal(MutationType.None, zombie.Mutation.EffectType);
		// Walking again ends the series of spits: the next one comes back to its own facing.
		zombie.Mover.Orientation = Vector3.forward;
		zombie.Mutate(Scene.Spit);
		zombie.StopSpit();
		Assert.Equal(Vector3.forward, zombie.Mover.Orientation);
	}

	[Fact]
	public void One_effect_runs_at_a_time_cancelling_ends_it_and_a_blocker_applies_one_without_start_events()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		zombie.Mutate(Scene.Runner);
		// While Run is active, CanUseMutation refuses Jump and Mutate leaves the running effect in
		// place.
		Assert.False(zombie.Mutation.CanUseMutation(Scene.Jump));
		zombie.Mutate(Scene.Jump);
		Assert.Equal(MutationType.Run, zombie.Mutation.EffectType);
		// Cancelling clears the effect, which is what lets the runner be applied again below.
		zombie.CancelMutationEffect();
		Assert.Equal(MutationType.None, zombie.Mutation.EffectType);

		// Climbing, with no mutation events to set it walking first, the jump turns it round.
		zombie.Mutate(Scene.Runner);
		zombie.Mover.Climb();
		zombie.ApplyMutationFromBlocker(Scene.Jump);
		// Here Jump replaces Run, although Mutate refused the same swap above.
		Assert.Equal((MutationType.Jump, Left, MoveableState.Stand), (zombie.Mutation.EffectType, zombie.Mover.Orientation, zombie.Mover.State));
	}
}
