/*
 * Draws a ring of particles that follows one touch on a feedback camera. Each frame
 * UpdatePositions moves the object to the touch and springs every particle toward a slot on a
 * rotating, pulsing circle, then writes the particles into the paused particle system by hand. The
 * ring widens and pulses faster while PointerManager reports grabbing or pointing. When the touch
 * ends, End lets the object drift on its last velocity, shrinks the particles to nothing over
 * endFadeoutTime, then destroys it.
 */
using UnityEngine;
using System.Collections;

public class TouchFeedbackInstance : MonoBehaviour
{
	public TouchReference touchRef;

	public FeedbackCam targetCamera;
	
	public float targetForceMultiplier = 100;
	public float minForceMultiplier = 0.5f;
	public float maxForceMultiplier = 1.5f;
	public float particleMaxSize = 0.1f;
	public float particleMinSize = 0.2f;
	public float particleMaxSizeSpeed = 1;
	public float particleMinSizeSpeed = 10;
	public float drag = 1;
	public float radius = 0.2f;
	public float startRadiusMultiplier = 1.5f;
	public float endRadiusMultiplier = 1.5f;
	public float interactionRadiusMultiplier = 2;
	public float interactionPulseSpeedMultiplier = 2;
	public float endFadeoutTime = 0.2f;
	public int maxParticles = 10;
	public float rotationSpeed = 360;
	
	public float pulseMax = 1.2f;
	public float pulseMin = 0.8f;
	public float pulsePeriod = 0.8f;
	
	public float forceRandomness = 0.2f;
	public float endVelocityDamping = 1;
	
	private ParticleSystem pe;
	private int particleCount;
	private ParticleSystem.Particle[] particles;
	private Vector3 velocity;
	private float sizeMultiplier;
	
	private bool wasInteracting;
	
	private Rect interactionRect;
	private float endLerp;
	private bool endStarted = false;
	private float angleOffset = 0;
	
	void Awake()
	{
		pe = GetComponentInChildren<ParticleSystem>();
		// The system is paused so it does not simulate; particle positions come only from
		// SetParticles.
		pe.Pause();
	}
	
	void Start()
	{
		// TouchFeedbackManager assigns targetCamera right after Instantiate, so it is set before
		// Start runs.
		transform.parent = targetCamera.transform;
		// Particles start at full size if an interaction is already under way; otherwise they grow
		// from zero over endFadeoutTime.
		sizeMultiplier = IsInteracting() ? 1 : 0;
		UpdatePositions();
	}

	void LateUpdate()
	{
		// Check if the touch has ended.
		if (touchRef.ended && endStarted == false && this.gameObject.activeInHierarchy)
		{
			StartCoroutine(End ());
		}
		
		// Update size multiplier of particles.
		sizeMultiplier = Mathf.MoveTowards(sizeMultiplier, 1, Game.realDeltaTime / endFadeoutTime);
		
		angleOffset += Game.realDeltaTime * rotationSpeed * Mathf.InverseLerp(Screen.height, 0, Mathf.Max(interactionRect.width, interactionRect.height));
		
		// Update positions
		UpdatePositions();
	}
	
	private IEnumerator End()
	{
		// The velocity is the touch's last pixel movement per second, times orthographicSize per
		// screen height. For example, 10 px in 1/60 s on a 1080 px screen with size 5 gives about
		// 2.78.
		endStarted = true;
		// Update velocity
		velocity = new Vector3(touchRef.deltaPosition.x, 
		                       touchRef.deltaPosition.y, 0) / Game.realDeltaTime / Screen.height * targetCamera.cam.orthographicSize;
		
		// Update the was touching
		wasInteracting = IsInteracting();
		
		// Start the lerp
		LeanTween.value(gameObject, delegate(float obj){
			// endLerp rises from 0 to 1 on an eased curve in estimated real time and scales the
			// particle size down to zero.
			endLerp = obj;
		}, 0, 1, endFadeoutTime).setEase(LeanTweenType.easeInOutCubic).setUseEstimatedTime(true);
		
		float waitEndLerp = 0;
		// Waits endFadeoutTime of real time, matching the tween, before destroying the object.
		while(waitEndLerp < 1)
		{
			waitEndLerp += Game.realDeltaTime / endFadeoutTime;
			yield return 0;
		}
		Destroy(this.gameObject);
		
	}
	
	private bool IsInteracting()
	{
		// Once End has captured an interaction, the ring keeps its wide, fast-pulsing form while
		// it fades.
		if (wasInteracting)
		{
			return true;
		}
		if (PointerManager.IsGrabbing() || PointerManager.IsPreparingGrab())
		{
			return true;
		}
		if (PointerManager.IsPointing(touchRef.position))
		{
			return true;
		}
		return false;
	}
	
	private void UpdatePositions()
	{
		if (endStarted == false)
		{
			var screenPos = touchRef.position;
			var pos = touchRef.ignoreInput ? 
				targetCamera.cam.ScreenToWorldPoint (new Vector3 (screenPos.x, screenPos.y, targetCamera.cam.nearClipPlane)) :
					targetCamera.cam.ScreenToWorldPoint (new Vector3 (screenPos.x, screenPos.y, targetCamera.cam.nearClipPlane));
			pos.z = 0;
			velocity = (pos - transform.position) / Game.realDeltaTime;
			transform.position = pos;
		}
		else
		{
			// Damp the velocity and update positions
			transform.position += velocity * Game.realDeltaTime;
			// Damping is exponential: with endVelocityDamping 1, velocity falls to about 37% after
			// each second of real time, whatever the frame rate.
			velocity *= Mathf.Exp(-Game.realDeltaTime * endVelocityDamping);
		}
		
		// Figure out particle count and create targets
		particleCount = touchRef.ignoreInput ? 0 : maxParticles;
		ExpandParticleArrayIfNecessary();
		
		// Check if interacting
		var radiusMultiplier = IsInteracting() ? interactionRadiusMultiplier : 1;
		var pulseSpeedMultiplier = IsInteracting() ? interactionPulseSpeedMultiplier : 1;
		
		// Update positions
		for (int i=0; i<particleCount; ++i)
		{
			Vector3 target = Vector3.zero;
			if (endStarted == false)
			{
				target		= GetTargetPos (i, radiusMultiplier, pulseSpeedMultiplier);
			}
			else
			{
				target		= GetTargetPos (i, radiusMultiplier * endRadiusMultiplier, pulseSpeedMultiplier);
			}
			// Each particle's seed scales its spring force by up to plus or minus forceRandomness,
			// 0.8 to 1.2 with defaults, so the particles do not move in lockstep.
			var force	= (target - particles[i].position) * 
				Mathf.Lerp(1 - forceRandomness, 1 + forceRandomness, particles[i].randomSeed / (float)uint.MaxValue);
			
			var vFromCenter = target - transform.position;
			if (velocity.magnitude > 0.01f)
			{
				// Slots ahead of the motion pull harder. An angle of 0 between the velocity and
				// the slot direction gives maxForceMultiplier 1.5, and the opposite direction
				// gives 0.5.
				force		*= Mathf.Lerp(minForceMultiplier, maxForceMultiplier, 
				                          Mathf.InverseLerp(180, 0, Vector3.Angle(velocity.normalized,
				                                                                  vFromCenter.normalized)));
			}
			particles[i].velocity += force * targetForceMultiplier * Game.realDeltaTime;
			
			particles[i].velocity *= Mathf.Exp(-Game.realDeltaTime * drag);
			
			particles[i].position += particles[i].velocity * Game.realDeltaTime;
			
			// With defaults, a particle at speed 1 or below gets size 0.1 and one at speed 10 or
			// above gets 0.2, before the fade, camera scale and growth factors.
			particles[i].size = Mathf.Lerp (particleMinSize, particleMaxSize, 
			                                Mathf.InverseLerp(particleMinSizeSpeed, particleMaxSizeSpeed, particles[i].velocity.magnitude)) *
				Mathf.Lerp(1, 0, endLerp) * targetCamera.particleScale * sizeMultiplier;
		}
		
		// Update the particle system
		pe.SetParticles(particles, particleCount);
	}
	
	private Vector3 GetTargetPos(int particleId, float radiusMultiplier = 1, float pulseSpeedMultiplier = 1)
	{
		// Slots are spread evenly: with 10 particles, slot 3 sits at 108 degrees plus the rotation
		// offset.
		var angle = Mathf.Lerp (0, 360, particleId / (float)particleCount) + angleOffset;
		var pulseScale = Mathf.Lerp (pulseMin, pulseMax ,
		                             Mathf.InverseLerp (-1, 1, Mathf.Sin(2 * Mathf.PI * Time.realtimeSinceStartup / pulsePeriod * pulseSpeedMultiplier)));
		// The pulse scales the radius. With defaults, 0.2 * 0.8..1.2 gives 0.16..0.24, cycling
		// every pulsePeriod / pulseSpeedMultiplier real seconds.
		float radiusX = radius * radiusMultiplier * pulseScale;
		float radiusY = radius * radiusMultiplier * pulseScale;
		var center = transform.position;
		center		+= new Vector3(Mathf.Cos (angle * Mathf.Deg2Rad) * radiusX,
		                           Mathf.Sin (angle * Mathf.Deg2Rad) * radiusY, 0);
		return center;
	}
	
	private void ExpandParticleArrayIfNecessary()
	{
		if (particles == null)
		{
			particles = new ParticleSystem.Particle[0];
		}
		if (particles.Length < particleCount)
		{
			var newParticles = new ParticleSystem.Particle[particleCount];
			// Existing particles are kept. Only the new entries are set up, placed on the wider
			// start circle with zero size and a random seed.
			System.Array.Copy(particles, newParticles, Mathf.Min(particles.Length, newParticles.Length));
			var startColor = pe.startColor;
			for (int i=particles.Length; i<newParticles.Length; ++i)
			{
				newParticles[i].position = GetTargetPos(i, startRadiusMultiplier);
				newParticles[i].size = 0;
				newParticles[i].color = startColor;
				newParticles[i].angularVelocity = 0;
				newParticles[i].velocity = Vector3.zero;
				newParticles[i].startLifetime = 1;
				newParticles[i].lifetime = 1;
				newParticles[i].randomSeed = (uint)(Random.value * uint.MaxValue);
			}
			
			particles = newParticles;
		}
	}
}
