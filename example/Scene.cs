/*
 * Builds a level without the engine. The static constructor sets up the gameplay tiles and a wide
 * ground box before anything is placed. Zombie, Human and Wall create objects, add the game's
 * components and child sensors, then hand each placed object to the level loader and send it
 * Start. Frames and Enter play the engine's part by sending messages to the objects given. The
 * mutations are shared static instances, and their prefabs are inactive objects made here.
 */
using System;
using System.Collections.Generic;
using Rotorz.Tile;
using UnityEngine;

/// <summary>
/// The engine's part, for the example and the tests: places characters and walls as a level would, from
/// the game's classes, with the mutations' assets and prefabs, and runs frames.
/// </summary>
public static class Scene
{
	public const int WallLayer = 15;
	/// <summary>
	/// One instance of each mutation is shared by every character placed here.
	/// </summary>
	public static readonly RunnerMutation Runner = new RunnerMutation();
	public static readonly BoomerMutation Boomer = new BoomerMutation { Explosion = Explosion("Explosion"), AlertExplosion = Prefab("AlertExplosion", typeof(SphereDetection)) };
	public static readonly ScreamerMutation Screamer = new ScreamerMutation { Scream = new ScreamAsset { Prefab = Prefab("Scream"), Effect = Prefab("ScreamEffect"), OriginOffset = new Vector3(0.5f, 1.5f) } };
	public static readonly SacrificeMutation Sacrifice = new SacrificeMutation();
	public static readonly JumpMutation Jump = new JumpMutation();
	public static readonly SpitMutation Spit = new SpitMutation { Basic = Projectile("Spit"), Tank = Projectile("TankSpit") };
	public static readonly TankMutation Tank = new TankMutation
	{
		Explosion = Explosion("TankExplosion"),
		TankJumpExplosion = Explosion("TankJumpExplosion"),
		TankScream = new ScreamAsset { Prefab = Prefab("TankScream", typeof(BoxDetection)) },
		DashBreaker = Prefab("DashBreaker", typeof(BoxDetection)),
		AttackTrigger = Prefab("AttackTrigger", typeof(Trigger))
	};

	/// <summary>
	/// Runs before Scene is first used, so the tiles and ground exist before any character is
	/// placed. The ground box is 1 high and centred at y = -0.5, so its top is at y = 0, the height
	/// Place puts characters at.
	/// </summary>
	static Scene()
	{
		GameManager.Instance.GameplayTiles = new GameObject("Tiles").AddComponent<TileSystem>();
		GameManager.Instance.GameplayTiles.transform.position = new Vector3(0, 0.5f);
		GameObject ground = new GameObject("Ground") { layer = WallLayer };
		ground.transform.position = new Vector3(0, -0.5f);
		ground.AddComponent<BoxCollider2D>().size = new Vector2(100000, 1);
	}

	/// <summary>A zombie placed at x with the level's values; with a tank form too when tank.</summary>
	public static ZombieBehaviour Zombie(float x, Dictionary<string, object> values = null, bool tank = false)
	{
		GameObject zombie = Place("Zombie", x, 0);
		if (tank)
		{
			// Adding either form also adds the components CharacterBehaviour requires, so the
			// GetComponent calls below find them. The tank form is added disabled, which leaves
			// the zombie form as the only enabled one.
			zombie.AddComponent<TankBehaviour>().enabled = false;
		}
		ZombieBehaviour behaviour = zombie.AddComponent<ZombieBehaviour>();
		zombie.GetComponent<Tags>().AddTags(Tag.Zombie);
		zombie.GetComponent<MutationController>().TankMutation = Tank;
		zombie.GetComponent<CharacterAssetInfo>().Asset = new ZombieAsset { name = "Zombie" };
		Child(zombie, "Vision", typeof(Vision));
		Child(zombie, "DangerZone", typeof(DangerZone));
		// The static trigger sends WakeUp to its own zombie. It and the light start inactive.
		Trigger trigger = (Trigger)Child(zombie, "StaticTrigger", typeof(Trigger));
		trigger.Signal = "WakeUp";
		trigger.Receivers = new[] { zombie };
		trigger.SetActive(false);
		PointLightSettings light = (PointLightSettings)Child(zombie, "Light", typeof(PointLightSettings));
		light.LightPrefab = Prefab("PointLight");
		light.SetActive(false);
		// Loading comes last, after every child exists, so the level values and Start see the
		// whole character.
		Load(zombie, values);
		return behaviour;
	}

	public static HumanBehaviour Human(float x, Dictionary<string, object> values = null)
	{
		GameObject human = Place("Human", x, Layer.Human.ToLayer());
		HumanBehaviour behaviour = human.AddComponent<HumanBehaviour>();
		// No human AI runs here: humans stand where they are placed.
		behaviour.Mover.MoveOnStart = false;
		human.GetComponent<Tags>().AddTags(Tag.Human);
		Child(human, "Vision", typeof(VisionCone));
		Child(human, "Sprite", typeof(HumanAnimationController));
		Load(human, values);
		return behaviour;
	}

	/// <summary>A wall tile at that column and row, with its box on the walls' layer.</summary>
	public static void Wall(int column, int row, bool destructible)
	{
		GameObject wall = Place("Wall", column, WallLayer);
		// Place sets x to the column, and y is raised by half a tile. A row-0 wall with the
		// default 1 by 1 box then spans y 0 to 1, right above the ground.
		wall.transform.position = new Vector3(column, row + 0.5f);
		wall.AddComponent<BoxCollider2D>();
		// Destructible is flag 1, so a destructible tile gets UserFlags = 1 << 1 = 2. TileIndex
		// takes the row first.
		int flags = destructible ? 1 << Tile.UserFlag.Destructible : 0;
		GameManager.Instance.GameplayTiles.SetTile(new TileIndex(row, column), new TileData { UserFlags = flags });
	}

	/// <summary>Runs the frames of that many seconds: Time advanced, then FixedUpdate and Update sent.</summary>
	public static void Frames(float seconds, params Component[] objects)
	{
		// The 0.001 margin keeps float drift from adding a frame. From t = 0 with a 0.1 s step,
		// 0.5 s gives end = 0.499 and five frames, even if the summed time lands just under 0.5.
		for (float end = Time.time + seconds - 0.001f; Time.time < end;)
		{
			Time.time += Time.fixedDeltaTime;
			// Every object gets FixedUpdate before any gets Update, in the order passed.
			// SendMessage reaches each component on the object.
			Array.ForEach(objects, o => o.gameObject.SendMessage("FixedUpdate"));
			Array.ForEach(objects, o => o.gameObject.SendMessage("Update"));
		}
	}

	/// <summary>The engine's trigger enter: the other's collider enters the sensor's trigger.</summary>
	public static void Enter(Component sensor, Component other)
	{
		sensor.gameObject.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
	}

	private static void Load(GameObject placed, Dictionary<string, object> values)
	{
		// A null values dictionary loads as an empty one. Start is sent only after loading, so it
		// sees the loaded values.
		LevelLoader.Load(placed, values ?? new Dictionary<string, object>());
		placed.SendMessage("Start");
	}

	private static GameObject Place(string name, float x, int layer)
	{
		GameObject placed = new GameObject(name) { layer = layer };
		placed.transform.position = new Vector3(x, 0);
		return placed;
	}

	private static Component Child(GameObject parent, string name, Type component)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child.AddComponent(component);
	}

	private static Transform Prefab(string name, Type component = null)
	{
		GameObject prefab = new GameObject(name);
		if (component != null)
		{
			prefab.AddComponent(component);
		}
		prefab.SetActive(false);
		return prefab.transform;
	}

	private static ExplosionAsset Explosion(string name) => new ExplosionAsset { Prefab = Prefab(name) };
	private static SpitProjectile Projectile(string name) => new SpitProjectile { Prefab = Prefab(name), SpitMenuPrefab = Prefab("SpitMenu", typeof(SpitMenu)) };
}
