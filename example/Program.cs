/*
 * Plays a short level step by step: it places two zombies, a tank-form zombie, a destructible wall
 * and a human, then alternates runs of frames with the calls the engine or the player would make,
 * and prints every character's state after each step. Print is a local function that reads the
 * variables above it, so it runs only after they are assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The start: a small level played as the engine would play it, printing what the scripts do.
ZombieBehaviour zombie = Scene.Zombie(0, new Dictionary<string, object> { ["Glow"] = true });
ZombieBehaviour sleeper = Scene.Zombie(-8, new Dictionary<string, object> { ["Static"] = true });
ZombieBehaviour placedTank = Scene.Zombie(20, new Dictionary<string, object> { ["Start Mutation"] = StartMutation.Tank }, tank: true);
// The tank is reached through Character.Behaviour, the form that is enabled after loading, and the
// cast needs that form to be a TankBehaviour.
TankBehaviour tank = (TankBehaviour)placedTank.Character.Behaviour;
Scene.Wall(22, 0, destructible: true);
HumanBehaviour human = Scene.Human(5, new Dictionary<string, object> { ["Health"] = 30f });
Print("level loaded");

Scene.Frames(0.5f, zombie, tank, human);
Print("0.5 s of frames");

Scene.Enter(zombie.Vision, human);
Print("a human enters the zombie's vision");
// Only the components passed here get FixedUpdate and Update. The static zombie is never passed,
// so it runs no frames at all.
Scene.Frames(1, zombie, human);
Print("1 s later: in range, the zombie attacks");
for (int swing = 1; swing <= 3; swing++)
{
	zombie.OnAttackHit();
	zombie.OnAttackStop();
	Print($"attack animation's hit and end events, swing {swing}");
	Scene.Frames(0.1f, zombie, human);
}

tank.OnStuck();
Print("the tank is stuck before the destructible wall tile: it attacks itself");
tank.OnAttackHit();
tank.OnAttackStop();
Print("the tank's attack hit and end events");

zombie.Mutate(Scene.Runner);
Scene.Frames(1, zombie, tank);
Print("the player gives the zombie the runner mutation; 1 s later");
// RunnerMutation's Duration defaults to 5, so the 1 + 6 = 7 s of frames after Mutate run past it.
Scene.Frames(6, zombie, tank);
Print("6 s later: the run is over");

void Print(string what)
{
	Console.WriteLine($"-- {what} (t = {Time.time:0.00} s)");
	var characters = new (string, CharacterBehaviour)[] { ("zombie", zombie), ("static zombie", sleeper), ("tank", tank), ("human", human) };
	foreach ((string name, CharacterBehaviour c) in characters)
	{
		string dead = c.Health.IsDead ? ", dead" : "";
		Console.WriteLine($"   {name,-13} {c.State,-9} {c.Mover.State,-8} {c.Mover.CurrentSpeed,-6} at {c.transform.position}, hp {c.Health.Hp}{dead}");
	}
	ZombiesRemainingCondition remaining = ComponentSingleton<EndGameCondition>.Instance.ZombiesRemainingCondition;
	Console.WriteLine($"   zombies remaining {remaining.Remaining.Count} (+{remaining.StaticCount} static), DNA {ComponentSingleton<MutationSelector>.Instance.Dna}");
}
