/*
 * Sizes a dust particle emitter to its parent's sprite. In Start the shape module takes the
 * sprite's scaled width and height, and the emission rate is half the length of that area's
 * diagonal: a 6 by 8 area gives 10 / 2 = 5 particles per second.
 */
using UnityEngine;

public class DustParticles : MonoBehaviour 
{
	private ParticleSystem dustParticles;
	private ParticleSystem.Particle[] particles;
	private Bounds particleBounds;

	// Use this for initialization
	void Start ()
	{
		dustParticles = GetComponent<ParticleSystem> ();

		particleBounds = transform.parent.GetComponent<SpriteRenderer> ().sprite.bounds;
		// Buffer sized to the particle system's maximum particle count.
		particles = new ParticleSystem.Particle[dustParticles.main.maxParticles];
		ParticleSystem.ShapeModule shape = dustParticles.shape;

		shape.scale = new Vector3 (particleBounds.size.x * transform.parent.localScale.x, particleBounds.size.y * transform.parent.localScale.y, 0);

		ParticleSystem.EmissionModule emission = dustParticles.emission;
		emission.rateOverTime = new Vector2 (particleBounds.size.x * transform.parent.localScale.x, particleBounds.size.y * transform.parent.localScale.y).magnitude / 2f;
	}

	// Update is called once per frame
	void Update()
	{
	}
}
