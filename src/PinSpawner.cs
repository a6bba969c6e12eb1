/*
 * Spawns a pin under the mouse on each left press and keeps it flagged as spawning until release.
 * Every live pin is tracked in a list. New and existing pins ignore each other's ground colliders,
 * and each pin's first OnDropped is passed on through OnPinDropped.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


public class PinSpawner : MonoBehaviour
{
	public GameObject pinPrefab;
	public event Action<Pin> OnPinDropped;
	public Pin activePin;
	public List<Pin> pins = new List<Pin>();

	void Start ()
	{
	}
	
	void Update ()
	{
		Vector3 mousePos = 
			Physics2D.GetRayIntersection (Camera.main.ScreenPointToRay (Input.mousePosition)).point;

		if (Input.GetMouseButtonDown (0)) {
			Vector3 spawnPos = (new Vector3 (0, UnityEngine.Random.Range(-0.6f, -0.8f)));
			// Spawn y is random in [-0.8, -0.6] but kept at least 0.05 below the mouse: mouse y
			// -0.7 with a roll of -0.65 gives -0.75.
			spawnPos.y = Mathf.Min(spawnPos.y, mousePos.y - 0.05f);
			this.activePin = (Instantiate (this.pinPrefab, spawnPos, Quaternion.identity)as GameObject).GetComponent<Pin> ();
			this.activePin.OnDropped += this.OnDropped;
			this.activePin.BeforeDestroy += this.BeforeDestroy;

			// The integer overload excludes its max, so the torque is -1 or 0.
			this.activePin.physicObj.AddTorque (UnityEngine.Random.Range (-1, 1));

			// Runs before the Add below, so the new pin is never paired with its own ground
			// collider.
			foreach (Pin p in this.pins) {
				foreach (Collider2D collider in this.activePin.physicObj.GetComponentsInChildren<Collider2D>()) {
					Physics2D.IgnoreCollision (collider, p.groundCollider);
				}
				foreach (Collider2D collider in p.physicObj.GetComponentsInChildren<Collider2D>()) {
					Physics2D.IgnoreCollision (collider, this.activePin.groundCollider);
				}
			}

			this.activePin.physicObj.transform.position = mousePos;
			this.activePin.isSpawning = true;

			this.pins.Add (this.activePin);
		} 

		if (Input.GetMouseButtonUp (0)) {
			if (this.activePin) {
				this.activePin.isSpawning = false;
				this.activePin = null;
			}
		}
	}
	
	public void OnDropped (Pin pin)
	{
		// Unsubscribing means later collisions of the same pin are not forwarded again.
		pin.OnDropped -= this.OnDropped;

		if (this.OnPinDropped != null)
			this.OnPinDropped (pin);
	}
	
	public void BeforeDestroy (Pin pin)
	{
		pin.BeforeDestroy -= this.BeforeDestroy;
		this.pins.Remove (pin);
	}


}
