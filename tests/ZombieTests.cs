/*
 * Checks ZombieBehaviour against the shared end-game zombie counts and sound manager. A placed
 * zombie walks and counts as remaining. A static one is counted apart, unselectable and moved to
 * another layer until sight, its static trigger or damage wakes it. Further tests cover targeting,
 * attacking, staggering by damage type, getting stuck, stepping over walls, wall hits, fall
 * deaths, dying, and despawning and respawning through the pool. Counts are read before and after
 * each change because the singletons keep state across tests.
 */
using UnityEngine;
using Xunit;
using static Level;

public class ZombieTests
{
	[Fact]
	public void A_placed_zombie_is_remaining_walks_and_glows()
	{
		// Glow switches on the light object and spawns its light.
		ZombieBehaviour zombie = Scene.Zombie(0, Values(("Glow", true)));
		Assert.Contains(zombie.gameObject, Zombies.Remaining);
		Assert.Equal((MoveableState.Moving, MoveSpeed.Walk), (zombie.Mover.State, zombie.Mover.CurrentSpeed));
		Assert.True(zombie.Light.gameObject.activeSelf);
		Assert.NotNull(zombie.Light.SpawnedLight);
	}

	[Fact]
	public void A_static_zombie_is_counted_apart_and_waits_unseen_for_humans()
	{
		// The count is read first and compared relative to that value, because the condition keeps
		// its count between tests.
		int statics = Zombies.StaticCount;
		ZombieBehaviour zombie = Sleeper();
		Assert.Equal(statics + 1, Zombies.StaticCount);
		Assert.DoesNotContain(zombie.gameObject, Zombies.Remaining);
		Assert.True(zombie.gameObject.HasAnyTags(Tag.StaticCharacter));
		Assert.False(zombie.Selectable);
		Assert.Equal(MoveableState.Stand, zombie.Mover.State);
		// A static zombie moves to the IgnoreCharacters layer. Its trigger mask is the Human and
		// WorldEnemy bits OR-ed together: layers 8 and 9 would give 256 | 512 = 768.
		Assert.Equal(Layer.IgnoreCharacters.ToLayer(), zombie.gameObject.layer);
		Assert.True(zombie.StaticTrigger.gameObject.activeSelf);
		Assert.Equal(1 << Layer.Human.ToLayer() | 1 << Layer.WorldEnemy.ToLayer(), (int)zombie.StaticTrigger.Layers);
	}

	[Fact]
	public void Ignoring_close_humans_leaves_its_trigger_deaf_and_a_placed_tank_is_static_in_its_tank_form()
	{
		ZombieBehaviour deaf = Scene.Zombie(0, Values(("Static", true), ("Ignore Close Humans", true)));
		// Ignore Close Humans leaves the trigger mask at 0, so nothing can enter it, and senses
		// stay off.
		Assert.Equal(0, (int)deaf.StaticTrigger.Layers);
		Assert.False(deaf.SensesEnabled);
		ZombieBehaviour zombie = Scene.Zombie(0, Values(("Static", true), ("Start Mutation", StartMutation.Tank)), tank: true);
		TankBehaviour tank = (TankBehaviour)zombie.Character.Behaviour;
		// The zombie behaviour of a static tank is disabled, and its tank form plays Static.
		Assert.False(zombie.enabled);
		Assert.True(tank.IsStatic);
		Assert.Equal("Static", tank.ZombieAnimation.Playing);
	}

	[Fact]
	public void A_static_zombie_wakes_when_it_sees_a_human_when_one_enters_its_trigger_or_when_hurt()
	{
		HumanBehaviour human = Scene.Human(1);
		// Three sleepers are woken in three different ways: by sight, by their trigger and by
		// damage.
		ZombieBehaviour seeing = Sleeper(), triggered = Sleeper(), hurt = Sleeper();
		int statics = Zombies.StaticCount;
		Scene.Enter(seeing.Vision, human);
		Scene.Enter(triggered.StaticTrigger, human);
		hurt.Health.Damage(1, human.transform, DamageType.Explosion);
		foreach (ZombieBehaviour zombie in new[] { seeing, triggered, hurt })
		{
			Assert.False(zombie.IsStatic);
			Assert.Equal(0, zombie.gameObject.layer);
			Assert.False(zombie.gameObject.HasAnyTags(Tag.StaticCharacter));
			Assert.Contains(zombie.gameObject, Zombies.Remaining);
		}
		// All three woke, so the static count falls by 3 from the value read after they were
		// created.
		Assert.Equal(statics - 3, Zombies.StaticCount);
		ZombieBehaviour unhurt = Sleeper();
		// OnDamage alone, without Health.Damage, leaves the zombie static.
		unhurt.OnDamage();
		Assert.True(unhurt.IsStatic);
		// Woken by sight, the zombie stays frozen, while the hurt one is already walking.
		Assert.True(seeing.Frozen);
		Assert.Equal(MoveSpeed.Walk, hurt.Mover.CurrentSpeed);
	}

	[Fact]
	public void After_waking_it_walks_facing_as_the_zombie_that_woke_it_when_it_follows_its_waker()
	{
		// The waker faces Left, and only the follower, with Follow Waker left at its default,
		// copies that facing.
		ZombieBehaviour waker = Scene.Zombie(0);
		waker.Mover.Orientation = Left;
		ZombieBehaviour follower = Sleeper(), loner = Scene.Zombie(0, Values(("Static", true), ("Follow Waker", false)));
		foreach (ZombieBehaviour zombie in new[] { follower, loner })
		{
			// OnWakeUp receives the waker, then AfterWakeUp starts the walk; the test calls them
			// directly, in that order.
			zombie.Character.OnWakeUp(waker.gameObject);
			zombie.AfterWakeUp();
			Assert.Equal((false, MoveableState.Moving, MoveSpeed.Walk), (zombie.Frozen, zombie.Mover.State, zombie.Mover.CurrentSpeed));
		}
		Assert.Equal(Left, follower.Mover.Orientation);
		Assert.Equal(Vector3.forward, loner.Mover.Orientation);
	}

	[Fact]
	public void A_seen_human_is_charged_at_run_out_of_range_and_targeted_at_once_in_range()
	{
		ZombieBehaviour charger = Scene.Zombie(0), biter = Scene.Zombie(0);
		// far, at 5, is out of range, so the charger runs at it. near, at 0.5, is targeted at once
		// and the biter stays Idle.
		HumanBehaviour far = Scene.Human(5), near = Scene.Human(0.5f);
		Scene.Enter(charger.Vision, far);
		Scene.Enter(biter.Vision, near);
		Assert.Equal((BehaviourState.Charging, MoveSpeed.Run), (charger.State, charger.Mover.CurrentSpeed));
		Assert.Same(far.transform, charger.Attacker.Target);
		// After a frame the charger's attacker is still Idle because the human is not in range
		// yet.
		Scene.Frames(0.02f, charger);
		Assert.Equal(AttackerState.Idle, charger.Attacker.State);
		Assert.Equal(BehaviourState.Idle, biter.State);
		Assert.Same(near.transform, biter.Attacker.Target);
	}

	[Fact]
	public void An_ignored_human_is_charged_then_dropped_a_breakable_in_range_is_targeted_and_nothing_is_seen_with_senses_off()
	{
		ZombieBehaviour charger = Scene.Zombie(0), breaker = Scene.Zombie(0), blind = Scene.Zombie(0);
		HumanBehaviour ignored = Scene.Human(5);
		// An ignored human still draws a charge but is never set as target, and after 0.4 s the
		// charger drops back to Idle at Walk.
		ignored.IgnoredByAttacker(true);
		Scene.Enter(charger.Vision, ignored);
		Assert.Equal((BehaviourState.Charging, MoveSpeed.Run, null), (charger.State, charger.Mover.CurrentSpeed, charger.Attacker.Target));
		Scene.Frames(0.4f, charger);
		Assert.Equal((BehaviourState.Idle, MoveSpeed.Walk), (charger.State, charger.Mover.CurrentSpeed));

		// A crate tagged Breakable at the zombie's own position is in range, so seeing its
		// collider targets it.
		GameObject crate = new GameObject("Crate");
		crate.transform.position = breaker.transform.position;
		crate.AddComponent<Tags>().AddTags(Tag.Breakable);
		Scene.Enter(breaker.Vision, crate.AddComponent<BoxCollider2D>());
		Assert.Same(crate.transform, breaker.Attacker.Target);

		// With senses off, a human entering vision leaves no target.
		blind.EnableSenses(false);
		Scene.Enter(blind.Vision, Scene.Human(0.5f));
		Assert.Null(blind.Attacker.Target);
	}

	[Fact]
	public void In_range_it_attacks_hits_for_its_damage_and_walks_on_once_its_target_is_dead()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		// With a Damage of 10, the first hit takes 15 hp to 5 and the second kills.
		HumanBehaviour human = Scene.Human(0.8f, Values(("Health", 15f)));
		Scene.Enter(zombie.Vision, human);
		// The human at 0.8 is in range, so one frame starts the attack and the zombie stands.
		Scene.Frames(0.02f, zombie);
		Assert.Equal((BehaviourState.Attacking, AttackerState.Attacking, MoveableState.Stand), (zombie.State, zombie.Attacker.State, zombie.Mover.State));
		zombie.OnAttackHit();
		Assert.Equal(15 - zombie.Attacker.Damage, human.Health.Hp);
		// OnAttackStop keeps a living target; once the target is dead it clears it and walks on.
		zombie.OnAttackStop();
		Assert.Same(human.transform, zombie.Attacker.Target);
		Scene.Frames(0.02f, zombie);
		zombie.OnAttackHit();
		Assert.True(human.Health.IsDead);
		zombie.OnAttackStop();
		Assert.Null(zombie.Attacker.Target);
		Assert.Equal((MoveableState.Moving, MoveSpeed.Walk), (zombie.Mover.State, zombie.Mover.CurrentSpeed));
	}

	[Fact]
	public void Melee_staggers_it_until_the_damage_timer_ends_then_it_walks_toward_its_assailant()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		HumanBehaviour human = Scene.Human(-3);
		human.Health.Hp = 200;
		human.Attacker.ApplyDamage(zombie.transform, 1);
		// ApplyDamage staggers the zombie standing as Attacked, with the human's attacker recorded
		// as assailant.
		Assert.Equal((BehaviourState.Attacked, MoveableState.Stand), (zombie.State, zombie.Mover.State));
		Assert.Same(human.Attacker, zombie.Assailant);
		// One 0.02 s frame ends the stagger: the zombie is Idle, walking Left toward the human at
		// −3, and no longer holds the assailant.
		Scene.Frames(0.02f, zombie);
		Assert.Equal((BehaviourState.Idle, MoveableState.Moving, Left), (zombie.State, zombie.Mover.State, zombie.Mover.Orientation));
		Assert.Null(zombie.Assailant);
	}

	[Fact]
	public void A_gun_does_not_stagger_a_runner_and_fire_makes_a_zombie_run()
	{
		ZombieBehaviour runner = Scene.Zombie(0), burning = Scene.Zombie(0);
		HumanBehaviour human = Scene.Human(3);
		runner.Mutate(Scene.Runner);
		// Gun damage leaves a runner Idle at Sprint instead of staggering it, while Fire sets a
		// plain zombie running.
		runner.Health.Damage(1, human.transform, DamageType.Gun);
		burning.Health.Damage(1, human.transform, DamageType.Fire);
		Assert.Equal((BehaviourState.Idle, MoveSpeed.Sprint), (runner.State, runner.Mover.CurrentSpeed));
		Assert.Equal((BehaviourState.Idle, MoveSpeed.Run), (burning.State, burning.Mover.CurrentSpeed));
	}

	[Fact]
	public void Stuck_it_turns_back_dropping_a_target_behind_it_and_it_steps_over_walls_unless_attacked()
	{
		ZombieBehaviour stuck = Scene.Zombie(0), stepper = Scene.Zombie(0), attacked = Scene.Zombie(0);
		// The target at −0.5 is behind a zombie facing forward, so OnStuck drops it as the zombie
		// turns Left.
		stuck.Attacker.SetTarget(Scene.Human(-0.5f).transform);
		stuck.OnStuck();
		Assert.Null(stuck.Attacker.Target);
		Assert.Equal((Left, MoveSpeed.Walk), (stuck.Mover.Orientation, stuck.Mover.CurrentSpeed));

		// Damage first leaves attacked unable to step: CanStepOverWall keeps it standing while
		// stepper starts Stepping.
		attacked.Health.Damage(1, Scene.Human(3).transform, DamageType.Melee);
		stepper.CanStepOverWall();
		attacked.CanStepOverWall();
		Assert.Equal(MoveableState.Stepping, stepper.Mover.State);
		Assert.Equal(MoveableState.Stand, attacked.Mover.State);
	}

	[Fact]
	public void A_wall_pushes_it_off_in_the_air_and_a_landing_kills_it_at_its_death_threshold()
	{
		ZombieBehaviour jumper = Scene.Zombie(0), faller = Scene.Zombie(0), dropper = Scene.Zombie(0);
		jumper.Mover.Jump(new Projectile2DEquation { StartVelocity = new Vector2(3, 5) });
		// A jump launched at (3, 5) that hits a wall takes the normal as its velocity and becomes
		// JumpFalling.
		jumper.OnHitWall(new Vector2(-1, 0));
		Assert.Equal((new Vector2(-1, 0), MoveableState.JumpFalling), (jumper.Body.velocity, jumper.Mover.State));
		// A jump landing at the death threshold does not kill, whereas a fall landing at the same
		// threshold does.
		Land(jumper, jumper.FallDamage.DeathVelocityThreshold);
		Assert.False(jumper.Health.IsDead);
		Assert.Equal((MoveableState.Moving, MoveSpeed.Walk), (jumper.Mover.State, jumper.Mover.CurrentSpeed));

		faller.Mover.Fall();
		Land(faller, faller.FallDamage.DeathVelocityThreshold);
		Assert.True(faller.Health.IsDead);
		dropper.Mover.Fall();
		// A fall landing at 3 leaves the zombie standing, unlike the jump landing, which walks on.
		Land(dropper, 3);
		Assert.Equal(MoveableState.Stand, dropper.Mover.State);
	}

	[Fact]
	public void Dying_takes_it_off_the_remaining_zombies_and_kills_its_end_game_target()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		// 1000 damage kills at once; the zombie must leave Remaining and mark its EndGameTarget
		// killed.
		zombie.Health.Damage(1000, Scene.Human(1).transform, DamageType.Melee);
		Assert.DoesNotContain(zombie.gameObject, Zombies.Remaining);
		Assert.True(zombie.EndGameTarget.Killed);
	}

	[Fact]
	public void Despawned_it_leaves_the_remaining_zombies_for_its_snapshot_and_spawned_it_unfreezes_into_the_ambient_sound()
	{
		ZombieBehaviour zombie = Scene.Zombie(0);
		GameSoundManager sound = ComponentSingleton<GameSoundManager>.Instance;
		SpriteRenderer sprite = zombie.AnimationController.Animator.Sprite;
		Color colour = sprite.color;
		// The tint, static state and boomer mutation give the despawn colour, layer, static,
		// exploding and invincible state to reset.
		sprite.color = new Color(1, 0, 0, 1);
		zombie.SetStatic();
		zombie.Mutate(Scene.Boomer);
		Pool.Despawn(zombie.transform);
		Assert.DoesNotContain(zombie.gameObject, Zombies.Remaining);
		Assert.Equal((colour, 0), (sprite.color, zombie.gameObject.layer));
		Assert.False(zombie.IsStatic || zombie.Exploding || zombie.Health.Invincible || zombie.StaticTrigger.gameObject.activeSelf);
		Assert.True(zombie.Selectable && zombie.Capsule.enabled);

		// ambient is read after the despawn, so the spawn's +1 and OnInvisible's −1 are measured
		// from it.
		int ambient = sound.AmbientZombies;
		sprite.isVisible = true;
		zombie.Freeze();
		// Spawning a visible, frozen zombie returns the same pooled transform, unfreezes it and
		// adds it to the ambient sound count.
		Assert.Same(zombie.transform, Pool.Spawn(zombie.transform));
		Assert.False(zombie.Frozen);
		Assert.Equal(ambient + 1, sound.AmbientZombies);
		// OnSpawn puts it back on the remaining list.
		zombie.OnSpawn();
		Assert.Contains(zombie.gameObject, Zombies.Remaining);
		zombie.OnInvisible();
		Assert.Equal(ambient, sound.AmbientZombies);
	}
}
