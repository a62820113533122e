using UnityEngine;

public class NitroProgress : MonoBehaviour {
	
	private UISprite bar;

	// Use this for initialization
	void Start () {
		// Requires a UISprite on this GameObject, or Update throws.
		bar = GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
		// Sprite fill spans 0 to 1.
		bar.fillAmount = PlayerVehicle.nitro;
	}
}
