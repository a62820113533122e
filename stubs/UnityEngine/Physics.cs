// Stands in for the Unity engine's physics, plainly: axis-aligned box colliders, raycasts against them, wheel
// colliders that only cast for the ground, and rigidbodies that Engine moves by their velocities. No solver.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    // The box is axis-aligned around its transform's position, whatever the rotation.
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal Vector3 min { get { return transform.position + center - size / 2f; } }
        internal Vector3 max { get { return transform.position + center + size / 2f; } }

        internal bool Overlaps(BoxCollider other)
        {
            Vector3 min = this.min, max = this.max, otherMin = other.min, otherMax = other.max;
            for (int i = 0; i < 3; i++)
                if (min[i] >= otherMax[i] || otherMin[i] >= max[i])
                    return false;
            return true;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip, extremumValue, asymptoteSlip, stiffness;
    }

    public struct WheelHit
    {
        public Vector3 point;
    }

    // rpm is set by the host: no drive train is simulated.
    public class WheelCollider : Collider
    {
        public float radius = 0.5f;
        public float suspensionDistance = 0.1f;
        public float motorTorque, brakeTorque, steerAngle, rpm;
        public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

        public bool isGrounded
        {
            get
            {
                WheelHit hit;
                return GetGroundHit(out hit);
            }
        }

        // Casts along the wheel's down axis, suspension plus radius long, against all layers but not against the
        // colliders of its own car.
        public bool GetGroundHit(out WheelHit hit)
        {
            RaycastHit ground;
            bool grounded = Physics.Cast(transform.position, -transform.up, out ground, suspensionDistance + radius, ~0, transform.root);
            hit = new WheelHit { point = ground.point };
            return grounded;
        }
    }

    public enum ForceMode { VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public bool isKinematic;

        // Only the change of velocity is simulated, not the turn that the position would give.
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            velocity += force;
        }
    }

    public class Collision
    {
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        // Against enabled, non-trigger boxes whose layer is in the mask, nearest first; a box that holds the
        // origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask, null);
        }

        internal static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, Transform ignoredRoot)
        {
            hitInfo = new RaycastHit { distance = maxDistance };
            Vector3 dir = direction.normalized;
            foreach (BoxCollider box in Engine.Components<BoxCollider>())
            {
                if (!box.enabled || box.isTrigger || (layerMask & (1 << box.gameObject.layer)) == 0 || box.transform.root == ignoredRoot)
                    continue;
                Vector3 min = box.min, max = box.max;
                float near = 0f, far = hitInfo.distance;
                bool inside = true;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    inside &= origin[i] >= min[i] && origin[i] <= max[i];
                    if (dir[i] == 0f)
                    {
                        if (origin[i] < min[i] || origin[i] > max[i])
                            far = -1f;
                        continue;
                    }
                    float t1 = (min[i] - origin[i]) / dir[i], t2 = (max[i] - origin[i]) / dir[i];
                    near = System.Math.Max(near, System.Math.Min(t1, t2));
                    far = System.Math.Min(far, System.Math.Max(t1, t2));
                }
                if (inside || near > far)
                    continue;
                hitInfo = new RaycastHit { point = origin + dir * near, distance = near, collider = box };
            }
            return hitInfo.collider != null;
        }
    }
}
