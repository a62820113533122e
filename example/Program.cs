using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: plays the engine's part for ten seconds of the level at 50 frames a second. Besides the frames it
/// plays the car's physics and the player's controls, and prints what happens.
/// </summary>
public static class Program
{
	// how much wheel torque it takes to change the car's speed by 1 m/s in a second
	private const float Mass = 8f;
	// how hard the air holds the car back, with the square of its speed
	private const float Drag = 0.02f;

	public static void Main()
	{
		PlayerVehicle car = Level.Build();
		GameManager controls = GameManager.Instance;
		SoundManager sound = SoundManager.Instance;
		SmoothFollow follow = Camera.main.GetComponent<SmoothFollow>();
		UISprite bar = Object.FindObjectOfType<UISprite>();
		ScoreShow score = Object.FindObjectOfType<ScoreShow>();
		float speed = 0f;
		int shown = 0;
		for (int frame = 1; frame <= 500; frame++)
		{
			float time = frame * Level.FrameTime;
			// standing still, gas with a little steering, nitro, on through the bottle, a jump with a full roll, landing
			controls.accelerating = time > 1f && time <= 9.5f;
			controls.steer = time > 1f && time <= 3f ? 30f : 0f;
			controls.nitro = time > 4f && time <= 5f;
			if (time > 6f && time <= 9f)
				Level.Fly(car, time - 6f - Level.FrameTime, 3f, new Vector3(0f, 0f, 360f));
			else
				speed = Drive(car, speed);
			Engine.Step(Level.FrameTime);

			if (frame % 25 == 0)
				Console.WriteLine("{0,4:0.0}s  gear {1}  rpm {2,4:0}  speed {3,4:0.0} m/s  nitro {4:0.00} bar {5:0.00}  engine {6,-17}  camera height {7:0.0}",
					Time.time, car.CurrentGear, car.GetRPM(), car.rigidbody.velocity.magnitude, PlayerVehicle.nitro, bar.fillAmount,
					sound.GetMusicState() ? sound.musicSource.clip.name : "-", follow.offset.y);
			for (; shown < score.lines.Count; shown++)
				Console.WriteLine("{0,4:0.0}s  {1}  score {2}", Time.time, score.lines[shown], score.score);
		}
	}

	// The host's physics on the road: the wheels' motor torque speeds the car up, their brakes and the air slow it down.
	private static float Drive(PlayerVehicle car, float speed)
	{
		speed -= speed * Mathf.Abs(speed) * Drag * Level.FrameTime;
		foreach (WheelCollider wheel in Level.Wheels(car))
		{
			speed += wheel.motorTorque / Mass * Level.FrameTime;
			speed = Mathf.MoveTowards(speed, 0f, wheel.brakeTorque / Mass * Level.FrameTime);
		}
		Level.Roll(car, speed);
		return speed;
	}
}
