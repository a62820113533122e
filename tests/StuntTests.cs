/*
 * Checks stunt scoring through the lines of ScoreShow: a held wheelie, rolls and spins in flight
 * together with the airtime they add, a flight that goes on through a two-wheel touchdown, and a
 * flight that is not counted while the chassis hits a roof.
 */
using UnityEngine;
using Xunit;

public class StuntTests : LevelTest
{
	private void Jump(float seconds, Vector3 turn)
	{
		float start = Time.time;
		// Level.Fly gets the seconds since the jump began and the jump's length, so each jump
		// plays its whole turn over its own time.
		Play(seconds, () => Level.Fly(car, Time.time - start, seconds, turn));
	}

	[Fact]
	public void StuntsAreScoredOnLanding()
	{
		ScoreShow score = GameObject.FindGameObjectWithTag("SCORESHOW").GetComponent<ScoreShow>();
		Play(0.1f, () => Level.Roll(car, 10f));

		// a wheelie held 1.25 s
		car.transform.rotation = Quaternion.Euler(-10f, 0f, 0f);
		Play(1.25f, () => Level.Roll(car, 10f), 0.025f);
		car.transform.rotation = Quaternion.identity;
		Play(0.04f, () => Level.Roll(car, 10f));
		Assert.Equal(new[] { "WHEELIE 1.25s. (50)" }, score.lines);

		Jump(3f, new Vector3(0f, 0f, 360f));
		Play(0.02f, () => Level.Roll(car, 10f));
		Jump(3f, new Vector3(0f, 600f, 0f));
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.Equal(new[] { "WHEELIE 1.25s. (50)", "ROLL (350p)", "AIR 3s. (150p)", "SPIN X2 (800p)", "AIR 3s. (150p)" }, score.lines);
		// 1500 is the sum of the five lines: 50 + 350 + 150 + 800 + 150.
		Assert.Equal(1500, score.score);

		// touching down on two wheels keeps the flight going
		Jump(1f, Vector3.zero);
		Play(0.02f, () =>
		{
			Level.Roll(car, 10f);
			car.transform.rotation = Quaternion.Euler(0f, 0f, 20f);
		});
		// A landing tilted 20 degrees adds no line; the level landing that follows adds one.
		Assert.Equal(5, score.lines.Count);
		Jump(1f, Vector3.zero);
		Play(0.02f, () =>
		{
			Level.Roll(car, 10f);
			car.transform.rotation = Quaternion.identity;
		});
		Assert.Equal(6, score.lines.Count);

		// under a roof that the chassis hits the flight is not counted; it is again once the chassis is clear
		GameObject roof = new GameObject("Roof");
		roof.transform.position = car.transform.position + Vector3.up * 17f;
		// The roof, centered 17 up and 28 tall, spans from 3 to 31 above the car's height, low
		// enough for the flying chassis to hit.
		roof.AddComponent<BoxCollider>().size = new Vector3(100f, 28f, 100f);
		Jump(3f, new Vector3(0f, 0f, 360f));
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.Equal(6, score.lines.Count);
		Jump(1f, Vector3.zero);
		Play(0.02f, () => Level.Roll(car, 10f));
		Assert.StartsWith("AIR ", score.lines[6]);
	}
}
