/*
 * Spawns short-lived particle effects under a shared parent and clears them between rounds. create
 * picks one of four template systems by name, clones it under particleSystems, and sets its speed,
 * pose and a softened tint. Each clone is destroyed after its start lifetime, while restart
 * removes any left over.
 */
using UnityEngine;

namespace Topple {
	public class ParticleManager : MonoBehaviour {
		
		public Transform particleSystems;
		public ParticleSystem destroyParticle;
		public ParticleSystem explodeParticle;
		public ParticleSystem spawnParticle;
		public ParticleSystem trailParticle;

		void Start () {
		}

		void Update () {
		}

		/// <summary>
		/// Children from index 4 on are destroyed; the first four are kept.
		/// </summary>
		public void restart () {
			for (int i = 4; i < particleSystems.childCount; i++) {
				if (particleSystems.GetChild (i).gameObject != null)
					Destroy (particleSystems.GetChild (i).gameObject);
			}
		}

		/// <summary>
		/// Only the names "destroy", "explode", "spawn" and "trail" select a template.
		/// </summary>
		public void create (string name, float speed, Vector3 pos, Quaternion rotation, Color color) {
			ParticleSystem p = null;
			if (name.Equals ("destroy")) {
				p = Instantiate (destroyParticle);
			} else if (name.Equals ("explode")) {
				p = Instantiate (explodeParticle);
			} else if (name.Equals ("spawn")) {
				p = Instantiate (spawnParticle);
			} else if (name.Equals ("trail")) {
				p = Instantiate (trailParticle);
			}
			p.transform.parent = particleSystems;
			p.gameObject.SetActive(true);
			ParticleSystem.MainModule mainPSM = p.main;
			mainPSM.startSpeed = speed;
			p.transform.localPosition = pos;
			p.transform.localRotation = rotation;
			float h, s, v;
			Color.RGBToHSV(color, out h, out s, out v);
			// A fully saturated colour is reduced to 0.8 saturation, and the tint is half
			// transparent.
			Color newCol = Color.HSVToRGB(h, s == 1 ? 0.8f : s, v);
			newCol.a = 0.5f;
			p.GetComponent<Renderer> ().material.SetColor ("_TintColor", newCol);
			// Uses the constant start lifetime, so the clone disappears once its particles would
			// have expired.
			if (p.gameObject != null) Destroy (p.gameObject, mainPSM.startLifetime.constant);
		}
	}
}
