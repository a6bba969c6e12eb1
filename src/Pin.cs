/*
 * Drives one physics pin. Awake turns its body to a random whole-degree angle and raises its
 * center of mass. Each 2D collision sprays black particles and plays a sound, both scaled by
 * impact speed, then marks the pin dropped and raises OnDropped. The Start coroutine sets draw
 * order from height, waits until isSpawning is cleared and a collision has happened, then runs
 * until the pin has been outside the main camera view for 0.2 seconds in a row.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
public class Pin : MonoBehaviour
{
	private ParticleSystem particles;
	public SoundDefinition collisionSound;
	public Collider2D groundCollider;
	public Rigidbody2D physicObj;
	public bool isSpawning;
	public Vector3 lastCollisionPos;
	public float lastForceTime;
	public bool autoLayer = true;
	public event Action<Pin> OnDropped;
	public event Action<Pin> BeforeDestroy;
	public bool dropped{ get; private set; }

	private void Awake ()
	{
		this.particles = GetComponentInChildren<ParticleSystem> ();
		this.physicObj.transform.rotation = Quaternion.Euler(0,0,UnityEngine.Random.Range(0,360));
		this.physicObj.centerOfMass = Vector3.up * 0.1f;
	}

	private void OnDrawGizmos ()
	{
		Gizmos.DrawWireSphere (this.physicObj.transform.TransformPoint(this.physicObj.centerOfMass), 0.05f);
	}
	
	private bool isVisible
	{
		get
		{
	        Vector3 pos = Camera.main.WorldToViewportPoint(this.physicObj.transform.position);
		    return pos.x >= 0.0f && pos.x <= 1.0f && pos.y >= 0.0f && pos.y <= 1.0f;
		}
	}
	
	private IEnumerator Start ()
	{
		if(autoLayer)
			this.GetComponentInChildren<SpriteRenderer>().sortingOrder = Mathf.FloorToInt(transform.position.y * -1000);
		
		while(this.isSpawning || !this.dropped)
			yield return 0;
		
		float invisibleTime = 0;
		
		// Any visible frame resets the counter, so only a continuous 0.2 s off screen ends the
		// loop.
		while(invisibleTime < 0.2f)
		{
			if(!this.isVisible)
				invisibleTime += Time.deltaTime;
			else
				invisibleTime = 0;
			yield return 0;
		}
	}

	void OnCollisionEnter2D (Collision2D c)
	{
		// One particle per unit of impact speed, rounded down: speed 12.7 emits 12, and a speed
		// below 1 emits none.
		int particleCount = Mathf.FloorToInt (c.relativeVelocity.magnitude * 1);
		// Crossing with the view axis gives a direction perpendicular to the impact in the XY
		// plane.
		Vector3 baseDir = Vector3.Cross (c.relativeVelocity.normalized, Vector3.forward);
		float particleSpeed = c.relativeVelocity.magnitude * 0.1f;
		for (int i = 0; i < particleCount; i++) {
			this.particles.Emit (c.contacts[i % c.contacts.Length].point, (baseDir + (Vector3)UnityEngine.Random.insideUnitCircle)*particleSpeed, UnityEngine.Random.Range(0.01f, 0.02f), UnityEngine.Random.Range (0.1f, 0.3f), Color.black);
		}
		
		// Speed 0 gives volume 0.1, speed 15 gives 0.55, and speed 30 or more gives 1.
		float volume = Mathf.Lerp(0.1f, 1f, Mathf.InverseLerp(0,30f, c.relativeVelocity.magnitude));
		
		if (volume > 0)
			this.collisionSound.Play (this.physicObj.transform.position, volume, 1f);
		
		this.dropped = true;
		
		this.lastCollisionPos = this.physicObj.transform.position;

		if (OnDropped != null)
			OnDropped (this);
	}


}
