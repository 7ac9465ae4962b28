/*
 * Covers TankBehaviour, the form taken by a zombie built with tank: true once it gets the Tank
 * mutation or the Tank start mutation; tests reach it through Character.Behaviour. OnStuck either
 * makes the tank hit itself before a destructible tile or turns it round. The runner mutation
 * becomes a dash with a DashBreaker box, ending by time, slide and landing, or a wall. Scream,
 * spit, jump, sacrifice and boomer use tank-specific assets, and despawning clears the tank's
 * mutation, trigger and breaker.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Level;

public class TankTests
{
	[Fact]
	public void The_tank_mutation_makes_the_tank_form_the_behaviour_and_a_static_tank_wakes_with_senses_on()
	{
		ZombieBehaviour zombie = Scene.Zombie(0, tank: true), plain = Scene.Zombie(0);
		zombie.Mutate(Scene.Tank);
		plain.Mutate(Scene.Tank);
		// Mutating a tank-capable zombie and placing one through Level.Tank must give the same
		// setup.
		foreach (TankBehaviour tank in new[] { (TankBehaviour)zombie.Character.Behaviour, Tank(0) })
		{
			Assert.Same(Scene.Tank, tank.TankMutation);
			Assert.Equal(tank.Attacker.AttackRange, tank.DefaultAttackRange);
			Assert.NotNull(tank.AttackTrigger);
		}
		// A zombie made without tank: true keeps itself as its behaviour even after the Tank
		// mutation.
		Assert.Same(plain, plain.Character.Behaviour);

		TankBehaviour sleeping = (TankBehaviour)Scene.Zombie(0, Values(("Static", true), ("Start Mutation", StartMutation.Tank)), tank: true).Character.Behaviour;
		// Sight wakes a static tank fully: unlike a plain static zombie woken by sight, it ends up
		// not frozen, with senses on.
		Scene.Enter(sleeping.Vision, Scene.Human(1));
		Assert.False(sleeping.IsStatic || sleeping.Frozen);
		Assert.True(sleeping.SensesEnabled);
	}

	[Fact]
	public void Stuck_before_a_destructible_tile_the_tank_hits_itself_firing_its_trigger_and_walks_on()
	{
		TankBehaviour tank = Tank(100);
		// A destructible wall at 101 stands just ahead of the tank at 100, with a sleeper behind
		// it at 103.
		Scene.Wall(101, 2, destructible: true);
		ZombieBehaviour behindTheWall = Sleeper(103);
		// OnStuck makes the tank its own target, so it stands attacking itself.
		tank.OnStuck();
		Assert.Same(tank.transform, tank.Attacker.Target);
		Assert.Equal((AttackerState.Attacking, MoveableState.Stand), (tank.Attacker.State, tank.Mover.State));
		// The signal and receivers are set so the test can see the hit reach the sleeper behind
		// the wall.
		tank.AttackTrigger.Signal = "WakeUp";
		tank.AttackTrigger.Receivers = new[] { behindTheWall.gameObject };
		float hp = tank.Health.Hp;
		tank.OnAttackHit();
		// A self-hit costs a tenth of the attack damage: with a Damage of 10, hp drops by 1.
		Assert.Equal(hp - tank.Attacker.Damage * 0.1f, tank.Health.Hp);
		Assert.False(behindTheWall.IsStatic);
		// OnAttackStop drops the self-target and sets the tank walking on.
		tank.OnAttackStop();
		Assert.Null(tank.Attacker.Target);
		Assert.Equal((MoveableState.Moving, MoveSpeed.Walk), (tank.Mover.State, tank.Mover.CurrentSpeed));
	}

	[Fact]
	public void Stuck_before_a_plain_wall_or_nothing_the_tank_turns_round()
	{
		TankBehaviour walled = Tank(200), free = Tank(210);
		// A non-destructible wall and, for free, no wall at all both make OnStuck turn the tank to
		// Left at Walk with no target.
		Scene.Wall(201, 0, destructible: false);
		walled.OnStuck();
		free.OnStuck();
		foreach (TankBehaviour tank in new[] { walled, free })
		{
			Assert.Null(tank.Attacker.Target);
			Assert.Equal((Left, MoveSpeed.Walk), (tank.Mover.Orientation, tank.Mover.CurrentSpeed));
		}
	}

	[Fact]
	public void A_dash_sprints_with_a_breaker_and_ends_in_the_stop_animation_on_the_ground_or_walking_in_the_air()
	{
		TankBehaviour grounded = Tank(0), airborne = Tank(0);
		// For a tank, the runner mutation switches senses off, sets the default speed to Sprint
		// and plays DashStart before StartDash is called.
		grounded.Mutate(Scene.Runner);
		airborne.Mutate(Scene.Runner);
		Assert.Equal((false, MoveSpeed.Sprint, "DashStart"), (grounded.SensesEnabled, grounded.DefaultSpeed, grounded.ZombieAnimation.Playing));
		grounded.StartDash();
		airborne.StartDash();
		BoxDetection breaker = Spawned(grounded, "DashBreaker").Single().GetComponent<BoxDetection>();
		// The breaker box is offset 2.25 ahead and 2.9 up, with a size of 0.7 × 1.5.
		Assert.Equal((new Vector3(2.25f, 2.9f), new Vector2(0.7f, 1.5f)), (breaker.Offset, breaker.Size));
		Assert.Equal((MoveableState.Moving, MoveSpeed.Sprint), (grounded.Mover.State, grounded.Mover.CurrentSpeed));
		// The airborne tank ends its dash with no DashStop: its default speed goes back to Walk,
		// the effect to None and the breaker is hidden.
		airborne.Mover.Fall();
		// DashDuration plus 0.05 s reaches the end of the dash.
		Scene.Frames(Scene.Tank.DashDuration + 0.05f, grounded, airborne);
		Assert.Equal("DashStop", grounded.ZombieAnimation.Playing);
		Assert.Equal((MoveSpeed.Walk, MutationType.None), (airborne.DefaultSpeed, airborne.Mutation.EffectType));
		Assert.DoesNotContain(Spawned(airborne, "DashBreaker"), b => b.activeSelf);
	}

	[Fact]
	public void A_dash_slides_to_a_stop_ends_on_landing_and_a_wall_knocks_it_back_in_the_air_or_stops_it()
	{
		TankBehaviour sliding = Tank(0), flying = Tank(0), ramming = Tank(0.4f);
		foreach (TankBehaviour tank in new[] { sliding, flying, ramming })
		{
			tank.Mutate(Scene.Runner);
			tank.StartDash();
		}
		// DashSlide brings the tank to speed 0 within 1.5 s, and the landing that follows ends the
		// effect.
		sliding.DashSlide();
		Scene.Frames(1.5f, sliding);
		Assert.Equal((0, MoveSpeed.None), (sliding.Mover.Speed, sliding.Mover.CurrentSpeed));
		Land(sliding, 1);
		Assert.Equal(MutationType.None, sliding.Mutation.EffectType);

		flying.Mover.Fall();
		// In the air, a wall hit sets the velocity to the given normal, (−1, 0), and keeps the
		// tank falling.
		flying.OnHitWall(new Vector2(-1, 0));
		Assert.Equal((new Vector2(-1, 0), MoveableState.Falling), (flying.Body.velocity, flying.Mover.State));
		ramming.OnHitWall(new Vector2(-1, 0));
		// On the ground, the hit stops the tank with DashHitWall: placed at 0.4, it reads x = 0
		// afterwards.
		Assert.Equal((0f, MoveableState.Stand, "DashHitWall"), (ramming.transform.position.x, ramming.Mover.State, ramming.ZombieAnimation.Playing));
	}

	[Fact]
	public void A_tank_sprinting_by_default_has_a_breaker_while_it_sprints()
	{
		TankBehaviour tank = Tank(0);
		// Sprinting by default, without the runner mutation, also brings up an active breaker
		// after a frame. Stopping and running one more frame hides it.
		tank.Mover.DefaultSpeed = MoveSpeed.Sprint;
		tank.Mover.Move(MoveSpeed.None);
		Scene.Frames(0.02f, tank);
		GameObject breaker = Spawned(tank, "DashBreaker").Single(b => b.activeSelf);
		Assert.True(tank.TankCantRun);
		tank.Mover.Stop();
		Scene.Frames(0.02f, tank);
		Assert.False(breaker.activeSelf);
	}

	[Fact]
	public void The_tank_screams_jumps_spits_sacrifices_and_explodes_with_its_own_assets()
	{
		TankBehaviour tank = Tank(60), jumper = Tank(0), martyr = Tank(0), boomer = Tank(0);
		tank.Mover.Orientation = Left;
		tank.TankScream();
		BoxDetection scream = Spawned(tank, "TankScream").Single().GetComponent<BoxDetection>();
		// Facing Left, the scream box is offset −2.5 and anchored on the Vision transform.
		Assert.Equal((new Vector3(-2.5f, 0), Scene.Tank.TankScreamSize, tank.Vision.transform), (scream.Offset, scream.Size, scream.Origin));
		tank.Mutate(Scene.Spit);
		Object.FindObjectsOfType<SpitMenu>().Single(m => m.Zombie == tank).OnConfirm();
		tank.OnSpit();
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.gameObject.name == "TankSpit" && t.position == tank.transform.position);
		jumper.Mutate(Scene.Jump);
		// OnStep under the jump mutation spawns TankJumpExplosion.
		jumper.OnStep();
		Assert.Single(Spawned(jumper, "TankJumpExplosion"));

		int dna = Dna;
		martyr.Mutate(Scene.Sacrifice);
		martyr.Health.Kill(martyr.transform, DamageType.Sacrifice);
		// A sacrificed tank credits the tank asset's DnaGain.
		Assert.Equal(dna + Scene.Tank.DnaGain, Dna);

		HumanBehaviour human = Scene.Human(1);
		boomer.Mutate(Scene.Boomer);
		Assert.Single(Spawned(boomer, "TankExplosion"));
		// The fuse freezes the tank and a frozen tank ignores damage: the kill is reached once it is unfrozen.
		boomer.Unfreeze();
		// Once unfrozen, 1 damage from the human kills the boomer tank and records the human's
		// attacker as its assailant.
		human.Attacker.ApplyDamage(boomer.transform, 1);
		Assert.True(boomer.Health.IsDead);
		Assert.Same(human.Attacker, boomer.Assailant);
	}

	[Fact]
	public void Despawned_a_tank_drops_its_mutation_slide_breaker_and_attack_trigger()
	{
		TankBehaviour tank = Tank(0);
		tank.Mutate(Scene.Runner);
		tank.StartDash();
		// Dashing and then sliding leaves Decelerating set and a breaker up, so the despawn has
		// all of them to clear.
		tank.DashSlide();
		GameObject breaker = Spawned(tank, "DashBreaker").Single(), trigger = tank.AttackTrigger.gameObject;
		// Despawn nulls TankMutation and AttackTrigger and hides the breaker and trigger objects
		// saved beforehand.
		Pool.Despawn(tank.transform);
		Assert.Null(tank.TankMutation);
		Assert.Null(tank.AttackTrigger);
		Assert.False(tank.Decelerating || breaker.activeSelf || trigger.activeSelf);
	}
}
