/*
 * Copies an effect prefab under a holder at the holder's origin and starts its particles.
 * IsEffectPlaying then recognises that copy by its "(Clone)" name, checking only the first
 * particle system in the holder's hierarchy.
 */
using UnityEngine;

/// <summary>
/// Plays effect prefabs under holder objects
/// </summary>
public static class EffectManager
{
	public static void PlayEffect(GameObject prefab, GameObject holder)
	{
		GameObject effect = (GameObject)Object.Instantiate(prefab);
		effect.transform.parent = holder.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.GetComponent<ParticleSystem>().Play();
	}

	public static bool IsEffectPlaying(GameObject prefab, GameObject holder)
	{
		ParticleSystem effect = holder.GetComponentInChildren<ParticleSystem>();
		return effect != null && effect.gameObject.name == prefab.name + "(Clone)" && effect.isPlaying;
	}
}
