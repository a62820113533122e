using UnityEngine;

/// <summary>
/// Follow camera: eases toward a point behind and above its target and looks at it
/// </summary>
public class SmoothFollow : MonoBehaviour
{
	public Transform target;
	// y the height above the target, z the distance behind it
	public Vector3 offset;
	// extra yaw from the player, in degrees
	public float userRotationY;

	void LateUpdate()
	{
		// without a target the camera stays put (the fixed view is parented to the car)
		if (target == null)
			return;
		Quaternion yaw = Quaternion.AngleAxis(target.eulerAngles.y + userRotationY, Vector3.up);
		Vector3 wanted = target.position + yaw * new Vector3(0f, offset.y, -offset.z);
		transform.position = Vector3.Lerp(transform.position, wanted, Time.deltaTime * 5f);
		transform.LookAt(target);
	}
}
