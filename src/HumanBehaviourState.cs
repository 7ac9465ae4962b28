using DG.Tweening;
using UnityEngine;

/// <summary>The game's shared settings.</summary>
public static class GameConf
{
	/// <summary>The DNA a human gives when it dies.</summary>
	public const int AdnGain = 10;
}

/// <summary>HumanBehaviour's state and parts, and its joining the level. No human AI runs here.</summary>
[RequireComponent(typeof(AlertReporter))]
public partial class HumanBehaviour
{
	public Timer AlertedTimer;
	public Timer AlertRelayTimer;
	public Timer IgnoreHumanAlertTimer;
	public Timer FleeingTimer;
	public Timer ScaredTimer;
	public Timer FlipTimer;
	public Timer ScreamedTimer;
	public Timer TargetLostTimer;
	public Timer FleeChangeDirection;
	public bool fleeingExplosion;
	public bool InvertRiseDirection;
	public bool SetScaredOnAlert;
	public bool WasMoving;
	public bool IsGrabbed;
	public bool cornered;
	public bool IsVip;
	public int RandomFlipSeed;
	public float previousDeviationAngle;
	public GameObject previousDanger;
	public GameObject alerter;
	public Vector3? alertPosition;
	public Parameters lastDamages;

	public VisionCone VisionCone => Vision as VisionCone;
	public AlertReporter AlertReporter => GetComponent<AlertReporter>();
	public HumanAnimationController HumanAnimation => GetComponentInChildren<HumanAnimationController>();
	public Patroller Patroller => Character.Components.Patroller;

	public override void OnGameObjectDeserialized()
	{
		base.OnGameObjectDeserialized();
		Health.SetInvincible(IsInvincible);
		ComponentSingleton<EndGameCondition>.Instance.KillHumanCondition.Add(this);
	}

	/// <summary>Held, and stopped, by the zombie that grabs it when Grabbed On Attacked is on.</summary>
	public override void OnGrabbed(Transform assailant)
	{
		if (GrabbedOnAttacked)
		{
			IsGrabbed = true;
			Mover.Stop();
		}
	}

	public void StopMovingAttack()
	{
		Attacker.RemoveTarget();
	}

	public void StopAimTweens()
	{
		DOTween.Kill(VisionCone.transform);
	}
}
