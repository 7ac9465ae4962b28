using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's singletons and the engine's clock are shared: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What the tests read of the level, and the engine events they play.</summary>
internal static class Level
{
	public static readonly Vector3 Left = Vector3.forward.Invert();
	public static ZombiesRemainingCondition Zombies => ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition;
	public static GamePoolManager Pool => ComponentSingleton<GamePoolManager>.Instance;
	public static int Dna => ComponentSingleton<MutationSelector>.Instance.Dna;

	public static Dictionary<string, object> Values(params (string label, object value)[] values)
	{
		return values.ToDictionary(v => v.label, v => v.value);
	}

	public static ZombieBehaviour Sleeper(float x = 0)
	{
		return Scene.Zombie(x, Values(("Static", true), ("Visible When Static", false)));
	}

	public static TankBehaviour Tank(float x)
	{
		return (TankBehaviour)Scene.Zombie(x, Values(("Start Mutation", StartMutation.Tank)), tank: true).Character.Behaviour;
	}

	/// <summary>The physics lands the character at that velocity.</summary>
	public static void Land(CharacterBehaviour character, float velocity)
	{
		character.Mover.IsGrounded = true;
		character.OnHitGround(velocity);
	}

	/// <summary>The objects spawned on the parent under that name.</summary>
	public static GameObject[] Spawned(Component parent, string name)
	{
		return Object.FindObjectsOfType<Transform>().Where(t => t.parent == parent.transform && t.gameObject.name == name).Select(t => t.gameObject).ToArray();
	}
}
