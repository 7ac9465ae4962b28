using UnityEngine;

/// <summary>The menu where the player aims a zombie's spit; confirming makes it spit and closes the menu.</summary>
public class SpitMenu : MonoBehaviour
{
	public ZombieBehaviour Zombie { get; private set; }

	public void Open(ZombieBehaviour zombie)
	{
		Zombie = zombie;
	}

	public void OnConfirm()
	{
		Zombie.Spit(Zombie.Mutation.Effect as SpitMutation);
		ComponentSingleton<GamePoolManager>.Instance.Despawn(transform);
	}
}
