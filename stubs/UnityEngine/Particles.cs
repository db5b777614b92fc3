// Stand-in for UnityEngine's particles: an emitter keeps each particle, moving by its velocity, until its energy runs out; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine {
	public struct Particle {
		public Vector3 position, velocity;
		public float energy, size;
	}

	public class ParticleEmitter : Component {
		List<Particle> list = new List<Particle> ();

		public int particleCount { get { return list.Count; } }

		public Particle[] particles {
			get { return list.ToArray (); }
			set {
				list = new List<Particle> (value);
				list.RemoveAll (p => p.energy <= 0);
			}
		}

		public void Emit (Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity){
			Particle p = new Particle ();
			p.position = pos;
			p.velocity = velocity;
			p.size = size;
			p.energy = energy;
			list.Add (p);
		}

		void Update (){
			float dt = Time.deltaTime;
			for (int i = list.Count - 1; i >= 0; i--){
				Particle p = list [i];
				p.energy -= dt;
				if (p.energy <= 0){
					list.RemoveAt (i);
					continue;
				}
				p.position += p.velocity * dt;
				list [i] = p;
			}
		}
	}

	// its particles would only be drawn, so Emit does nothing here
	public class ParticleSystem : Component {
		public void Emit (int count){}
	}
}
