using UnityEngine;

/// <summary>
/// The car's camera points and chassis contact
/// </summary>
public class Vehicle : MonoBehaviour
{
	// what the follow camera looks at, driving forward and reversing
	public GameObject cameraTarget;
	public GameObject cameraTargetReverse;
	// the pose of the camera fixed to the car
	public Transform cameraTransform2;
	// true while the chassis touches another collider
	public bool chassisCollision;
	private int contacts;

	void OnCollisionEnter(Collision collision)
	{
		contacts++;
		chassisCollision = true;
	}

	void OnCollisionExit(Collision collision)
	{
		contacts--;
		chassisCollision = contacts > 0;
	}
}
