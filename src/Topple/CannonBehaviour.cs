using UnityEngine;

namespace Topple
{
    public class CannonBehaviour : MonoBehaviour {
        public float trailDelay;    // how often we spawn a particle
        private ParticleManager pm; // particle manager
        private float lastSpawnTime;    // last time particle was spawned
                                        // Use this for initialization
        void Start() {
            GameObject script = GameObject.Find("Script");
            this.pm = script.GetComponent<ParticleManager>();
            this.lastSpawnTime = Time.time;
        }

        // Update is called every frame
        void Update() {
            // Spawns at most one trail particle per trailDelay seconds; the first comes trailDelay
            // after Start.
            if (Time.time - this.lastSpawnTime > this.trailDelay) {
                this.lastSpawnTime = Time.time;
                Vector3 rot = gameObject.transform.localEulerAngles;
                // The trail uses the ball's current speed, position and colour, with the sign of
                // its yaw flipped.
                this.pm.create("trail", gameObject.GetComponent<Rigidbody>().velocity.magnitude, gameObject.transform.localPosition, Quaternion.Euler(rot.x, -rot.y, rot.z), gameObject.GetComponent<Renderer>().material.color);
            }
        }
    }
}
