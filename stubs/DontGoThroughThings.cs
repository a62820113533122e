// Stands in for the collision-guard script that keeps fast bodies from passing through colliders. The game only
// switches it on and off, and the stand-in engine has no tunnelling to guard against.
using UnityEngine;

public class DontGoThroughThings : MonoBehaviour
{
}
