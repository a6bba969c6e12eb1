/*
 * Reacts once to a listed object entering the trigger by inverting the camera if set, showing
 * enableOnEnter and playing a sound, and undoes this when the object leaves. Releasing the mouse
 * button while entered marks the trigger ended and calls FinishPhysics on the PhysicalPuppet.
 * After that, any collider passes the filter and exits skip the undo, so the effects stay.
 */
using System.Collections.Generic;
using UnityEngine;


public class PuppetTrigger : MonoBehaviour
{
    public List<GameObject> triggerObjects;
	public SoundDefinition triggerEnterSound;
	public SoundDefinition triggerExitSound;
	public GameObject enableOnEnter;
	public bool invertOnEnter;
	/// <summary>
	/// Blocks repeat enters from other colliders until an exit clears it.
	/// </summary>
	private bool entered;
	private bool ended;

	void Start ()
	{
		// Hidden at start so it shows only while something is inside.
		if (this.enableOnEnter)
			this.enableOnEnter.SetActive (false);
	}
	
	void Update ()
	{
		if (Input.GetMouseButtonUp (0) && this.entered) {
			this.ended = true;
			GetComponent<PhysicalPuppet>().FinishPhysics (0.1f, null);
		}
	}
	
	void OnTriggerEnter2D (Collider2D c)
	{
		if (!this.triggerObjects.Contains (c.gameObject) && !this.ended) {
			return;
		}

		if (this.entered)
			return;
		
		if (this.invertOnEnter) {
            Scene.mainCamera.Invert();
        }
		
		if (this.enableOnEnter) {

            this.enableOnEnter.SetActive(true);
        }
		
		if (this.triggerEnterSound) {
            this.triggerEnterSound.Play(c.gameObject);
		}
		
		this.entered = true;
	}
	
	void OnTriggerExit2D (Collider2D c)
	{
		if (!this.entered)
			return;

		if (!this.triggerObjects.Contains (c.gameObject) && !this.ended)
			return;

		if (!this.ended) {
			if (this.invertOnEnter) {
				Scene.mainCamera.Invert();
			}

			if (this.enableOnEnter) {

                this.enableOnEnter.SetActive(false);
            }
			
			if (this.triggerExitSound) {
                this.triggerExitSound.Play(c.gameObject);
            }
		}
		
		this.entered = false;
	}
}
