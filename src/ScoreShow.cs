using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the stunt lines and keeps the running score
/// </summary>
public class ScoreShow : MonoBehaviour
{
	public List<string> lines = new List<string>();
	public int score;

	public void Add(string text, int points)
	{
		lines.Add(text);
		score += points;
	}
}
