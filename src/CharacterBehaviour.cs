/*
 * Base class of every character form. It reaches the character's parts through
 * Character.Components, keeps the state all forms share (behaviour state, frozen, selectable,
 * senses, default speed, assailant), and declares event hooks that are empty here for forms to
 * override. Initialize sets the default speed, and ResetCharacterBehaviour puts the shared state
 * back through the virtual SetIdle and InitializeDefaultSpeed, so a form's overrides take part in
 * both.
 */
using UnityEngine;

public enum BehaviourState
{
	Idle,
	Charging,
	Attacking,
	Attacked
}

/// <summary>
/// One form of a character (zombie, tank, climber, human). The character's enabled form receives its
/// events; a hook does nothing unless the form overrides it.
/// </summary>
[RequireComponent(typeof(Character), typeof(Mover), typeof(Attacker), typeof(Health), typeof(FallDamage), typeof(Climber), typeof(MutationController))]
[RequireComponent(typeof(Tags), typeof(EndGameTarget), typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(CharacterAssetInfo), typeof(Patroller))]
public class CharacterBehaviour : BaseComponent
{
	/// <summary>Puts back the state every form starts with; the forms' own resets do the rest.</summary>
	protected class ResetCharacterBehaviour : IResetComponent<BaseComponent>
	{
		public void Save(BaseComponent component)
		{
			// The base state has fixed defaults: nothing to record.
		}

		/// <summary>
		/// SetIdle and InitializeDefaultSpeed are virtual, so a form's overrides run here as well.
		/// The component is cast, so it must be a CharacterBehaviour.
		/// </summary>
		public void Reset(BaseComponent component)
		{
			CharacterBehaviour behaviour = (CharacterBehaviour)component;
			behaviour.SetIdle();
			behaviour.Freeze(false);
			behaviour.Assailant = null;
			behaviour.InitializeDefaultSpeed();
		}
	}

	public Character Character => GetComponent<Character>();
	/// <summary>
	/// Components is made in Character.Awake, so these accessors throw until the Character has
	/// woken. Each call looks the part up again, and Vision, DangerZone and AnimationController
	/// search the children.
	/// </summary>
	public Mover Mover => Character.Components.Mover;
	public Attacker Attacker => Character.Components.Attacker;
	public Health Health => Character.Components.Health;
	public FallDamage FallDamage => Character.Components.FallDamage;
	public Climber Climber => Character.Components.Climber;
	public MutationController Mutation => Character.Components.Mutation;
	public Tags Tags => Character.Components.Tags;
	public EndGameTarget EndGameTarget => Character.Components.EndGameTarget;
	public Rigidbody2D Body => Character.Components.Body;
	public CapsuleCollider2D Capsule => Character.Components.Capsule;
	public CharacterAssetInfo Asset => Character.Components.Asset;
	public CharacterAnimationController AnimationController => Character.Components.AnimationController;
	public Vision Vision => Character.Components.Vision;
	public DangerZone DangerZone => Character.Components.DangerZone;

	public BehaviourState State { get; protected set; }
	public bool Frozen { get; private set; }
	public bool Selectable { get; private set; } = true;
	/// <summary>
	/// Set together with the Attacker's enabled flag and the Vision object's active state by
	/// EnableSenses.
	/// </summary>
	public bool SensesEnabled { get; protected set; } = true;
	/// <summary>Keeps the senses off while the character is static.</summary>
	public bool SensesIgnored;
	/// <summary>
	/// Set to Walk by Initialize and by a reset. AfterStepping moves at this speed.
	/// </summary>
	public MoveSpeed DefaultSpeed { get; set; }
	public Attacker Assailant { get; set; }
	/// <summary>
	/// A zombie-tagged character's enemies are humans. Any other character, tagged human or not,
	/// treats zombies as enemies, and Attacker.AttackHit uses this to pick its extra targets.
	/// </summary>
	public Tag EnemyTag => gameObject.HasAnyTags(Tag.Zombie) ? Tag.Human : Tag.Zombie;

	public override void Initialize()
	{
		InitializeDefaultSpeed();
	}

	public virtual void InitializeDefaultSpeed()
	{
		DefaultSpeed = MoveSpeed.Walk;
	}

	public void Freeze(bool freeze = true)
	{
		Frozen = freeze;
	}

	public void Unfreeze()
	{
		Freeze(false);
	}

	public void EnableSelection(bool enable)
	{
		Selectable = enable;
	}

	public void IgnoredByAttacker(bool ignored)
	{
		if (ignored)
		{
			Tags.AddTags(Tag.IgnoreAttack);
		}
		else
		{
			Tags.RemoveTags(Tag.IgnoreAttack);
		}
	}

	/// <summary>
	/// Needs a CharacterAnimationController among the children, or the call throws.
	/// </summary>
	public void SetVisible()
	{
		AnimationController.Animator.Sprite.enabled = true;
	}

	/// <summary>
	/// A frozen character can't move even with its Mover enabled. Attacking only checks that the
	/// Attacker is enabled, so Freeze does not stop attacks.
	/// </summary>
	public bool CanMove() => !Frozen && Mover.enabled;
	public bool CanAttack() => Attacker.enabled;

	/// <summary>
	/// Goes idle first, then cancels the form's mutation effect. Both steps are virtual.
	/// </summary>
	public void StopCurrentAction()
	{
		SetIdle();
		CancelMutationEffect();
	}

	public virtual void SetIdle()
	{
		State = BehaviourState.Idle;
	}

	/// <summary>
	/// Turning senses off also disables the Attacker, so its Update no longer starts attacks, and
	/// deactivates the Vision object.
	/// </summary>
	public virtual void EnableSenses(bool state)
	{
		SensesEnabled = state;
		Attacker.enabled = state;
		Vision.SetActive(state);
	}

	/// <summary>
	/// Character.AfterStepping forwards here. When move is false, the character is left as it is.
	/// </summary>
	public virtual void AfterStepping(bool move)
	{
		if (move)
		{
			Mover.Move(DefaultSpeed, true);
		}
	}

	/// <summary>
	/// The hooks below do nothing here. When Character or a sensor such as DangerZone calls them on
	/// the enabled form, that form's override runs.
	/// </summary>
	protected virtual void ApplyFallDamage(float velocity) { }
	protected virtual void CancelClimb() { }
	public virtual void AfterMutation(bool move) { }
	public virtual void ApplyMutationEffect(CharacterMutation mutation) { }
	public virtual void ApplyMutationFromBlocker(CharacterMutation mutation) { }
	public virtual void CancelMutationEffect() { }
	public virtual void CanStepOverWall() { }
	public virtual void DeSelect() { }
	public virtual void JumpFall() { }
	public virtual void Mutate(CharacterMutation mutation) { }
	public virtual void OnAlert(GameObject alert) { }
	public virtual void OnAlert(GameObject alert, Vector3 position, float radius) { }
	public virtual void OnApplyForce() { }
	public virtual void OnAttack() { }
	public virtual void OnAttackHit() { }
	public virtual void OnAttackStart() { }
	public virtual void OnAttackStop() { }
	public virtual void OnDamage(Parameters lastDamages = null) { }
	public virtual void OnDanger(GameObject dangerGo) { }
	public virtual void OnDie(Parameters param = null) { }
	public virtual void OnDirectionChange() { }
	public virtual void OnFall() { }
	public virtual void OnGrabbed(Transform assailant) { }
	public virtual void OnHitGround(float velocity) { }
	public virtual void OnHitWall(Vector2 normal) { }
	public virtual void OnIdle() { }
	public virtual void OnImminentFall() { }
	public virtual void OnInteractNearby(GameObject interact) { }
	public virtual void OnJump() { }
	public virtual void OnMagazineEmpty() { }
	public virtual void OnMutationStart(CharacterMutation mutation, bool playAnimation) { }
	public virtual void OnReloaded() { }
	public virtual void OnSacrificeStart() { }
	public virtual void OnScared() { }
	public virtual void OnScreamEnd() { }
	public virtual void OnScreamStart(Vector3 screamPosition) { }
	public virtual void OnSpawn(Parameters param = null) { }
	public virtual void OnSpeedChange() { }
	public virtual void OnSpit() { }
	public virtual void OnStartClimbing() { }
	public virtual void OnStartPatroll(bool ignoreSenses) { }
	public virtual void OnStep() { }
	public virtual void OnStopAiming() { }
	public virtual void OnStuck() { }
	public virtual void OnTargetAcquired() { }
	public virtual void OnTargetLost() { }
	public virtual void OnTargetMissed() { }
	public virtual void OnVision(GameObject target) { }
	public virtual void OnVisionLost(GameObject target) { }
	/// <summary>
	/// Character.OnWakeUp calls this, then UnsetStatic on the same form.
	/// </summary>
	public virtual void OnWakeUp(GameObject waker) { }
	public virtual void OnWeaponEmpty() { }
	public virtual void Select() { }
	public virtual void SetStatic() { }
	public virtual void StartJump() { }
	public virtual void StartSpit() { }
	public virtual void StopSpit() { }
	public virtual void UnsetStatic() { }
	public virtual void WillExplodeNearby(Vector3 position, float radius) { }
}
