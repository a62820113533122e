using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game state, the player's controls and the level's settings
/// </summary>
public class GameManager : Singleton<GameManager>
{
	// the player's controls, set by the level's UI
	public bool accelerating;
	public bool nitro;
	public bool wheelie;
	// the steering wheel's angle
	public float steer;
	// 0 forward, 1 reverse
	public int currentGear;

	public float soundVolume = 1f;
	public int currentGoals;
	public List<GameObject> goalAreas = new List<GameObject>();
	public float wheelieRecharge;
	public Prefabs prefabs = new Prefabs();

	public StateManager stateManager = new StateManager();
	public GameStates gameStates = new GameStates();

	// 0 and 1 are the forward views, 3 and 4 their reversing pair
	private int currentCameraIndex;

	void Start()
	{
		// the level has started
		stateManager.SetState(gameStates.actionPhase);
	}

	public int GetCurrentCameraIndex() { return currentCameraIndex; }

	public void SetCurrentCameraIndex(int index) { currentCameraIndex = index; }

	[System.Serializable]
	public class Prefabs
	{
		public GameObject fxTrail;
	}

	public class GameStates
	{
		public readonly string actionPhase = "actionPhase";
	}

	public class StateManager
	{
		private string currentState;

		public string GetCurrentState() { return currentState; }

		public void SetState(string state) { currentState = state; }
	}
}
