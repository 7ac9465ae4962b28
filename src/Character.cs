using System;
using UnityEngine;

/// <summary>The parts of a character that its forms reach, on the character and its children.</summary>
public class CharacterComponents
{
	private readonly Component character;

	public CharacterComponents(Component character)
	{
		this.character = character;
	}

	public Mover Mover => character.GetComponent<Mover>();
	public Attacker Attacker => character.GetComponent<Attacker>();
	public Health Health => character.GetComponent<Health>();
	public FallDamage FallDamage => character.GetComponent<FallDamage>();
	public Climber Climber => character.GetComponent<Climber>();
	public MutationController Mutation => character.GetComponent<MutationController>();
	public Tags Tags => character.GetComponent<Tags>();
	public EndGameTarget EndGameTarget => character.GetComponent<EndGameTarget>();
	public Rigidbody2D Body => character.GetComponent<Rigidbody2D>();
	public CapsuleCollider2D Capsule => character.GetComponent<CapsuleCollider2D>();
	public CharacterAssetInfo Asset => character.GetComponent<CharacterAssetInfo>();
	public Patroller Patroller => character.GetComponent<Patroller>();
	public CharacterAnimationController AnimationController => character.GetComponentInChildren<CharacterAnimationController>();
	public Vision Vision => character.GetComponentInChildren<Vision>();
	public DangerZone DangerZone => character.GetComponentInChildren<DangerZone>();
	public Trigger StaticTrigger => character.GetComponentInChildren<Trigger>();
	public PointLightSettings Light => character.GetComponentInChildren<PointLightSettings>();
	public CharacterHighlight Highlight => character.GetComponentInChildren<CharacterHighlight>();
}

/// <summary>
/// A character: one object with its parts and its forms, one CharacterBehaviour a form. The enabled form
/// is its Behaviour, which the calls made on the character are handed to.
/// </summary>
public class Character : MonoBehaviour
{
	public CharacterComponents Components { get; private set; }
	public CharacterAnimationController AnimationController => Components.AnimationController;
	public CharacterBehaviour[] MutationBehaviours => GetComponents<CharacterBehaviour>();
	public CharacterBehaviour Behaviour => Array.Find(MutationBehaviours, form => form.enabled);

	private void Awake()
	{
		Components = new CharacterComponents(this);
	}

	/// <summary>Wakes the character; once awake it is no longer static.</summary>
	public void OnWakeUp(GameObject waker = null)
	{
		Behaviour.OnWakeUp(waker);
		Behaviour.UnsetStatic();
	}

	public void AfterStepping(bool move)
	{
		Behaviour.AfterStepping(move);
	}

	public void StartSpit()
	{
		Behaviour.StartSpit();
	}

	public void StartJump()
	{
		Behaviour.StartJump();
	}

	public void OnSacrificeStart()
	{
		Behaviour.OnSacrificeStart();
	}

	public void OnGrabbed(Transform assailant)
	{
		Behaviour.OnGrabbed(assailant);
	}
}
