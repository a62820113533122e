/*
 * Checks the car's audio and the follow camera while the car is rolling: which engine clip the
 * music source plays and at what volume and pitch, the stop when the game state is null, and how
 * the follow camera's height eases down before it trails the car's target.
 */
using UnityEngine;
using Xunit;

public class SoundAndCameraTests : LevelTest
{
	[Fact]
	public void EngineSoundFollowsTheDrive()
	{
		AudioSource music = SoundManager.Instance.musicSource;
		AudioSource carSound = car.GetComponent<AudioSource>();
		Play(0.02f, () => Level.Roll(car, 0f));
		Assert.Equal("sfx_engineStartNew", carSound.clip.name);
		Assert.True(carSound.isPlaying);
		Assert.Equal("engine_loop", music.clip.name);
		// Idle plays engine_loop at twice the sound volume; accelerating switches to
		// engine_accelerate at the plain volume.
		Assert.Equal(2f * controls.soundVolume, music.volume);

		controls.accelerating = true;
		Play(0.1f, () => Level.Roll(car, 10f));
		Assert.Equal("engine_accelerate", music.clip.name);
		Assert.Equal(controls.soundVolume, music.volume);
		// The pitch rises from 0.6 by a third of the wheel RPM over 1400, so 1400 RPM gives about
		// 0.933.
		Assert.Equal(0.6f + car.FrontLeftWheel.rpm / 1400f / 3f, music.pitch, 4);
		controls.accelerating = false;
		Play(0.1f, () => Level.Roll(car, 10f));
		Assert.Equal("engine_slowdown", music.clip.name);
		Assert.True(music.isPlaying);

		controls.stateManager.SetState(null);
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.False(music.isPlaying);
		car.StopSound();
		Assert.False(carSound.isPlaying);
	}

	[Fact]
	public void TheFollowCameraEasesDownAndFollows()
	{
		SmoothFollow follow = Camera.main.GetComponent<SmoothFollow>();
		Play(0.6f, () => Level.Roll(car, 0f));
		Assert.Equal(9f, follow.offset.y, 3);
		Play(0.62f, () => Level.Roll(car, 0f));
		Assert.Equal(3f, follow.offset.y);

		Transform target = car.GetComponent<Vehicle>().cameraTarget.transform;
		Assert.Same(target, follow.target);
		car.transform.position = new Vector3(0f, 0f, 100f);
		Play(3f, () => Level.Roll(car, 0f));
		Transform view = Camera.main.transform;
		// The camera ends 3 up and 6 behind the target, looking straight at it.
		Assert.Equal(0f, Vector3.Distance(target.position + new Vector3(0f, 3f, -6f), view.position), 2);
		Assert.Equal(1f, Vector3.Dot(view.forward, (target.position - view.position).normalized), 4);
	}
}
