using UnityEngine;

/*
 * This class processes collisions between the Cannon Ball and the Tower or if the cannon ball
 * leaves the game stage due to missing all together. If the cannon ball hits the game border, it is destroyed.
 * If the cannon ball hits the tower, it is pushed over, and the user's score is incremented.
 * Nuke and energy drops that hit the tower are picked up.
 */
namespace Topple {
    public class CollisionDetection : MonoBehaviour {
        private ParticleManager pm;    // manager of the particles
        public GameObject tower;    // tower
        public int height;  // height of the tower
        private SoundManager sm;    // sound manager
        private MainController mc;  // main controller

        // Use this for initialization
        void Start() {
            GameObject script = GameObject.Find("Script");
            this.sm = script.GetComponent<SoundManager>();
            this.pm = script.GetComponent<ParticleManager>(); // initialize particle manager
            this.mc = script.GetComponent<MainController>();    // initialize main controller
            // This overrides any Inspector value, so the height term in the flip strength starts
            // at zero.
            this.height = 1;    // initialize tower height
        }

        // Update is called every frame
        void Update() {

        }

        // effects of cannon ball colliding with wall and tower
        void OnTriggerEnter(Collider collision) {
            if (CompareTag("Cannon")) { // if cannon
                if (collision.gameObject.CompareTag("Tower")) { // if tower
                    // Keyed by instance ID, so one object scores or picks up only once even if its
                    // trigger fires again before Destroy takes effect.
                    if (mc.isNewCollision(GetInstanceID())) {
                        Vector3 force = GetComponent<Rigidbody>().velocity;
                        float mass = GetComponent<Rigidbody>().mass;
                        // Mathf.Sign returns 1 for zero, so a ball with no horizontal velocity
                        // tips the tower as if moving right.
                        float dir = Mathf.Sign(force.x); //  + or -  (direction cannon moving right or left)
                        pm.create("explode", force.magnitude, transform.localPosition, transform.localRotation, GetComponent<Renderer>().material.color);
                        sm.playOnce("hit",1);
                        // Example: speed 20, mass 1, height 1 gives (20 / 5 + 4) * 1 + 0 = 8
                        // degrees. The score gets this uncapped value; only the rotation is capped
                        // at 179.
                        float min = (force.magnitude / 5.0f + 4.0f) * mass + (this.height - 1) * 10.0f; // the flip strength depends on the mass, velocity and tower height
                        tower.transform.GetChild(0).gameObject.GetComponent<Rigidbody>().transform.Rotate(new Vector3(0, 0, -dir * Mathf.Min(min, 179)));    // rotate the top of the tower by the flip strength, at most 179 deg
                        mc.addScore(min);
                    }
                    // The ball is destroyed on every tower hit, whether or not it was counted.
                    Destroy(gameObject);
                } else if (collision.gameObject.CompareTag("Box")) {
                    // Hitting a Box removes the object with no score or effect.
                    Destroy(gameObject);
                }
            } else if (CompareTag("Nuke Drop")) {
                if (collision.gameObject.CompareTag("Tower")) {
                    if (mc.isNewCollision(GetInstanceID())) {
                        mc.addNuke();
                        sm.playOnce("pick up",1);
                    }
                    Destroy(gameObject);
                } else if (collision.gameObject.CompareTag("Box")) {
                    Destroy(gameObject);
                }
            } else if (CompareTag("Energy Drop")) {
                if (collision.gameObject.CompareTag("Tower")) {
                    if (mc.isNewCollision(GetInstanceID())) {
                        mc.addEnergy();
                        sm.playOnce("pick up", 1);
                    }
                    Destroy(gameObject);
                } else if (collision.gameObject.CompareTag("Box")) {
                    Destroy(gameObject);
                }
            }
        }
    }
}
