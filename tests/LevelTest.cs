using System;
using UnityEngine;
using Xunit;

// The engine stand-in is shared, so the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds a fresh level for each test, as the example does, and plays its frames.
/// </summary>
public abstract class LevelTest
{
	protected readonly PlayerVehicle car = Level.Build();
	protected readonly GameManager controls = GameManager.Instance;

	// Plays the frames of the given seconds, the host's physics before each.
	protected static void Play(float seconds, Action host, float frameTime = Level.FrameTime)
	{
		for (int frame = Mathf.RoundToInt(seconds / frameTime); frame > 0; frame--)
		{
			host();
			Engine.Step(frameTime);
		}
	}
}
