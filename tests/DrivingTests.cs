/*
 * Drives a freshly built car through short stretches of frames and checks how it turns the shared
 * controls into wheel and scene state: torque per gear, steering that shrinks with speed, gear
 * shifts, reverse braking with its light, sound and camera changes, grip loss on landing and on
 * ice, the return to a checkpoint when stuck, and a few direct calls. Each test sets GameManager's
 * controls, then calls Play with Level.Roll as the host step at a chosen speed, and asserts on the
 * wheels, the camera and the car afterward.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests : LevelTest
{
	[Fact]
	public void TorqueGearsAndSteeringFollowTheEngine()
	{
		controls.accelerating = true;
		Play(0.2f, () => Level.Roll(car, 5f));
		// In gear 0 the torque is the engine torque over the first gear ratio; the front right
		// wheel gets all of it and the back left 30 percent, compared to three decimals.
		float torque = car.EngineTorque / car.GearRatio[0];
		Assert.Equal(0, car.CurrentGear);
		Assert.Equal(torque, car.FrontRightWheel.motorTorque);
		Assert.Equal(torque * 0.3f, car.BackLeftWheel.motorTorque, 3);

		// at 1800 RPM steering is halved; the rear wheels turn the other way by half as much
		controls.steer = 100f;
		// The speed makes the engine read 1800: 1800 over the first gear ratio is the wheel RPM,
		// divided by 60 for revolutions a second, times the circumference 2πr for distance a
		// second.
		Play(0.02f, () => Level.Roll(car, 1800f / car.GearRatio[0] / 60f * 2f * Mathf.PI * car.FrontLeftWheel.radius));
		Assert.Equal(1800f, car.GetRPM(), 0);
		Assert.Equal(-2.5f, car.FrontLeftWheel.steerAngle, 3);
		Assert.Equal(1.25f, car.BackLeftWheel.steerAngle, 3);

		// up once the engine reaches MaxEngineRPM, down at MinEngineRPM or below
		Play(0.02f, () => Level.Roll(car, 11f));
		// Rolling at 11 has shifted the car into gear 1, and dropping to 4.5 brings it back to
		// gear 0.
		Assert.Equal(1, car.CurrentGear);
		Play(0.02f, () => Level.Roll(car, 4.5f));
		Assert.Equal(0, car.CurrentGear);

		// above 1400 wheel RPM the motor is cut
		Play(0.02f, () => Level.Roll(car, 63f));
		// At speed 63 the front left wheel passes 1400 RPM, and every wheel's motor torque is then
		// zero.
		Assert.True(car.FrontLeftWheel.rpm > 1400f);
		Assert.All(Level.Wheels(car), w => Assert.Equal(0f, w.motorTorque));
	}

	[Fact]
	public void ReverseBrakesWhileRollingForwardAndTurnsTheCamera()
	{
		SmoothFollow follow = Camera.main.GetComponent<SmoothFollow>();
		Vehicle vehicle = car.GetComponent<Vehicle>();
		AudioSource carSound = car.GetComponent<AudioSource>();
		controls.accelerating = true;
		Play(0.1f, () => Level.Roll(car, 10f));
		// Gear 1 on the controls, chosen while still rolling forward at 10, is the reverse case:
		// the rear wheels brake at 200, the back light comes on and the brakes clip plays.
		controls.currentGear = 1;
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.Equal(200f, car.BackLeftWheel.brakeTorque);
		Assert.Equal(200f, car.BackRightWheel.brakeTorque);
		Assert.True(car.backLight.enabled);
		Assert.Equal("brakes", carSound.clip.name);
		Assert.True(carSound.isPlaying);
		// once a stop
		carSound.Stop();
		Play(0.1f, () => Level.Roll(car, 10f));
		Assert.False(carSound.isPlaying);
		// letting go of the gas sets all four brakes back to the default
		controls.accelerating = false;
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.All(Level.Wheels(car), w => Assert.Equal(10f, w.brakeTorque));
		controls.accelerating = true;

		// Rolling backward at -5 moves the camera from index 0 to 3 and onto the reverse target;
		// rolling forward in gear 0 restores index 0 and the normal target.
		Play(0.02f, () => Level.Roll(car, -5f));
		Assert.Equal(3, controls.GetCurrentCameraIndex());
		Assert.Same(vehicle.cameraTargetReverse.transform, follow.target);
		controls.currentGear = 0;
		Play(0.02f, () => Level.Roll(car, 5f));
		Assert.Equal(0, controls.GetCurrentCameraIndex());
		Assert.Same(vehicle.cameraTarget.transform, follow.target);

		// the fixed view: 1 becomes 4 and back, the camera held at the car's fixed pose
		controls.SetCurrentCameraIndex(1);
		controls.currentGear = 1;
		Play(0.02f, () => Level.Roll(car, -5f));
		Assert.Equal(4, controls.GetCurrentCameraIndex());
		controls.currentGear = 0;
		Play(0.02f, () => Level.Roll(car, 5f));
		Assert.Equal(1, controls.GetCurrentCameraIndex());
		// In the fixed view the follow camera loses its target, and the camera is parented to the
		// car at cameraTransform2.
		Assert.Null(follow.target);
		Assert.Same(car.transform, Camera.main.transform.parent);
		Assert.Equal(0f, Vector3.Distance(vehicle.cameraTransform2.position, Camera.main.transform.position), 3);
	}

	[Fact]
	public void GripDropsOnIceAndOnLanding()
	{
		WheelCollider frontLeft = car.FrontLeftWheel;
		controls.accelerating = true;
		Play(0.1f, () => Level.Roll(car, 10f));
		// Lifting the car 3 units before each step of this stretch puts it in the air, so the next
		// rolling frames are a landing.
		Play(0.04f, () =>
		{
			Level.Roll(car, 10f);
			car.transform.position += Vector3.up * 3f;
		});
		Play(0.04f, () => Level.Roll(car, 10f));
		float landed = frontLeft.sidewaysFriction.stiffness;
		Assert.True(landed < 0.3f);
		Assert.True(frontLeft.forwardFriction.stiffness < 0.1f);
		Play(2f, () => Level.Roll(car, 10f));
		// Right after landing, sideways grip is below 0.3 and forward grip below 0.1; after two
		// more seconds of rolling, sideways grip must have risen by more than 0.3.
		Assert.True(frontLeft.sidewaysFriction.stiffness > landed + 0.3f);

		// the left wheels over the ice patch
		controls.accelerating = false;
		controls.steer = 100f;
		car.transform.position = new Vector3(-0.5f, 0f, GameObject.FindGameObjectWithTag("Ice").transform.position.z);
		Play(0.1f, () => Level.Roll(car, 2f));
		// On ice, sideways stiffness is 0.001, forward is 0.01 at speed 2 but 0.001 at speed 10,
		// and the iced left wheels steer twice as far as the right ones.
		Assert.Equal(0.001f, frontLeft.sidewaysFriction.stiffness);
		Assert.Equal(0.01f, frontLeft.forwardFriction.stiffness, 5);
		Assert.Equal(2f * car.FrontRightWheel.steerAngle, frontLeft.steerAngle, 3);
		Assert.Equal(2f * car.BackRightWheel.steerAngle, car.BackLeftWheel.steerAngle, 3);
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.Equal(0.001f, frontLeft.forwardFriction.stiffness, 5);
	}

	[Fact]
	public void StuckCarsGoBackToTheCheckpoint()
	{
		Transform checkpoint = new GameObject("Checkpoint").transform;
		checkpoint.position = new Vector3(0f, 0f, 50f);
		checkpoint.rotation = Quaternion.AngleAxis(90f, Vector3.up);
		// The offset (0, 0.6, 2), turned 90 degrees about up, becomes (2, 0.6, 0); added to the
		// checkpoint at (0, 0, 50), that gives (2, 0.6, 50).
		Vector3 savePoint = new Vector3(2f, 0.6f, 50f);

		// held still with gas for over a second
		controls.accelerating = true;
		Play(0.02f, () => Level.Roll(car, 0f));
		car.CheckpointSave(checkpoint, new Vector3(0f, 0.6f, 2f));
		Play(0.98f, () => Level.Roll(car, 0f));
		Assert.Equal(0f, car.transform.position.z);
		Play(0.3f, () => Level.Roll(car, 0f));
		// One second held still is not yet enough to move the car, but by 1.3 s it sits at the
		// save point, facing the checkpoint's forward.
		Assert.Equal(0f, Vector3.Distance(savePoint, car.transform.position), 3);
		Assert.Equal(1f, Vector3.Dot(checkpoint.forward, car.transform.forward), 3);

		// on its roof, creeping
		car.transform.position = new Vector3(0f, 0f, 200f);
		car.transform.rotation = Quaternion.AngleAxis(180f, Vector3.forward);
		Play(2f, () => Level.Roll(car, 1f));
		Assert.True(Vector3.Distance(savePoint, car.transform.position) < 1f);
		Assert.Equal(1f, Vector3.Dot(Vector3.up, car.transform.up), 3);
	}

	[Fact]
	public void BrakesStopTheCarAndItsTrails()
	{
		GameObject trail = controls.prefabs.fxTrail;
		AudioSource carSound = car.GetComponent<AudioSource>();
		controls.accelerating = true;
		Play(0.2f, () => Level.Roll(car, 15f));
		Assert.True(EffectManager.IsEffectPlaying(trail, car.trailHolderRight));
		Assert.Equal(1, car.CurrentGear);

		car.PressBrake();
		Assert.Equal("brakes", carSound.clip.name);
		Assert.True(carSound.isPlaying);
		// FullStop returns the car to gear 0 and stops both trails; ReleaseBrake then sets every
		// wheel back to 10.
		car.FullStop();
		Assert.Equal(0, car.CurrentGear);
		Assert.False(EffectManager.IsEffectPlaying(trail, car.trailHolderRight));
		Assert.False(EffectManager.IsEffectPlaying(trail, car.trailHolderLeft));
		car.ReleaseBrake();
		Assert.All(Level.Wheels(car), w => Assert.Equal(10f, w.brakeTorque));
	}

	[Fact]
	public void CallerExtras()
	{
		Play(0.1f, () => Level.Roll(car, 5f));
		// The engine RPM is the front left wheel's RPM times the ratio of the current gear.
		Assert.Equal(car.FrontLeftWheel.rpm * car.GearRatio[car.CurrentGear], car.GetRPM(), 2);

		// AddWheelTurnSpin: the amount a second, clamped to the max
		car.AddWheelTurnSpin(50f, 5f);
		Assert.Equal(1f, car.FrontLeftWheel.steerAngle, 4);
		Assert.Equal(-1f, car.BackLeftWheel.steerAngle, 4);
		car.AddWheelTurnSpin(500f, 5f);
		// A rate of 50 turns the front wheels to +1 and the rear to -1; a rate of 500 stops at the
		// maximum of 5.
		Assert.Equal(new[] { 5f, 5f, -5f, -5f }, Level.Wheels(car).Select(w => w.steerAngle));

		// the wheelie assist pushes the front up every frame
		controls.wheelie = true;
		Play(0.02f, () => Level.Roll(car, 5f));
		Assert.Equal(0.4f, car.rigidbody.velocity.y, 4);
		Play(0.02f, () => { });
		// The stub's AddForceAtPosition adds the force straight to velocity, so each wheelie frame
		// adds 0.4 upward, and the empty host frame keeps the first 0.4 for the second push to
		// reach 0.8.
		Assert.Equal(0.8f, car.rigidbody.velocity.y, 4);
	}
}
