using System.Collections.Generic;
using UnityEngine;

/// <summary>The zombies still in play; the static ones are counted apart until they wake.</summary>
public class ZombiesRemainingCondition
{
	public HashSet<GameObject> Remaining { get; } = new HashSet<GameObject>();
	public int StaticCount { get; private set; }

	public void Add(GameObject zombie)
	{
		Remaining.Add(zombie);
	}

	public void AddStatic()
	{
		StaticCount++;
	}

	public void WakeZombie()
	{
		StaticCount--;
	}

	public void Kill(GameObject zombie)
	{
		Remaining.Remove(zombie);
	}
}

/// <summary>The humans still to kill; a human joins when the level starts.</summary>
public class KillHumanCondition
{
	public HashSet<HumanBehaviour> Humans { get; } = new HashSet<HumanBehaviour>();

	public void Add(HumanBehaviour human)
	{
		Humans.Add(human);
	}

	public void Remove(HumanBehaviour human)
	{
		Humans.Remove(human);
	}
}

/// <summary>What ends the level.</summary>
public class EndGameCondition : MonoBehaviour
{
	public ZombiesRemainingCondition ZombiesRemainingCondition { get; } = new ZombiesRemainingCondition();
	public KillHumanCondition KillHumanCondition { get; } = new KillHumanCondition();
}
