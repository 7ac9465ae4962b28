/*
 * Drives a zombie character: it reacts to vision, danger, attack, damage, fall and wall events by
 * steering the inherited Mover, Attacker, Climber and animation components. A static zombie stays
 * still until an enemy is seen, a WakeUp signal arrives or it takes damage; OnWakeUp followed by
 * AfterWakeUp brings it back to normal behaviour. The end-game zombie counter is kept in step
 * through Add, AddStatic, WakeZombie and Kill. Mutation effects enter through ApplyMutationEffect,
 * and the timed run and scream effects are polled in Update and ended through
 * Mutation.CancelEffect. The runner sprint attack disables the Mover and moves the rigidbody
 * itself in FixedUpdate, and Save with ResetZombieBehaviour returns a pooled zombie to its saved
 * state when it despawns.
 */
using System;

using DG.Tweening;

using UnityEngine;

using AssetTypeFilter = ComponentSelectorAttribute.AssetTypeFilter;

[SerializeInEditor("Behaviour")]
[DisallowMultipleComponent]
[RequireComponent(typeof(ZombieAnimationController))]
public class ZombieBehaviour : CharacterBehaviour
{
	/// <summary>
	/// Filled in OnCreate by casting AnimationController; the RequireComponent attribute guarantees
	/// such a component exists on the object.
	/// </summary>
	public ZombieAnimationController ZombieAnimation
	{
		get;
		protected set;
	}

	[NonSerialized]
	public Timer DamagedTimer;
	[NonSerialized]
	protected SpitMutation SpitMutation = null;
	/// <summary>
	/// When true, OnAttack calls OnGrabbed on the target Character, unless a sprint attack is
	/// chosen instead; the reset snapshot restores the saved value.
	/// </summary>
	public bool GrabTargetOnAttack = false;
	[NonSerialized]
	public float DefaultAttackRange = 0;
	/// <summary>
	/// Set in Initialize; stays null if the asset is not a ZombieAsset.
	/// </summary>
	public ZombieAsset SharedAsset
	{
		get;
		private set;
	}

	[SerializeInEditor("Glow")]
	public bool Glow
	{
		get;
		private set;
	}
	/// <summary>
	/// When true and the waker carries the Zombie tag, the zombie wakes facing the waker's forward
	/// direction instead of keeping its own.
	/// </summary>
	[SerializeInEditor("Follow Waker")]
	private bool followWaker = true;
	[SerializeInEditor("Static")]
	public bool IsStatic
	{
		get;
		private set;
	}
	/// <summary>
	/// When false, SetStatic moves the zombie onto the ignore-characters layer, hides it from
	/// attackers and freezes its Mover until it wakes.
	/// </summary>
	[SerializeInEditor("Visible When Static")]
	protected bool StaticVisible = true;
	/// <summary>
	/// When set, a static zombie keeps its senses off and its static trigger does not react to the
	/// Human and WorldEnemy layers.
	/// </summary>
	[SerializeInEditor("Ignore Close Humans")]
	public bool IgnoreCloseHumans
	{
		get;
		private set;
	}

	public Trigger StaticTrigger
	{
		get { return Character.Components.StaticTrigger; }
	}
	public PointLightSettings Light
	{
		get { return Character.Components.Light; }
	}
	public CharacterHighlight Highlight
	{
		get { return Character.Components.Highlight; }
	}

	/// <summary>
	/// Layer indices resolved once and shared by all zombies.
	/// </summary>
	private static readonly int InvisibleLayer = Layer.IgnoreCharacters.ToLayer();
	private static readonly int HumanLayer = Layer.Human.ToLayer();
	private static readonly int WorldEnemyLayer = Layer.WorldEnemy.ToLayer();

	/// <summary>
	/// Layer the object had when SetStatic ran, captured before any switch to the invisible layer
	/// so OnWakeUp can put it back.
	/// </summary>
	protected int DefaultLayer;

	/// <summary>
	/// Runs for the run mutation's duration; UpdateRunning reads its completion.
	/// </summary>
	protected Timer RunTimer;
	/// <summary>
	/// Runs for the scream duration; UpdateScreaming ends the scream once it completes.
	/// </summary>
	protected Timer ScreamTimer;
	/// <summary>
	/// Started at 0.3 s when charging an IgnoreAttack enemy; Update's charge check and SetIdle use
	/// it.
	/// </summary>
	private Timer chargeTimer;
	/// <summary>
	/// Started at 1 s when running begins; CanStartRunning reports true once it completes or is
	/// stopped.
	/// </summary>
	private Timer startRunTimer;
	/// <summary>
	/// Latches RunTimer completion: UpdateRunning only sets it while false, so it stays true until
	/// StopRunning or Reset clears it.
	/// </summary>
	private bool runTimeout = false;

	/// <summary>
	/// Stops a second spit from overwriting BeforeSpitOrientation; OnSpeedChange clears it once the
	/// Mover leaves the Stand state.
	/// </summary>
	private bool alreadySpitting = false;
	/// <summary>
	/// True from StartDecelerating until StopRunning; while it is set, FixedUpdate slows the runner
	/// toward Walk.
	/// </summary>
	public bool Decelerating
	{
		get;
		protected set;
	}
	public override void Initialize()
	{
		// Base initialization and the asset lookup only happen when CanExecute is true.
		if(CanExecute)
		{
			base.Initialize();
			SharedAsset = Asset.Asset as ZombieAsset;
		}
	}

	public override void OnGameObjectDeserialized()
	{
		base.OnGameObjectDeserialized();

		// Static zombies are counted through AddStatic inside SetStatic and only join the
		// remaining list when woken, so only non-static ones are added here.
		if(enabled && CanExecute)
		{
			if(IsStatic)
			{
				// The switch reads this zombie's StartMutation, not the loop item. With None, this
				// behaviour becomes static on the first pass and the break after the switch leaves
				// the loop; with Climber or Tank, continue skips items until the first matching
				// behaviour (a Climber that is not already static) is made static. With an empty
				// collection nothing is made static.
				foreach(CharacterBehaviour characterBehaviour in Character.MutationBehaviours)
				{
					switch(Mutation.StartMutation)
					{
						case StartMutation.None:
							SetStatic();
							break;
						case StartMutation.Climber:
							ClimberBehaviour climberBehaviour = characterBehaviour as ClimberBehaviour;
							if(climberBehaviour != null && !climberBehaviour.IsStatic)
							{
								climberBehaviour.SetStatic();
								break;
							}
							continue;
						case StartMutation.Tank:
							TankBehaviour tankBehaviour = characterBehaviour as TankBehaviour;
							if(tankBehaviour != null)
							{
								tankBehaviour.SetStatic();
								break;
							}
							continue;
						default:
							continue;
					}
					break;
				}
			}
			else
			{
				ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Add(gameObject);
			}
			
			// A glowing zombie turns its point light on and spawns it once deserialized.
			if(Glow)
			{
				Light.SetActive(true);
				Light.SpawnLight();
			}
		}
	}

	protected override void OnCreate()
	{
		base.OnCreate();
		ZombieAnimation = AnimationController as ZombieAnimationController;
	}

	private void OnSpawned()
	{
		// Unfreezes the pooled zombie; when its renderer is already on screen, OnVisible is called
		// directly so it is counted in the ambient zombie sound.
		Freeze(false);
		if(AnimationController.Animator.Renderer.isVisible)
		{
			OnVisible();
		}
	}

	public override void OnSpawn(Parameters param = null)
	{
		// Counts the zombie as remaining before the base spawn logic runs.
		ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Add(gameObject);
		base.OnSpawn (param);
	}

	public override void InitializeDefaultSpeed()
	{
		// Without a Mover the speed is left unchanged; StopRunning calls this method to drop back
		// to walking after a run.
		if(Mover != null)
		{
			DefaultSpeed = MoveSpeed.Walk;
		}
	}

	private void FixedUpdate()
	{
		// Sprint-attack movement runs in the physics step because it moves the rigidbody directly.
		if(Mutation.EffectType == MutationType.Run)
		{
			MoveSprintAttack();
		}
		if(Decelerating)
		{
			// Slows down by 6 toward Walk; StopRunning runs as the callback, which clears
			// Decelerating again.
			Mover.DecelerateTo(MoveSpeed.Walk, 6, StopRunning);
		}
	}

	private void Update()
	{
		switch(State)
		{
			case BehaviourState.Charging:
				// Because && binds tighter than ||, the charge is cancelled either when the timer
				// never started and there is no target, or when the timer has finished and the
				// target is not in front.
				if(!chargeTimer.Started && !Attacker.HasTarget() || chargeTimer.IsComplete() && !Attacker.IsInFront(Attacker.Target))
				{
					CancelCharge();
				}
				break;
			case BehaviourState.Attacked:
				UpdateAttackedState();
				break;
		}
		switch(Mutation.EffectType)
		{
			case MutationType.Run:
				UpdateRunning();
				break;
			case MutationType.Scream:
				UpdateScreaming();
				break;
		}
	}

	private void CancelCharge()
	{
		SetIdle();
		Mover.Move(DefaultSpeed, false);
		// Breakable targets are kept so the zombie keeps hitting them; other targets are dropped.
		if(Attacker.HasTarget() && !Attacker.Target.GetTags().HasAny(Tag.Breakable))
		{
			Attacker.RemoveTarget();
		}
	}

	public override void SetIdle()
	{
		base.SetIdle();
		// Also stops the charge timer, so a later charge check does not read a stale completed
		// timer.
		chargeTimer.Stop();
	}

	private void UpdateAttackedState()
	{
		// A frozen zombie, or a screamer whose damage timer has started, leaves the Attacked state
		// at once and does not resume moving.
		if(Frozen || (Mutation.EffectType == MutationType.Scream && DamagedTimer.Started))
		{
			DamagedTimer.Stop();
			State = BehaviourState.Idle;
			return;
		}
		if(DamagedTimer.IsComplete())
		{
			// When the timer ends, a grounded zombie turns on its assailant; with no assailant it
			// only resumes moving if MoveOnStart is set.
			if(Assailant != null)
			{
				if(Mover.IsGrounded)
				{
					Mover.MoveToward(Assailant.transform.position, DefaultSpeed);
				}
			}
			else if(Mover.MoveOnStart)
			{
				Mover.Move(DefaultSpeed, false);
			}
			DamagedTimer.Stop();
			Assailant = null;
			State = BehaviourState.Idle;
		}
	}

	public override void OnScared()
	{
	}
	public override void EnableSenses(bool state)
	{
		// Senses switch climbing, attacking, vision and danger detection together; SensesEnabled
		// is read by OnTargetLost.
		SensesEnabled = state;
		Climber.Enable(state);
		Attacker.enabled = state;
		Vision.SetActive(state);
		DangerZone.SetActive(state);
	}
	public void OnVisible()
	{
		// Static zombies are kept out of the ambient count; OnWakeUp adds them once they wake.
		if(!IsStatic)
		{
			ComponentSingleton<GameSoundManager>.Instance.AddZombieToAmbient();
		}
	}
	public void OnInvisible()
	{
		if(!IsStatic)
		{
			ComponentSingleton<GameSoundManager>.Instance.RemoveZombieFromAmbient();
		}
	}
	public override void OnScreamStart(Vector3 screamPosition)
	{
	}
	public override void OnScreamEnd()
	{
	}
	public override void OnDirectionChange()
	{
	}
	public override void OnSpeedChange()
	{
		// Any speed change makes the zombie targetable again; leaving Stand also allows a new spit
		// to record a fresh orientation.
		IgnoredByAttacker(false);
		if(Mover.State != MoveableState.Stand)
		{
			alreadySpitting = false;
		}
	}

	public override void OnImminentFall()
	{
	}
	public override void OnInteractNearby(GameObject interact)
	{
	}
	public override void Select()
	{
	}
	public override void DeSelect()
	{
	}

	public override void Mutate(CharacterMutation mutation)
	{
		// Only mutations that pass CanUseMutation stop the current action and are applied.
		if(Mutation.CanUseMutation(mutation))
		{
			StopCurrentAction();
			Mutation.Mutate(mutation);
		}
	}

	public override void ApplyMutationFromBlocker(CharacterMutation mutation)
	{
		// Unlike Mutate, this skips the CanUseMutation check and sends no mutation events.
		StopCurrentAction();
		Mutation.Mutate(mutation, sendEvents:false);
	}

	public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
	{
		// Static zombies are left as they are; others are shown, frozen and made blind until
		// AfterMutation.
		if(!IsStatic)
		{
			SetVisible();
			Freeze(true);
			EnableSenses(false);
			Attacker.RemoveTarget();
		}
	}
	public override void OnVision(GameObject target)
	{
		// Vision is ignored while frozen or airborne.
		if (!Frozen && target != null && Mover.IsGrounded)
		{
			if (IsStatic)
			{
				// A static zombie wakes only for a non-breakable target carrying an enemy tag; an
				// awake zombie treats the target as a possible attack target.
				if(target.HasAnyTags(EnemyTag) && !target.HasAnyTags(Tag.Breakable))
				{
					Character.OnWakeUp(target);
				}
			}
			else
			{
				HandleTarget(target.transform);
			}
		}
	}

	public override void OnVisionLost(GameObject target)
	{ }

	protected void HandleTarget(Transform target)
	{
		// Targets are only reconsidered when they are closer than the current one.
		if(CanMove() && CanAttack())
		{
			if (Attacker.IsCloserThanCurrentTarget(target))
			{
				Tag tags = target.GetTags();
				bool isEnemy = tags.HasAny(EnemyTag);
				bool isRunning = Mutation.EffectType == MutationType.Run;
				// Runners close in at Sprint, others at Run.
				MoveSpeed targSpeed = isRunning ? MoveSpeed.Sprint : MoveSpeed.Run;
				if(isEnemy)
				{
					// A non-runner facing an IgnoreAttack enemy charges at Run for 0.3 s with no
					// target; Update's charge check then decides when the charge ends.
					if(!isRunning && tags.HasAny(Tag.IgnoreAttack))
					{
						State = BehaviourState.Charging;
						chargeTimer.Start(.3f);
						Attacker.RemoveTarget();
						Mover.SetSpeed(targSpeed);
					}
					else
					{
						if(isRunning)
						{
							// Example: with AttackRange 2 the runner locks on within 3 units of
							// its position; beyond DefaultAttackRange from the attack origin it
							// drops the target, and between the two it keeps whatever target it
							// has.
							if (DetectionHelper.ObjectInRange(transform.position, target, Attacker.AttackRange + 1, Attacker.BlockingView, false, false))
							{
								Attacker.SetTarget(target);
							}
							else if(!DetectionHelper.ObjectInRange(Attacker.AttackOrigin.position, target, DefaultAttackRange, includeZBounds: true))
							{
								Attacker.RemoveTarget();
							}
						}
						else
						{
							// Out of reach, a walker charges toward the target's position at Run
							// while keeping it as the target.
							if(!Attacker.IsInAttackRange(target))
							{
								State = BehaviourState.Charging;
								Mover.MoveToward(target.transform.position, targSpeed);
								Attacker.SetTarget(target);
							}
							else
							{
								Attacker.SetTarget(target);
							}
						}
					}
				}
				else if(tags.HasAny(Tag.Breakable) && !tags.HasAny(Tag.CannotAttack))
				{
					if(DetectionHelper.ObjectInRange(Attacker.AttackOrigin.position, target, DefaultAttackRange, includeZBounds: true))
					{
						Attacker.SetTarget(target);
					}
					else
					{
						Attacker.RemoveTarget();
					}
				}
			}
		}
	}

	public override void OnDanger(GameObject dangerGo)
	{
		// Danger detection goes through the same path as vision, so it can also wake a static
		// zombie.
		OnVision(dangerGo);
	}

	public override void SetStatic()
	{
		// Counted as a static zombie; OnWakeUp later adds it to the remaining list.
		ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.AddStatic();
        IsStatic = true;
		Tags.AddTags(Tag.StaticCharacter);
		EnableSelection(false);
		StaticTrigger.gameObject.SetActive(true);
		// Senses follow SensesIgnored, but IgnoreCloseHumans turns them off again just below.
		EnableSenses(!SensesIgnored);
		if(IgnoreCloseHumans)
		{
			EnableSenses(false);
			StaticTrigger.Layers = StaticTrigger.Layers.RemoveLayer(HumanLayer);
			StaticTrigger.Layers = StaticTrigger.Layers.RemoveLayer(WorldEnemyLayer);
		}
		else
		{
			StaticTrigger.Layers = StaticTrigger.Layers.AddLayer(HumanLayer);
			StaticTrigger.Layers = StaticTrigger.Layers.AddLayer(WorldEnemyLayer);
		}

		// The current layer must be stored before the invisible-layer switch below so that waking
		// restores the right one.
		DefaultLayer = gameObject.layer;
		// No default speed and no move on start keep the zombie still until AfterWakeUp sets Walk.
		DefaultSpeed = MoveSpeed.None;
		Mover.MoveOnStart = false;

		if(!StaticVisible)
		{
			gameObject.layer = InvisibleLayer;
			IgnoredByAttacker(true);
			Mover.Freeze(true);
		}
		else
		{
			Mover.Stop(true);
		}
	}
	public override void UnsetStatic()
	{
		// Only restores automatic movement and the flag; the layer, tag, trigger and speed changes
		// made by SetStatic stay in place.
		Mover.MoveOnStart = true;
		IsStatic = false;
	}

	/// <summary>
	/// Signal entry point that wakes through Character.OnWakeUp without a waker, so the zombie
	/// keeps its own orientation.
	/// </summary>
	[SignalReceiver]
	public void WakeUp()
	{
		Character.OnWakeUp();
	}

	public override void OnWakeUp(GameObject waker)
	{
		if(IsStatic)
		{
			// Waking leaves the zombie frozen, blind and unselectable; AfterWakeUp must follow to
			// give it control again.
			Freeze(true);
			EnableSelection(false);
			EnableSenses(false);

			gameObject.layer = DefaultLayer;

			gameObject.RemoveTags(Tag.StaticCharacter);
			StaticTrigger.gameObject.SetActive(false);
			if(!StaticVisible)
			{
				Mover.Freeze(false);
			}
			// Stored for AfterWakeUp, which applies it when the zombie starts moving.
			wakeOrientation = followWaker && waker != null && waker.HasAnyTags(Tag.Zombie) ? waker.transform.forward : Mover.Orientation;

			// Joins the remaining list and reports the wake to the counter that AddStatic updated
			// in SetStatic.
			ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Add(gameObject);
			ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.WakeZombie();
			// OnVisible skipped it while static; OnInvisible will count it out once awake.
			if(AnimationController.Animator.Renderer.isVisible)
			{
				ComponentSingleton<GameSoundManager>.Instance.AddZombieToAmbient();
			}
		}
	}
	Vector3 wakeOrientation;

	public override void OnAlert(GameObject alert)
	{
	}
	public override void OnAlert(GameObject alert, Vector3 position, float radius)
	{
	}
	public void AfterWakeUp()
	{
		// Undoes every restriction left by SetStatic and OnWakeUp, then sets Walk as the default
		// speed and turns to the stored orientation. Move(None) is used so that no speed is forced
		// at this point.
		IgnoredByAttacker(false);
		Freeze(false);
		EnableSelection(true);
		EnableSenses(true);
		DefaultSpeed = MoveSpeed.Walk;
		Mover.Orientation = wakeOrientation;
		Mover.Move(MoveSpeed.None, false);
	}
	public override void OnIdle()
	{
	}

	public override void WillExplodeNearby(Vector3 position, float radius)
	{
	}
	public override void OnStartClimbing()
	{
		base.OnStartClimbing();
		// Starting to climb ends an active jump mutation and unfreezes the zombie.
		if(Mutation.EffectType == MutationType.Jump)
		{
			Freeze(false);
			StopJump();
		}
	}
	public override void OnStep()
	{
		base.OnStep();
		if(Mutation.EffectType == MutationType.Jump)
		{
			StopJump();
		}
	}
	public override void CanStepOverWall()
	{
		// Stepping over a wall is refused while the zombie is attacking or being hit.
		if(State != BehaviourState.Attacked
			&& State != BehaviourState.Attacking)
		{
			Mover.CanStepOver();
		}
	}
	public override void OnTargetAcquired()
	{
	}
	public override void OnTargetLost()
	{
		// Default movement only resumes when the zombie is free to act; a lost target always ends
		// a sprint attack.
		if(!Frozen &&
			SensesEnabled
			&& State != BehaviourState.Attacked
			&& State != BehaviourState.Charging
			&& Mutation.EffectType != MutationType.Sacrifice
			&& Attacker.State != AttackerState.Attacking
			&& Mover.IsGrounded)
		{
			Mover.Move(DefaultSpeed, false);
			State = BehaviourState.Idle;
		}
		StopSprintAttack();
	}

	public override void OnStopAiming()
	{
		// Losing aim is handled like losing the target.
		OnTargetLost();
	}
	public override void OnTargetMissed()
	{
	}
	
	public override void OnGrabbed(Transform assailant)
	{

	}
	public override void OnAttackStart()
	{
	}
	public override void OnAttack()
	{
		// Attack events are ignored while frozen; an airborne attacker simply drops its target.
		if(!Frozen)
		{
			State = BehaviourState.Attacking;
			if(Mover.IsGrounded)
			{
				if(Attacker.IsSelfAttack())
				{
					Mover.Stop(false);
				}
				else
				{
					Transform targetChara = Attacker.Target;
					Character chara;
					if(targetChara.GetComponent(out chara))
					{
						// A target that is stepping is dropped without attacking or stopping.
						if(chara.Behaviour.Mover.State == MoveableState.Stepping)
						{
							Attacker.RemoveTarget();
							return;
						}
						Mover.Stop(false);
						// A runner lunges with a sprint attack; otherwise the grab option is
						// applied to Character targets.
						if(ShouldAttackSprint(targetChara))
						{
							AttackSprint(targetChara);
						}
						else if(GrabTargetOnAttack)
						{
							chara.OnGrabbed(transform);
						}
					}
					else if(ShouldAttackSprint(targetChara))
					{
						AttackSprint(targetChara);
					}
					else
					{
						Mover.Stop(false);
					}
				}
			}
			else
			{
				Attacker.RemoveTarget();
			}
		}
	}

	private bool ShouldAttackSprint(Transform target)
	{
		// Example: with DefaultAttackRange 1, a runner that is not decelerating sprints only at an
		// enemy in front that is farther than 1.2 units from its position. The front and range
		// checks use Attacker.Target, not the parameter.
		bool isEnemy = target.GetTags().HasAny(EnemyTag);
		return !Decelerating && Mutation.EffectType == MutationType.Run && isEnemy
			&& Attacker.IsInFront(Attacker.Target)
			&& !DetectionHelper.ObjectInRange(transform.position, Attacker.Target, DefaultAttackRange + 0.2f, includeZBounds: true);
	}

	public override void OnAttackHit()
	{
		if(!Frozen)
		{
			// Hits land only while the zombie is not frozen.
			Attacker.AttackHit();
		}
	}

	public override void OnAttackStop()
	{
		if(!Frozen)
		{
			// Ends any sprint lunge and re-aims; if no target is left in range, the zombie drops
			// it and resumes its default movement.
			StopSprintAttack();

			Attacker.Aim();
			if(!Attacker.HasTarget() || !Attacker.IsInAttackRange(Attacker.Target))
			{
				Mover.Move(DefaultSpeed, true);
				Attacker.RemoveTarget();
			}
			Attacker.ResetAttack();
		}
	}

	public override void OnReloaded()
	{
	}

	public override void OnFall()
	{
		// Falling ends a jump, resets stepping and drops the target.
		if(Mutation.EffectType == MutationType.Jump)
		{
			StopJump();
		}
		Character.AfterStepping(false);
		Attacker.RemoveTarget();
		IgnoredByAttacker(false);
	}
	public override void OnApplyForce()
	{
		// An applied force resets stepping and targeting and returns the zombie to idle.
		Character.AfterStepping(false);
		IgnoredByAttacker(false);
		SetIdle();
	}
	public override void OnHitGround(float velocity)
	{
		// Landing is ignored while exploding. Fall damage comes first, so a killed zombie does not
		// move again.
		if (!Exploding)
		{
			Freeze(false);
			EnableSenses(true);
			if (Mutation.EffectType == MutationType.Jump)
			{
				StopJump();
			}
			ApplyFallDamage(velocity);
			if (!Health.IsDead)
			{
				if (!Mover.MoveOnStart)
				{
					Mover.Stop(false);
				}
				else
				{
					// Example: a zombie that moves on start resumes after landing at velocity 8;
					// at velocity 3 it stops unless it is a non-decelerating sprinter.
					if (velocity >= 7 || DefaultSpeed == MoveSpeed.Sprint && !Decelerating)
					{
						Mover.Move(DefaultSpeed, false);
					}
					else
					{
						Mover.Stop(false);
					}
				}
			}
		}
	}
	protected override void ApplyFallDamage(float velocity)
	{
		// The state before landing picks the threshold: falls from a jump use the jump threshold,
		// and other falls use DeathVelocityThreshold, which the run mutation changes.
		switch (Mover.PreviousState)
		{
			case MoveableState.JumpFalling:
			case MoveableState.Jumping:
				if (velocity >= FallDamage.JumpDeathVelocityThreshold)
				{
					Health.Kill(transform, DamageType.Fall);
				}
				break;
			default:
				if (velocity >= FallDamage.DeathVelocityThreshold)
				{
					Health.Kill(transform, DamageType.Fall);
				}
				break;
		}
	}
	public override void OnHitWall(Vector2 normal)
	{
		// Walls only matter while airborne.
		if (!Mover.IsGrounded)
		{
			if(Mover.State == MoveableState.Jumping || Mover.State == MoveableState.JumpFalling)
			{
				// Unless the normal points straight down, meaning a surface above, a jumping
				// zombie loses its velocity and is pushed off the wall before falling.
				if(normal != Vector2.down)
				{
					Mover.ResetVelocity();
					Body.AddForce(normal, ForceMode2D.Impulse);
				}
				Mover.Fall();
			}
			else
			{
				// A non-jumping airborne zombie gets a small push away and down; for example,
				// normal (-1,0) gives a force of (-0.5,-0.5).
				Body.AddForce((normal + Vector2.down) * .5f);
			}
		}
	}

	public virtual void AfterHitGround()
	{
		Freeze(false);
		// A zombie that does not move on start, or that stands on a moving object, stays put after
		// landing.
		if (!Mover.MoveOnStart || Mover.OnMovingObject)
		{
			Mover.Stop(true);
		}
		else
		{
			Mover.Move(DefaultSpeed, true);
		}
	}

	public override void AfterMutation(bool move)
	{
		// Reverses OnMutationStart; static zombies are untouched by both.
		if(!IsStatic)
		{
			Freeze(false);
			EnableSenses(true);
			Attacker.RemoveTarget();
			if(move)
			{
				Mover.Move(DefaultSpeed, true);
			}
		}
	}

	public override void OnStuck()
	{
		if(!Frozen)
		{
			// A grounded stuck zombie drops a non-breakable target behind it; with no target left,
			// it turns around, walking if it is decelerating.
			if (Mover.IsGrounded)
			{
				SetIdle();
				if (Attacker.HasTarget() && !Attacker.Target.GetTags().HasAny(Tag.Breakable) && !Attacker.IsInFront(Attacker.Target))
				{
					Attacker.RemoveTarget();
					Mover.Move(DefaultSpeed, false);
				}
				if (!Attacker.HasTarget())
				{
					Mover.Move(Mover.Orientation.Invert(), Decelerating ? MoveSpeed.Walk : DefaultSpeed, false);
				}
			}
		}
	}
	public override void OnDamage(Parameters lastDamages = null)
	{
		// With damage parameters, a static zombie enters even when frozen or inactive.
		if(lastDamages != null && (!Frozen && gameObject.activeInHierarchy || IsStatic))
		{
			if (IsStatic)
			{
				// Damage wakes a static zombie fully and at once, without waiting for a separate
				// AfterWakeUp.
				Character.OnWakeUp();
				AfterWakeUp();
			}
			State = BehaviourState.Idle;
			// The attacker component is looked up under the transform passed as "Attacker" and
			// used by UpdateAttackedState to turn toward the assailant.
			Assailant = lastDamages.GetValue<Transform>("Attacker").GetComponentInChildren<Attacker>();
			DamageType damageType = lastDamages.GetValue<DamageType>("DamageType");
			// Any damage other than sacrifice interrupts a sacrifice, and the reward is forfeited.
			if(Mutation.EffectType == MutationType.Sacrifice && damageType != DamageType.Sacrifice)
			{
				OnSacrificeInterrupted();
			}
			switch (damageType)
			{
				case DamageType.Melee:
				case DamageType.Sword:
				case DamageType.Canon:
				case DamageType.Spikes:
					StopOnDamage();
					break;
				// Gunfire staggers everyone except runners.
				case DamageType.Gun:
				case DamageType.Rifle:
				case DamageType.Shotgun:
                case DamageType.MachineGun:
					if(Mutation.EffectType != MutationType.Run)
					{
						StopOnDamage();
					}
					break;
				case DamageType.Fire:
					// Fire makes the zombie run unless it is already sprinting.
					if(Mover.CurrentSpeed != MoveSpeed.Sprint)
					{
						Mover.Move(MoveSpeed.Run, false);
					}
					break;
				// These damage types cause no stagger.
				case DamageType.Explosion:
				case DamageType.Fall:
				case DamageType.Sacrifice:
					break;
				default:
					StopOnDamage();
					break;
			}
		}
	}
	private void StopOnDamage()
	{
		// A climbing or stepping zombie is knocked off the wall before entering the Attacked
		// state.
		if(Mover.State == MoveableState.StartClimbing
			|| Mover.State == MoveableState.Climbing
			|| Mover.State == MoveableState.Stepping)
		{
			CancelClimb();
		}
		State = BehaviourState.Attacked;
		if (Mover.IsGrounded)
		{
			Mover.Stop(false);
		}
		// UpdateAttackedState ends the stagger when this timer completes.
		DamagedTimer.Start();
	}
	protected override void CancelClimb()
	{
		// Resets the stepping animation and makes the zombie fall.
		ZombieAnimation.ResetStepping();
		Mover.Fall();
	}

	public override void OnDie(Parameters param = null)
	{
		try
		{
			if(param != null)
			{
				DamageType damageType = param.GetValue<DamageType>("DamageType");
				// DNA is only granted when the zombie dies from its own sacrifice damage.
				if (Mutation.EffectType == MutationType.Sacrifice && damageType == DamageType.Sacrifice)
				{
					ComponentSingleton<MutationSelector>.Instance.GainDna(sacrificeDnaReward);
				}
			}
            // Static zombies were never added to the remaining list, so only awake ones are
            // removed from it.
            if(!IsStatic)
            {
			    ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Kill(gameObject);
            }
			EndGameTarget.KillTarget();
		}
		catch(NullReferenceException)
		{
			Debug.LogError("Null ref in Human OnDie on character " + SharedAsset.name + ", what's null?! Mutation? " + (Mutation == null) + "EndGameCondition? " + (ComponentSingleton<EndGameCondition>.Instance == null) + "ZombiesRemainingCondition? " + (ComponentSingleton<EndGameCondition>.Instance != null && ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition == null) + "EndGameTarget? " + (EndGameTarget == null));
		}
	}
	public override void OnMagazineEmpty()
	{
	}
	public override void OnWeaponEmpty()
	{
	}
	public override void ApplyMutationEffect(CharacterMutation mutation)
	{
		///Si la mutation passée en paramètre n'est pas null
		if(mutation != null)
		{
			///On applique l'effet en fonction du type de mutation
			switch (mutation.Type)
			{
				case MutationType.Explode:
					ApplyBoomerEffect(mutation as BoomerMutation);
					break;
				case MutationType.Run:
					ApplyRunnerEffect(mutation as RunnerMutation);
					break;
				case MutationType.Scream:
					ApplyScreamerEffect(mutation as ScreamerMutation);
					break;
				case MutationType.Sacrifice:
					ApplySacrificeEffect(mutation as SacrificeMutation);
					break;
				case MutationType.Jump:
					ApplyJumpEffect(mutation as JumpMutation);
					break;
				case MutationType.Spit:
					ApplySpitEffect(mutation as SpitMutation);
					break;
			}
		}
	}

	public virtual void ApplyRunnerEffect(RunnerMutation mutation)
	{
		// Running can't be restarted for 1 s; see CanStartRunning.
		startRunTimer.Start(1f);
		Decelerating = false;
		RunTimer.Start(mutation.Duration);
		Attacker.ResetAttack();
		// Keep the pre-run attack range so StartDecelerating and StopRunning can put it back. This
		// is a separate field from the public DefaultAttackRange.
		defaultAttackRange = Attacker.AttackRange;
		Attacker.AttackRange = mutation.AttackRange;
		DefaultSpeed = MoveSpeed.Sprint;
		// A moving zombie just switches to Sprint; a standing one only starts moving if it has no
		// target.
		if(Mover.State != MoveableState.Stand)
		{
			Mover.SetSpeed(DefaultSpeed, false);
		}
		else if(!Attacker.HasTarget())
		{
			Mover.Move(DefaultSpeed, false);
		}
		EnableSenses(true);
		// The run mutation changes the fall death threshold; StopRunning puts it back.
		defaultDeathVelocityThreshold = FallDamage.DeathVelocityThreshold;
		FallDamage.DeathVelocityThreshold = mutation.DeathVelocityThreshold;
	}
	public bool CanStartRunning()
	{
		return startRunTimer.IsCompleteOrStopped();
	}

	public virtual void ApplyBoomerEffect(BoomerMutation mutation)
	{
		// The alert sphere is spawned before the explosion; for example, a damage radius of 3
		// gives an alert radius of 4.
		AlertExplosion(mutation);
		Explode(mutation.Explosion);
	}

	protected void AlertExplosion(BoomerMutation mutation)
	{
		alertExplosion = ComponentSingleton<GamePoolManager>.Instance.Spawn(mutation.AlertExplosion, transform).GetComponent<SphereDetection>();
		alertExplosion.Radius = mutation.Explosion.DamageRadius+1;
	}
	public bool Exploding{
		get;
		protected set;
	}
	protected void Explode(ExplosionAsset explosionAsset)
	{
		// The exploding zombie becomes invincible, frozen and inert before the explosion object is
		// created; OnHitGround checks Exploding.
		Exploding = true;
		Freeze(true);
		Attacker.RemoveTarget();
		Health.SetInvincible(true);
		Mover.Stop(false);
		EnableSelection(false);
		EnableSenses(false);
		explosionAsset.CreateGameObject(transform);
	}

	public virtual void OnExplode()
	{
		// Turns off the capsule collider and returns the pooled alert sphere.
		Capsule.enabled = false;
		if(alertExplosion != null)
		{
			ComponentSingleton<GamePoolManager>.Instance.Despawn(alertExplosion.transform);
		}
		else {
			Debug.LogException(new Exception("Zombie Behaviour alertExplosion is null, should not be possible..."));
		}
	}

	private SphereDetection alertExplosion;

	public virtual void  ApplySacrificeEffect (SacrificeMutation mutation)
	{
		Sacrifice(mutation.DnaGain);
	}

	public virtual void ApplyScreamerEffect(ScreamerMutation mutation)
	{	
		Scream(mutation.Scream);
	}

	public virtual void ApplyJumpEffect(JumpMutation mutation)
	{
		Jump(mutation);
	}

	public virtual void ApplySpitEffect(SpitMutation mutation)
	{
		// The zombie freezes, goes blind and stops while the spit menu is open; StopSpit undoes
		// this.
		Freeze(true);
		if (!alreadySpitting)
		{
			BeforeSpitOrientation = Mover.Orientation;	
		}
		alreadySpitting = true;
		SpitMutation = mutation;
		EnableSenses(false);
		Attacker.RemoveTarget();
		Mover.Stop(false);
		OpenSpitMenu();
	}

	protected Vector3 BeforeSpitOrientation;
	protected virtual void OpenSpitMenu()
	{
		// The menu is spawned from the pool and opened with this behaviour.
		SpitMenu = ComponentSingleton<GamePoolManager>.Instance.Spawn(SpitMutation.Basic.SpitMenuPrefab).GetComponent<SpitMenu>();
		SpitMenu.Open(this);
	}

	public void Spit(SpitMutation mutation)
	{
		// Stores the chosen spit and starts the character's spit sequence; OnSpit later launches
		// the projectile from it.
		SpitMutation = mutation;
		Character.StartSpit();
	}

	public override void StartSpit()
	{
	}
	public override void OnSpit()
	{
		SpitMutation.Basic.LaunchProjectile(transform);
	}
	public override void StopSpit()
	{
		// Restores the orientation recorded before spitting, resumes movement and ends the effect.
		Mover.Orientation = BeforeSpitOrientation;
		Freeze(false);
		EnableSenses(true);	
		Mover.Move(DefaultSpeed, true);
		SpitMutation = null;
		Mutation.CancelEffect();
	}

	protected SpitMenu SpitMenu;

	protected void Jump(JumpMutation mutation)
	{
		// The jump parameters are read later in OnJump from Mutation.Effect.
		Character.StartJump();
	}

	public override void OnStartPatroll(bool ignoreSenses)
	{
	}
	public override void StartJump()
	{
		Freeze(true);
		// A climbing zombie is turned away from the wall before the jump.
		if(Mover.State == MoveableState.Climbing || Mover.State == MoveableState.StartClimbing)
		{
			Mover.InvertOrientation();
		}
		Mover.Stop(false);
		Climber.ResetState();
		Attacker.RemoveTarget();
	}

	public override void OnJump()
	{
		Freeze(false);
		// The active effect is expected to be a JumpMutation here.
		JumpMutation mutation = Mutation.Effect as JumpMutation;
		Projectile2DEquation eq = new Projectile2DEquation()
		{
			StartPosition = transform.position,
			StartVelocity = Mover.Orientation == Vector3.forward ? mutation.StartVelocity : new Vector2(-mutation.StartVelocity.x, mutation.StartVelocity.y)
	};
		Mover.Jump(eq);
		// Climbing is re-enabled so the zombie can grab a wall during the jump.
		Climber.Enable(true);
	}
	public override void JumpFall()
	{
	}
	public virtual void StopJump()
	{	
		Mutation.CancelEffect();
	}

	protected void Sacrifice(int dna)
	{
		// The reward is paid in OnDie only if sacrifice damage kills the zombie;
		// OnSacrificeInterrupted clears it.
		sacrificeDnaReward = dna;
		Freeze(true);
		Attacker.RemoveTarget();
		Mover.Stop(false);
		EnableSenses(false);
		EnableSelection(false);
		Character.OnSacrificeStart();
	}

	protected void Scream(ScreamAsset screamAsset)
	{
		// The freeze and the timer only happen when the scream object was actually created.
		if(screamAsset.CreateGameObject(transform, screamAsset.OriginOffset) != null)
		{
			Freeze(true);
			EnableSenses(false);
			Mover.Stop(false);
			Attacker.RemoveTarget();
			ScreamTimer.Start(screamAsset.ScreamDuration);
			screamAsset.PlayEffect(transform.position);
		}
	}
	private void UpdateRunning()
	{
		if (!runTimeout)
		{
			runTimeout = RunTimer.IsComplete();
		}
		// After the run time, with no target, a grounded idle zombie that is moving slows down
		// gradually; otherwise the run ends at once.
		if(runTimeout && !Decelerating && !Attacker.HasTarget())
		{
			if(Mover.IsGrounded && State == BehaviourState.Idle && Mover.State == MoveableState.Moving)
			{
				StartDecelerating();
			}
			else
			{
				StopRunning();
			}
		}
	}

	protected virtual void StartDecelerating()
	{
		// The attack range goes back now, and StopRunning finishes the rest when FixedUpdate's
		// deceleration reaches Walk.
		Attacker.AttackRange = defaultAttackRange;
		ZombieAnimation.PlayRunnerStop();
		Decelerating = true;
		Attacker.RemoveTarget();
		sprintAttackTarget = null;
		sprintAttackPos = null;
	}

	public void StopRunning()
	{
		// Restores every value changed by ApplyRunnerEffect and clears the timers and sprint state
		// before ending the effect.
		Attacker.AttackRange = defaultAttackRange;
		FallDamage.DeathVelocityThreshold = defaultDeathVelocityThreshold;
		InitializeDefaultSpeed();
		startRunTimer.Stop();
		RunTimer.Stop();
		runTimeout = false;
		Decelerating = false;
		sprintAttackTarget = null;
		sprintAttackPos = null;
		Mutation.CancelEffect();
	}

	private void UpdateScreaming()
	{
		// The timer is stopped first so the scream ends only once.
		if(ScreamTimer.IsComplete())
		{
			ScreamTimer.Stop();
			EndScream();
		}
	}
	public void EndScream()
	{
		Freeze(false);
		EnableSenses(true);
		Character.AnimationController.CancelPreventOtherAnimation();
		Mutation.CancelEffect();
		// A scream started while beginning a climb resumes the climb.
		if(Mover.State == MoveableState.StartClimbing)
		{
			Mover.Climb();
		}
		Mover.Move(DefaultSpeed, true);
	}
	public override void OnSacrificeStart()
	{

	}

    private void OnSacrificeInterrupted()
	{
		// Reverses what Sacrifice set up and forfeits the DNA reward.
		Mutation.CancelEffect();
		sacrificeDnaReward = 0;
		EnableSenses(true);
		EnableSelection(true);
		Freeze(false);
	}

	private void AttackSprint(Transform target)
	{
		// The Mover is switched off and the zombie is marked airborne, so MoveSprintAttack moves
		// the rigidbody directly.
		target.GetComponent(out sprintAttackTarget);
		Mover.enabled = false;
        SprintAttack = true;
		Mover.IsGrounded = false;
		EnableSenses(false);
	}
	public bool SprintAttack = false;
	private void MoveSprintAttack()
	{
		if(SprintAttack)
		{
			// The last valid target position is kept, so the lunge finishes at that spot if the
			// target dies, teleports or deactivates.
			if(sprintAttackTarget != null && sprintAttackTarget.gameObject.activeInHierarchy && !sprintAttackTarget.Components.Patroller.IsTeleporting && !sprintAttackTarget.Components.Health.IsDead)
			{
				sprintAttackPos = sprintAttackTarget.transform.position;
			}
			if(sprintAttackPos != null)
			{
				Vector3 targetPos = (Vector3)sprintAttackPos;
				float distance = Vector3.Distance(transform.position, targetPos);
				// The lerp fraction is speed*dt*2/distance, clamped to 1. Example: speed 5, dt
				// 0.02 and distance 1 give a fraction of 0.2, so the zombie moves 0.2 units this
				// step, twice its sprint speed.
				Body.MovePosition(Vector3.Lerp(transform.position, targetPos, Mathf.Clamp01(Mover.GetSpeed(DefaultSpeed) * Time.fixedDeltaTime*2 / distance)));
			}
			else
			{
				// With no position ever recorded, the lunge is abandoned.
				StopSprintAttack();
				Attacker.RemoveTarget();
			}
		}
	}

	public void StopSprintAttack()
	{
		if(SprintAttack)
		{
			sprintAttackPos = null;
			SprintAttack = false;
			Mover.enabled = true;
			// Once the Mover is back on, grounding is recomputed and the zombie falls if the lunge
			// ended in mid-air.
			Mover.UpdateIsGrounded();
			if(!Mover.IsGrounded)
			{
				Mover.Fall();
			}
			sprintAttackTarget = null;
			EnableSenses(true);
		}
	}

	private Character sprintAttackTarget = null;
	private Vector3? sprintAttackPos = null;
	private int sacrificeDnaReward = 0;
	private float defaultAttackRange;
	private float defaultDeathVelocityThreshold;

	public override void CancelMutationEffect()
	{
		// Sends the cancel to the handler for the active effect; the boomer, sacrifice, scream and
		// spit handlers do nothing here.
		if (Mutation.Effect != null)
		{
			switch (Mutation.Effect.Type)
			{
				case MutationType.Explode:
					CancelBoomerEffect();
					break;
				case MutationType.Run:
					CancelRunnerEffect();
					break;
				case MutationType.Scream:
					CancelScreamEffect();
					break;
				case MutationType.Sacrifice:
					CancelSacrificeEffect();
					break;
				case MutationType.Jump:
					CancelJumpEffect();
					break;
				case MutationType.Spit:
					CancelSpitEffect();
					break;
			}
		}
	}

	public virtual void CancelRunnerEffect()
	{
		StopRunning();
	}
	public virtual void CancelJumpEffect()
	{
		StopJump();
	}
	public virtual void CancelBoomerEffect()
	{
	}
	public virtual void CancelSacrificeEffect()
	{
	}
	public virtual void CancelScreamEffect()
	{

	}
	public virtual void CancelSpitEffect()
	{
	}

	private void OnDespawned()
	{
		// Removes the zombie from the remaining count, then restores the snapshot taken by Save.
		ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition.Kill(gameObject);
		Reset<ResetZombieBehaviour, ZombieBehaviour>(this);
	}


	public override BaseComponent.IResetComponent<BaseComponent> Save()
	{
		// Captures the current state so Reset can restore it when the zombie despawns.
		var reset = new ResetZombieBehaviour();
		reset.Save(this);
		return reset;
	}
	protected class ResetZombieBehaviour : ResetCharacterBehaviour, BaseComponent.IResetComponent<ZombieBehaviour>
	{
		Color defaultColor;
		bool grabTargetOnAttack;
		int defaultLayer;
		float deathVelocityThreshold;

		public void Save(ZombieBehaviour component)
		{
			base.Save(component);
			// Saved values: the fall threshold, the layer, the sprite colour and the grab flag at
			// the time Save runs.
			deathVelocityThreshold = component.FallDamage.DeathVelocityThreshold;
			defaultLayer = component.gameObject.layer;
			defaultColor = component.AnimationController.Animator.Sprite.color;
			grabTargetOnAttack = component.GrabTargetOnAttack;
		}
		public void Reset(ZombieBehaviour component)
		{
			base.Reset(component);
			component.AnimationController.Animator.Sprite.color = defaultColor;
			// Clears all runtime state (coroutines, timers, static, explosion, run, spit and
			// sprint flags) so the zombie comes back as a fresh awake zombie.
			component.StopAllCoroutines();
			component.EnableSelection(true);
			component.Health.SetInvincible(false);
			component.Exploding = false;
			component.ScreamTimer.Stop();
			component.RunTimer.Stop();
			component.startRunTimer.Stop();
			component.chargeTimer.Stop();
			component.Capsule.enabled = true;
			component.IsStatic = false;
			component.DefaultAttackRange = 0;
			component.GrabTargetOnAttack = grabTargetOnAttack;
			component.FallDamage.DeathVelocityThreshold = deathVelocityThreshold;
			component.runTimeout = false;
			component.alreadySpitting = false;
			component.Decelerating = false;
			component.SprintAttack = false;
			component.sprintAttackTarget = null;
			component.sprintAttackPos = null;
			component.StaticTrigger.gameObject.SetActive(false);
			component.gameObject.layer = defaultLayer;
		}
	}
}
