using UnityEngine;

/// <summary>
/// Gives the one T of the scene
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	public static T Instance
	{
		get { return FindObjectOfType<T>(); }
	}
}
