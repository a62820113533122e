// Stands in for the NGUI user-interface library: the few members that the game's scripts use.
using UnityEngine;

public class UISprite : MonoBehaviour
{
    // How much of the sprite is drawn, 0 to 1.
    public float fillAmount = 1f;
}

public static class NGUITools
{
    // The global sound volume.
    public static float soundVolume = 1f;
}
