/*
 * Checks the nitro level held in PlayerVehicle.nitro. Burning it multiplies the motor torque and
 * runs the nitro particles. The pickup bottle adds a quarter, then stays hidden until the car has
 * been both away long enough and far enough. The UI bar's fill follows the level.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class NitroTests : LevelTest
{
	[Fact]
	public void NitroDrainsAndMultipliesTheTorque()
	{
		controls.accelerating = true;
		Play(0.1f, () => Level.Roll(car, 5f));
		float plain = car.FrontLeftWheel.motorTorque;
		PlayerVehicle.nitro = 1f;
		controls.nitro = true;
		Play(1f, () => Level.Roll(car, 5f));
		Assert.Equal(0.7f, PlayerVehicle.nitro, 3);
		Assert.Equal(plain * 5f, car.FrontLeftWheel.motorTorque, 3);
		Assert.All(car.nitroParticles, p => Assert.True(p.isPlaying));

		Play(2.5f, () => Level.Roll(car, 5f));
		Assert.Equal(0f, PlayerVehicle.nitro);
		// Full drops to 0.7 in one second, a burn of 0.3 a second, so the next 2.5 s empty the
		// tank after about 2.33 s, and torque falls back to plain.
		Assert.Equal(plain, car.FrontLeftWheel.motorTorque, 3);
		Assert.All(car.nitroParticles, p => Assert.True(p.isStopped));
	}

	[Fact]
	public void TheBottleGivesAQuarterAndComesBackLater()
	{
		NitroPickup pickup = Object.FindObjectOfType<NitroPickup>();
		float bottleZ = pickup.transform.position.z;
		System.Action driveThrough = () =>
		{
			car.transform.position = new Vector3(0f, 0f, bottleZ - 10f);
			Play(2f, () => Level.Roll(car, 10f));
		};
		Play(0.02f, () => { });
		PlayerVehicle.nitro = 0.5f;
		driveThrough();
		// 0.5 plus the bottle's 0.25 gives 0.75; the second pass gains nothing while the bottle is
		// hidden.
		Assert.Equal(0.75f, PlayerVehicle.nitro);
		Assert.False(pickup.bottle.enabled);
		Assert.True(pickup.particles.isPlaying);
		driveThrough();
		Assert.Equal(0.75f, PlayerVehicle.nitro);

		// far away, but not yet 5 s
		car.transform.position = new Vector3(0f, 0f, bottleZ + 150f);
		Play(0.02f, () => Level.Roll(car, 0f));
		Assert.False(pickup.bottle.enabled);
		// 5 s, but near
		car.transform.position = new Vector3(0f, 0f, bottleZ + 50f);
		Play(3f, () => Level.Roll(car, 0f));
		Assert.False(pickup.bottle.enabled);
		car.transform.position = new Vector3(0f, 0f, bottleZ + 150f);
		Play(0.02f, () => Level.Roll(car, 0f));
		// Back at 150 away once the 5 s have passed, the bottle returns and its particles stop.
		Assert.True(pickup.bottle.enabled);
		Assert.False(pickup.particles.isPlaying);

		// capped at full
		PlayerVehicle.nitro = 0.9f;
		driveThrough();
		// 0.9 plus 0.25 is capped at 1.
		Assert.Equal(1f, PlayerVehicle.nitro);
	}

	[Fact]
	public void TheBarFollowsNitro()
	{
		UISprite bar = Object.FindObjectOfType<UISprite>();
		Play(0.02f, () => { });
		Assert.Equal(car.startNitro, bar.fillAmount);
		PlayerVehicle.nitro = 0.25f;
		Play(0.02f, () => { });
		Assert.Equal(0.25f, bar.fillAmount);
	}
}
