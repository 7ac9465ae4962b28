using System.Linq;
using UnityEngine;

public enum MutationType
{
	None,
	Explode,
	Run,
	Scream,
	Sacrifice,
	Jump,
	Spit,
	Tank
}

public enum StartMutation
{
	None,
	Climber,
	Tank
}

/// <summary>
/// Applies the player's mutations to a character: a tank mutation turns it into its tank form for good,
/// any other runs as its effect until cancelled. StartMutation is applied when the level starts.
/// </summary>
public class MutationController : BaseComponent
{
	/// <summary>The tank mutation that StartMutation.Tank applies.</summary>
	public TankMutation TankMutation;

	[SerializeInEditor("Start Mutation")]
	public StartMutation StartMutation { get; private set; }
	public CharacterMutation Effect { get; private set; }
	public CharacterMutation Transformation { get; private set; }
	public MutationType EffectType => Effect == null ? MutationType.None : Effect.Type;
	private Character Character => GetComponent<Character>();

	public override void OnGameObjectDeserialized()
	{
		if (StartMutation == StartMutation.Tank)
		{
			Mutate(TankMutation);
		}
	}

	/// <summary>Refuses while an effect runs, or a tank mutation for a character with no tank form.</summary>
	public bool CanUseMutation(CharacterMutation mutation)
	{
		return Effect == null && (!(mutation is TankMutation) || Character.MutationBehaviours.Any(form => form is TankBehaviour));
	}

	/// <summary>With events, the form hears the mutation start and end before its effect applies.</summary>
	public void Mutate(CharacterMutation mutation, bool sendEvents = true)
	{
		if (mutation is TankMutation tankMutation)
		{
			Transformation = mutation;
			foreach (CharacterBehaviour form in Character.MutationBehaviours)
			{
				form.enabled = form is TankBehaviour;
			}
			TankBehaviour tank = (TankBehaviour)Character.Behaviour;
			tank.AttackTrigger = ComponentSingleton<GamePoolManager>.Instance.Spawn(tankMutation.AttackTrigger, tank.transform).GetComponent<Trigger>();
		}
		else
		{
			Effect = mutation;
		}
		CharacterBehaviour behaviour = Character.Behaviour;
		if (sendEvents)
		{
			behaviour.OnMutationStart(mutation, true);
			behaviour.AfterMutation(true);
		}
		behaviour.ApplyMutationEffect(mutation);
	}

	public void CancelEffect()
	{
		Effect = null;
	}
}
