/*
 * Runs a spinning nitro pickup that a VEHICLE-tagged collider collects for 0.25 nitro, then
 * respawns after 5 seconds once that vehicle is at least 100 units away.
 */
using UnityEngine;

public class NitroPickup : MonoBehaviour
{
    public Renderer bottle;
    public ParticleSystem particles;

    private float stateTime;
    private Transform playerTransform;
    /// <summary>
    /// True while collectable; false from collection until respawn.
    /// </summary>
    private bool state = true;

    // Update is called once per frame
    void Update()
    {
        if (!state)
        {
            // playerTransform is set on collection, so it is assigned whenever this branch runs.
            if (Time.time - stateTime >= 5 && Vector3.Distance(playerTransform.position, this.transform.position) >= 100)
            {
                state = true;
                bottle.enabled = true;
                particles.Stop();
            }
        }
        else
        {
            this.transform.Rotate(Vector3.up * Time.deltaTime * 150, Space.Self);
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (state && col.tag == "VEHICLE")
        {
            state = false;
            bottle.enabled = false;
            particles.Play();
            // Clamped to 0..1, so 0.9 becomes 1, not 1.15.
            PlayerVehicle.nitro = Mathf.Clamp01(PlayerVehicle.nitro + 0.25f);
            stateTime = Time.time;
            playerTransform = col.transform;
        }
    }
}
