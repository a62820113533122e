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
	private int contacts;

	// true while the chassis touches another collider
	public bool chassisCollision { get { return contacts > 0; } }

	void OnCollisionEnter(Collision collision)
	{
		contacts++;
	}

	void OnCollisionExit(Collision collision)
	{
		contacts--;
	}
}
