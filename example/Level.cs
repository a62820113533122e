using System.Linq;
using UnityEngine;

/// <summary>
/// The level, built in code with the values a scene would hold, and the host's physics that the engine stand-in
/// leaves out. The example and the tests play the same level.
/// </summary>
public static class Level
{
	public const float FrameTime = 0.02f;
	public const int RoadLayer = 8;
	public const int CarLayer = 9;
	// the car's height when its wheels stand on the road
	private const float RideHeight = 0.6f;
	private const float Gravity = 9.81f;

	// Clears the scene and the clock and builds the level; returns the player's car.
	public static PlayerVehicle Build()
	{
		Engine.Clear();

		// the road, with an ice patch on its left half further on
		Box("Road", new Vector3(0f, -0.5f, 500f), new Vector3(40f, 1f, 1200f)).layer = RoadLayer;
		GameObject ice = Box("Ice", new Vector3(-5f, -0.49f, 700f), new Vector3(10f, 1f, 40f));
		ice.layer = RoadLayer;
		ice.tag = "Ice";

		GameObject car = new GameObject("Car");
		car.tag = "VEHICLE";
		car.layer = CarLayer;
		car.transform.position = new Vector3(0f, RideHeight, 0f);
		car.AddComponent<Rigidbody>();
		BoxCollider chassis = car.AddComponent<BoxCollider>();
		chassis.center = new Vector3(0f, 0.5f, 0f);
		chassis.size = new Vector3(2f, 0.8f, 4.4f);
		car.AddComponent<AudioSource>();
		car.AddComponent<DontGoThroughThings>();
		PlayerVehicle player = car.AddComponent<PlayerVehicle>();
		player.wheelCastMask.value = 1 << RoadLayer;

		// wheels FL, FR, BL, BR; each mesh turns under its own steering pivot
		WheelCollider[] wheels = new WheelCollider[4];
		player.wheelTransforms = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			Vector3 place = new Vector3(i % 2 == 0 ? -0.9f : 0.9f, 0f, i < 2 ? 1.4f : -1.4f);
			wheels[i] = Child(car, "Wheel" + i, place).AddComponent<WheelCollider>();
			wheels[i].radius = 0.4f;
			wheels[i].suspensionDistance = 0.3f;
			GameObject mesh = Child(Child(car, "Pivot" + i, place), "Mesh" + i, Vector3.zero);
			mesh.AddComponent<Renderer>().material = new Material();
			player.wheelTransforms[i] = mesh.transform;
		}
		player.FrontLeftWheel = wheels[0];
		player.FrontRightWheel = wheels[1];
		player.BackLeftWheel = wheels[2];
		player.BackRightWheel = wheels[3];
		player.fastWheels = new Material();
		player.centerOfMass = Child(car, "CenterOfMass", new Vector3(0f, 0.3f, 0f)).transform;
		player.trailHolderLeft = Child(car, "TrailHolderLeft", new Vector3(-0.9f, -0.4f, -1.4f));
		player.trailHolderRight = Child(car, "TrailHolderRight", new Vector3(0.9f, -0.4f, -1.4f));
		player.leftTrail = Child(wheels[2].gameObject, "LeftTrail", new Vector3(0f, -0.4f, 0f)).AddComponent<TrailRenderer>();
		player.rightTrail = Child(wheels[3].gameObject, "RightTrail", new Vector3(0f, -0.4f, 0f)).AddComponent<TrailRenderer>();
		player.nitroParticles = new[] { -0.4f, 0.4f }.Select(x => Child(car, "Nitro", new Vector3(x, 0.5f, -2.3f)).AddComponent<ParticleSystem>()).ToArray();
		player.backLight = Child(car, "BackLight", new Vector3(0f, 0.8f, -2.2f)).AddComponent<Renderer>();
		player.GearRatio = new[] { 12f, 8f, 6f, 4f };
		player.startNitro = 0.6f;
		player.EngineTorque = 300f;
		player.MaxEngineRPM = 3000f;
		player.MinEngineRPM = 1000f;

		Vehicle vehicle = car.AddComponent<Vehicle>();
		vehicle.cameraTarget = Child(car, "CameraTarget", new Vector3(0f, 1f, 0f));
		// the reversing target faces backward, so the camera follows from the front
		vehicle.cameraTargetReverse = Child(car, "CameraTargetReverse", new Vector3(0f, 1f, 0f));
		vehicle.cameraTargetReverse.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
		vehicle.cameraTransform2 = Child(car, "CameraFixed", new Vector3(0f, 1.6f, -0.5f)).transform;

		GameObject view = new GameObject("Main Camera");
		view.tag = "MainCamera";
		view.AddComponent<Camera>();
		view.AddComponent<SmoothFollow>().offset = new Vector3(0f, 3f, 6f);

		GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
		manager.soundVolume = 0.5f;
		manager.prefabs.fxTrail = new GameObject("fxTrail");
		manager.prefabs.fxTrail.AddComponent<ParticleSystem>();

		GameObject sounds = new GameObject("SoundManager");
		SoundManager sound = sounds.AddComponent<SoundManager>();
		sound.musicSource = sounds.AddComponent<AudioSource>();
		sound.loopedSource = sounds.AddComponent<AudioSource>();
		// blank placeholders for the game's sounds
		sound.sounds = new[] { "sfx_engineStartNew", "brakes", "engine_accelerate", "engine_slowdown", "engine_loop" }
			.Select(n => AudioClip.Create(n, 1, 1, 44100, false, false)).ToArray();

		GameObject hud = new GameObject("ScoreShow");
		hud.tag = "SCORESHOW";
		hud.AddComponent<ScoreShow>();
		GameObject bar = new GameObject("NitroBar");
		bar.AddComponent<UISprite>();
		bar.AddComponent<NitroProgress>();

		GameObject bottle = Box("NitroBottle", new Vector3(0f, 1f, 130f), new Vector3(1.5f, 1.5f, 1.5f));
		bottle.GetComponent<BoxCollider>().isTrigger = true;
		NitroPickup pickup = bottle.AddComponent<NitroPickup>();
		pickup.bottle = Child(bottle, "Bottle", Vector3.zero).AddComponent<Renderer>();
		pickup.particles = Child(bottle, "Sparks", Vector3.zero).AddComponent<ParticleSystem>();

		return player;
	}

	// The host's physics on the road for the next frame: the car stands on the road and moves along its heading,
	// and the wheels that touch the road turn to match.
	public static void Roll(PlayerVehicle car, float speed)
	{
		Vector3 heading = car.transform.forward;
		heading.y = 0f;
		car.rigidbody.velocity = heading.normalized * speed;
		car.rigidbody.angularVelocity = Vector3.zero;
		Vector3 position = car.transform.position;
		position.y = RideHeight;
		car.transform.position = position;
		foreach (WheelCollider wheel in Wheels(car))
			if (wheel.isGrounded)
				wheel.rpm = speed * 60f / (2f * Mathf.PI * wheel.radius);
	}

	// The host's physics in the air for the next frame, elapsed seconds into a jump of the given length: the car
	// rises and falls on a parabola, and in the second half of the flight turns by turn degrees about the world axes.
	public static void Fly(PlayerVehicle car, float elapsed, float seconds, Vector3 turn)
	{
		Vector3 velocity = car.rigidbody.velocity;
		velocity.y = Gravity * (seconds / 2f - elapsed);
		car.rigidbody.velocity = velocity;
		car.rigidbody.angularVelocity = elapsed < seconds / 2f ? Vector3.zero : turn * (Mathf.Deg2Rad * 2f / seconds);
	}

	// FL, FR, BL, BR
	public static WheelCollider[] Wheels(PlayerVehicle car)
	{
		return new[] { car.FrontLeftWheel, car.FrontRightWheel, car.BackLeftWheel, car.BackRightWheel };
	}

	private static GameObject Box(string name, Vector3 position, Vector3 size)
	{
		GameObject box = new GameObject(name);
		box.transform.position = position;
		box.AddComponent<BoxCollider>().size = size;
		return box;
	}

	private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}
}
