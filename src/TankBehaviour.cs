/*
 * Drives a tank-type zombie by overriding ZombieBehaviour hooks for movement, combat and mutation
 * effects. A runner mutation starts a dash: EnableDash(true) switches the default speed to sprint,
 * StartDash starts dashTimer and spawns a dash breaker, and FixedUpdate ends the dash when the
 * timer completes. DashSlide sets Decelerating, which makes FixedUpdate slow the mover each
 * physics step and makes the next landing stop the dash. FixedUpdate also keeps a dash breaker
 * alive whenever the mover sprints at a sprint default. On despawn, the nested reset class clears
 * dash state and returns pooled objects.
 */
using System;
using Rotorz.Tile;
using UnityEngine;

[RequireComponent(typeof(TankAnimationController))]
public class TankBehaviour : ZombieBehaviour
{
    /// <summary>
    /// Reset returns this object to the pool and nulls it.
    /// </summary>
    [NonSerialized] public Trigger AttackTrigger;
    [NonSerialized] public TankMutation TankMutation;
    /// <summary>
    /// Pooled object that exists only while sprinting or dashing; null means none is out, which
    /// FixedUpdate and DespawnDashBreaker rely on.
    /// </summary>
    [NonSerialized] private GameObject dashBreaker;
    protected TankAnimationController TankAnimation;
    private Timer dashTimer;
    /// <summary>
    /// Mask with only bit 15 set, so the stuck raycasts hit that one layer.
    /// </summary>
    private static LayerMask walls = 1 << 15;

    /// <summary>
    /// FixedUpdate sets this to true when it spawns a dash breaker for a sprint that did not come
    /// through StartDash.
    /// </summary>
    [SerializeInEditorAttribute("Enable if default sprint Tank", true)]
    public bool TankCantRun { get; private set; }

    public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
    {
        base.OnMutationStart(mutation, playAnimation);
        // The cast yields null for other transformation types, and other members read TankMutation
        // without a check, so this must run before any dash, scream, jump or sacrifice call.
        TankMutation = Mutation.Transformation as TankMutation;
        DefaultAttackRange = Attacker.AttackRange;
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        TankAnimation = AnimationController as TankAnimationController;
    }

    public override void InitializeDefaultSpeed()
    {
        // Tanks default to walking; only EnableDash(true) raises the default to sprint.
        if (Mover != null)
            DefaultSpeed = MoveSpeed.Walk;
    }

    public override void OnSpawn(Parameters param)
    {
        // empty
    }

    public override void SetStatic()
    {
        base.SetStatic();
        // Plays the static pose only if the base call actually left the tank static.
        if (IsStatic)
            TankAnimation.PlayStatic();
    }

    public override void UnsetStatic()
    {
        base.UnsetStatic();
        Unfreeze();
        IgnoredByAttacker(false);
        EnableSenses(true);
    }

    public override void OnStuck()
    {
        if (Frozen)
            return;
        // The origin is one unit behind the position along local right, so each 1.75-long ray
        // reaches 0.75 past it.
        var right = transform.TransformDirection(Vector3.right);
        var rayOrigin = transform.position - right;
#pragma warning disable S1067
        // Probes four heights, from 0.5 to 3.5 in steps of 1. A destructible tile at any of them
        // counts as the blocker.
        if (IsStuckDestructible(rayOrigin + Vector3.up * 0.5f, right)
            || IsStuckDestructible(rayOrigin + Vector3.up * 1.5f, right)
            || IsStuckDestructible(rayOrigin + Vector3.up * 2.5f, right)
            || IsStuckDestructible(rayOrigin + Vector3.up * 3.5f, right))
#pragma warning restore S1067
        {
            Mover.Stop();
            // Targeting itself sends it down the self-attack path in OnTargetAcquired and
            // OnAttackHit.
            Attacker.SetTarget(transform);
        }
        else
        {
            // With no destructible tile in the way, it turns around with no speed.
            Mover.Move(Mover.Orientation.Invert(), MoveSpeed.None);
        }
    }

    public override void OnHitWall(Vector2 normal)
    {
        // Walls get special handling only while the Run mutation is active.
        if (Mutation.EffectType != MutationType.Run)
        {
            base.OnHitWall(normal);
            return;
        }

        if (!Mover.IsGrounded)
        {
            Mover.ResetVelocity();
            Mover.Fall();
            // In the air, it drops its velocity, falls and is pushed off the wall along its
            // normal.
            Body.AddForce(normal, ForceMode2D.Impulse);
            return;
        }

        Mover.SnapHorizontalPosition();
        EnableDash(false);
        EnableSenses(false);
        // On the ground, the dash ends with senses left off until the stop animation completes.
        TankAnimation.PlayDashStop(true);
    }

    private bool IsStuckDestructible(Vector2 origin, Vector2 direction)
    {
#pragma warning disable S3878
        // The hits go into the shared CastCheck buffer, so index 0 must be read before any other
        // cast reuses it.
        var wallHit = Physics2D.RaycastNonAlloc(origin, direction, DetectionHelper.CastCheck, 1.75f, walls) > 0;
#pragma warning restore S3878
        if (!wallHit) return false;
        var tile = GameManager.Instance.GameplayTiles.ClosestTileIndexFromWorld(DetectionHelper.CastCheck[0].collider.transform.position);
        var tileData = GameManager.Instance.GameplayTiles.GetTileOrNull(tile);
        // A tile counts only if it exists, is not empty and has the Destructible user flag.
        return tileData != null && !tileData.Empty && tileData.GetUserFlag(Tile.UserFlag.Destructible);
    }

    public override void OnTargetAcquired()
    {
        if (!Frozen && Attacker.IsSelfAttack())
            Attacker.StartAttack();
    }

    public override void OnAttackHit()
    {
        if (Frozen)
            return;
        if (Attacker.IsSelfAttack())
        {
            AttackTrigger.StartManualTrigger();
            // Self-attacks fire the trigger and deal a tenth of the damage to the self target; for
            // example, Damage 40 applies 4.
            Attacker.ApplyDamage(Attacker.SelfTarget, Attacker.Damage * 0.1f);
            return;
        }
        Attacker.AttackHit();
    }

    public override void OnAttackStop()
    {
        if (Frozen)
            return;
        // It drops the target if it was itself or is already gone, then re-aims and resumes its
        // default speed.
        if (Attacker.IsSelfAttack() || !Attacker.HasTarget())
            Attacker.RemoveTarget();
        Attacker.Aim();
        Mover.Move(DefaultSpeed);
    }

    public override void OnHitGround(float velocity)
    {
        if (Exploding)
            return;
        Unfreeze();
        // Fall damage is applied first; if it kills the tank, nothing else runs.
        ApplyFallDamage(velocity);
        if (!Health.IsDead)
        {
            // A jump landing stops the tank with senses off, and a run landing without
            // deceleration leaves the dash running. Any other landing either stops a decelerating
            // dash or stops the tank with senses back on.
            if (Mutation.EffectType == MutationType.Jump || (Mutation.EffectType == MutationType.Run && !Decelerating))
            {
                if (Mutation.EffectType == MutationType.Jump)
                {
                    EnableSenses(false);
                    Mover.Stop();
                }
            }
            else
            {
                if (Decelerating)
                {
                    StopDash();
                    return;
                }
                EnableSenses(true);
                Mover.Stop();
            }
        }
    }

    public override void AfterHitGround()
    {
        // During a run, senses stay under dash control, but movement always resumes at the default
        // speed.
        if (Mutation.EffectType != MutationType.Run)
            EnableSenses(true);
        Mover.Move(DefaultSpeed, true);
    }

    protected override void CancelClimb()
    {
        ZombieAnimation.ResetStepping();
        Mover.Fall();
    }

    public override void StopJump()
    {
        base.StopJump();
        // Each jump end spawns the tank's jump explosion at its transform.
        TankMutation.TankJumpExplosion.CreateGameObject(transform);
    }

    public override void StartSpit()
    {
        // empty
    }

    public override void OnSpit()
    {
        SpitMutation.Tank.LaunchProjectile(transform);
    }

    public override void OnDamage(Parameters lastDamages = null)
    {
        if (Frozen)
            return;
        // Under the Explode mutation, any damage kills at once and credits the Attacker found
        // under the "Attacker" transform. This needs parameters carrying both keys, so the null
        // default would fail here.
        if (Mutation.EffectType == MutationType.Explode)
        {
            Assailant = lastDamages.GetValue<Transform>("Attacker").GetComponentInChildren<Attacker>();
            DamageType damageType = lastDamages.GetValue<DamageType>("DamageType");
            Health.Kill(Assailant.SelfTarget, damageType);
        }
    }

    public override void ApplyScreamerEffect(ScreamerMutation mutation)
    {
        // The screamer effect freezes the tank, blinds it, drops its target and halts it.
        Freeze();
        EnableSenses(false);
        Attacker.RemoveTarget();
        Mover.Stop();
    }

    public override void ApplySacrificeEffect(SacrificeMutation mutation)
    {
        Sacrifice(TankMutation.DnaGain);
    }

    public override void ApplyBoomerEffect(BoomerMutation mutation)
    {
        AlertExplosion(mutation);
        Explode(TankMutation.Explosion);
    }

    public override void ApplyRunnerEffect(RunnerMutation mutation)
    {
        EnableDash(true);
        TankAnimation.PlayDashStart();
    }

    public void TankScream()
    {
        var screamDetection = TankMutation.TankScream.CreateGameObject(transform).GetComponent<BoxDetection>();
        screamDetection.Origin = Vision.transform;
        screamDetection.CheckObstaclesOrigin = Vision.transform;
        // The box is offset by half its width plus 0.5 along local right, so it starts just ahead;
        // for example, a width of 6 gives an offset of 3.5.
        screamDetection.Offset = transform.TransformDirection(new Vector3(TankMutation.TankScreamSize.x / 2 + 0.5f, 0));
        screamDetection.Size = TankMutation.TankScreamSize;
    }

    public void DashSlide()
    {
        // While this flag is set, FixedUpdate decelerates toward None at 6.5, and the next
        // OnHitGround calls StopDash.
        Decelerating = true;
    }

    public void StartDash()
    {
        // FixedUpdate polls this timer to end the dash.
        dashTimer.Start(TankMutation.DashDuration);
        Mover.SetSpeed(DefaultSpeed);
        dashBreaker = TankMutation.SpawnDashBreaker(this, new Vector2(2.25f, 2.9f), new Vector2(0.7f, 1.5f));
    }

    public void StopDash()
    {
        // Cancelling the mutation effect first means later Run checks no longer hold once the dash
        // is off.
        Mutation.CancelEffect();
        EnableDash(false);
    }

    public override void CancelRunnerEffect()
    {
        EnableDash(false);
    }

    public override void OnFall()
    {
        // While running, a fall only makes the tank targetable again and skips the base fall
        // handling.
        if (Mutation.EffectType == MutationType.Run)
        {
            IgnoredByAttacker(false);
            return;
        }
        base.OnFall();
    }

    public override void AfterStepping(bool move)
    {
        EnableSenses(true);
        if (move)
        {
            Mover.Move(MoveSpeed.None, true);
#pragma warning disable S3878
            // The ray starts 1.2 above the tank and is 1.5 long, so it finds ground up to 0.3
            // below its feet and snaps onto it.
            var groundHit = Physics2D.RaycastNonAlloc(transform.position + Vector3.up * 1.2f,
                Vector2.down, DetectionHelper.CastCheck, 1.5f, Mover.GroundLayers) > 0;
#pragma warning restore S3878
            if (groundHit)
                transform.position = DetectionHelper.CastCheck[0].point;
            Mover.IsGrounded = true;
        }
    }

    public void AfterDash()
    {
        Mutation.CancelEffect();
        EnableDash(false);
        Mover.Move(DefaultSpeed);
    }

    private void EnableDash(bool state)
    {
        Mover.Stop();
        // Senses are off while dashing and back on afterwards.
        EnableSenses(!state);
        DefaultSpeed = state ? MoveSpeed.Sprint : MoveSpeed.Walk;
        // Stopping the timer here clears any earlier dash, and StartDash restarts it. The breaker
        // is despawned only when disabling the dash.
        dashTimer.Stop();
        Decelerating = false;
        if (!state)
            DespawnDashBreaker();
    }

    private void FixedUpdate()
    {
        if(Mutation.EffectType == MutationType.Run)
        {
            if (Decelerating)
                Mover.DecelerateTo(MoveSpeed.None, 6.5f);

            // A completed timer is ignored while stepping, so the dash ends only after the step
            // finishes.
            if (dashTimer.IsComplete() && Mover.State != MoveableState.Stepping)
            {
                dashTimer.Stop();
                // On the ground, the ending goes through the dash-stop animation; in the air,
                // AfterDash ends the dash at once.
                if (Mover.IsGrounded)
                {
                    TankAnimation.PlayDashStop();
                    return;
                }
                AfterDash();
            }
        }

        // This check runs regardless of the mutation, so any sustained sprint gets a breaker and
        // any other speed removes it.
        if (Mover.DefaultSpeed == MoveSpeed.Sprint && Mover.CurrentSpeed == MoveSpeed.Sprint)
        {
            if (dashBreaker == null)
            {
                TankCantRun = true;
                EnableSenses(false);
                dashBreaker = TankMutation.SpawnDashBreaker(this, new Vector2(2.25f, 2.9f), new Vector2(0.7f, 1.5f));
            }
        }
        else if (dashBreaker != null)
        {
            DespawnDashBreaker();
        }
    }

    private void DespawnDashBreaker()
    {
        // The null guard makes repeated calls harmless.
        if (dashBreaker != null)
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(dashBreaker.transform);
            dashBreaker = null;
        }
    }

    private void OnDespawned()
    {
        // Restores the saved state through ResetTankBehaviour when the pool despawns the object.
        Reset<ResetTankBehaviour, TankBehaviour>(this);
    }

    public override IResetComponent<BaseComponent> Save()
    {
        ResetTankBehaviour retVal = new ResetTankBehaviour();
        retVal.Save(this);
        return retVal;
    }

    protected class ResetTankBehaviour : ResetZombieBehaviour, IResetComponent<TankBehaviour>
    {
        public void Save(TankBehaviour component)
        {
            base.Save(component);
        }

        public void Reset(TankBehaviour component)
        {
            base.Reset(component);
            // Beyond the base reset, this clears the mutation reference, the dash timer and
            // deceleration, and returns the breaker and attack trigger to the pool.
            component.TankMutation = null;
            component.dashTimer.Stop();
            component.Decelerating = false;
            component.DespawnDashBreaker();
            if (component.AttackTrigger != null)
            {
                ComponentSingleton<GamePoolManager>.Instance.Despawn(component.AttackTrigger.transform);
                component.AttackTrigger = null;
            }
        }
    }
}
