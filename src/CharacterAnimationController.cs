using UnityEngine;

/// <summary>The sprite that draws a character.</summary>
public class CharacterAnimator
{
	public SpriteRenderer Sprite;
	public Renderer Renderer => Sprite;
}

/// <summary>
/// Plays a character's animations. With no renderer here it records the one it plays; the host plays
/// the animations' events.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class CharacterAnimationController : MonoBehaviour
{
	public CharacterAnimator Animator { get; private set; }
	public string Playing { get; protected set; }

	private void Awake()
	{
		Animator = new CharacterAnimator { Sprite = GetComponent<SpriteRenderer>() };
	}

	/// <summary>Ends the animation that holds the others off.</summary>
	public void CancelPreventOtherAnimation()
	{
		Playing = null;
	}
}
