/*
 * Runs a hold-to-progress interaction that begins after the character's crouch finishes. Touching
 * the character advances shitProgress over time, moves two pins in turn along a start-to-end path,
 * and raises a looping sound's volume and pitch. Progress from 0 to 1 drives pin1 and from 1 to 2
 * drives pin2, with each pin released to physics at its end. At 2, a wait animation plays and its
 * completion switches to WalkSceneState.
 */
using UnityEngine;

public class SexChangeStateShit : ObjectFSMState
{
    public Character character;

    /// <summary>
    /// Seconds of holding per unit of progress, so each pin needs about 3 seconds of touch and both
    /// together about 6.
    /// </summary>
    float shitTime = 3;
    float shitProgress;
    bool finished;
    bool started;

    public Pin pin1;
    public Pin pin2;

    public Transform startTransform;
    public Transform endTransform;

    // Shit
    public SoundDefinition sound;
    AudioSource playingSound;
    float lastSoundFinishedTime;

    public override void OnEnterState()
    {
        finished = false;
        started = false;

        shitProgress = 0f;

        character.showOverlay = true;

        pin1.gameObject.SetActive(false);
        pin2.gameObject.SetActive(false);

        UpdateShitPos();

        character.QueueAction("anim-sexchange-turn");
        character.QueueAction("anim-sexchange-crouch");
        character.QueueAction("anim-sexchange-press-idle");

        character.animationController.OnAnimationFinished += OnAnimationFinished;

        playingSound = sound.Play(character.gameObject, 0f, 1f);
        playingSound.loop = true;

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        character.animationController.OnAnimationFinished -= OnAnimationFinished;

        character.showOverlay = false;

        if (playingSound)
        {
            playingSound.Stop();
            playingSound = null;
        }

        base.OnExitState();
    }

    public override void Update()
    {
        // Targets used when not touching, so the sound eases toward silence at half pitch.
        float targetVolume = 0;
        float targetPitch = 0.5f;

        if (!finished && started)
        {
            bool sucking = Game.input.ContainsTouch(character.screenRect, true);

            if (sucking)
            {
                // Switches only when that animation is the last queued one, so transitions queued
                // earlier are not cut off.
                if (character.queueEndAction == "anim-sexchange-press-idle")
                {
                    character.StartActionImmediately("anim-sexchange-press");
                }

                shitProgress += Time.deltaTime / shitTime;

                targetVolume = 1;
                targetPitch = 1.2f;

                UpdateShitPos();
            }
            else if (character.queueEndAction == "anim-sexchange-press")
            {
                character.StartActionImmediately("anim-sexchange-press-idle");
            }

            // Finished.
            if (!finished && shitProgress >= 2f)
            {
                // finished keeps the wait animation from being restarted on later frames.
                character.StartActionImmediately("anim-sexchange-press-wait", () => { fsm.SetStateByType<WalkSceneState>(); });
                finished = true;
            }
        }

        if (playingSound)
        {
            // The lerp factors scale with frame time: at 60 fps, volume closes about 13% of the
            // remaining gap per frame and pitch about 3%.
            playingSound.volume = Mathf.Lerp(playingSound.volume, targetVolume, Time.deltaTime * 8);
            playingSound.pitch = Mathf.Lerp(playingSound.pitch, targetPitch, Time.deltaTime * 2);
        }

        base.Update();
    }

    void OnAnimationFinished(string anim)
    {
        if (anim == "anim-sexchange-crouch")
        {
            started = true;
            pin1.gameObject.SetActive(true);
            UpdateShitPos();
        }
    }

    void UpdateShitPos()
    {
        // Once progress reaches 1 while pin1 is still kinematic, pin1 is released with torque. Its
        // sorting layer changes after 0.3 s, and after 0.5 s progress is set back to exactly 1 and
        // pin2 is shown.
        if (shitProgress < 1f)
        {
            float t = Mathf.InverseLerp(0, 1f, shitProgress);
            pin1.physicObj.transform.position = Vector3.Lerp(startTransform.position, endTransform.position, t);
            pin1.physicObj.transform.rotation = Quaternion.Slerp(startTransform.rotation, endTransform.rotation, t);
        }
        else if (pin1.physicObj.isKinematic)
        {
            pin1.physicObj.isKinematic = false;
            pin1.physicObj.AddTorque(10f);

            UnityExtensions.DelayedAction(this, 0.3f, () => pin1.physicObj.GetComponent<SpriteRenderer>().sortingLayerName = "Front2");

            UnityExtensions.DelayedAction(this, 0.5f, () =>
            {
                shitProgress = 1;
                pin2.gameObject.SetActive(true);
                UpdateShitPos();
            });
        }

        if (shitProgress <= 2f)
        {
            // InverseLerp clamps, so below 1 pin2 sits at the start; for example, progress 1.5
            // gives t = 0.5, halfway along.
            float t = Mathf.InverseLerp(1f, 2f, shitProgress);
            pin2.physicObj.transform.position = Vector3.Lerp(startTransform.position, endTransform.position, t);
            pin2.physicObj.transform.rotation = Quaternion.Slerp(startTransform.rotation, endTransform.rotation, t);
        }
        else if (pin2.physicObj.isKinematic)
        {
            pin2.physicObj.isKinematic = false;
            pin2.physicObj.AddTorque(-10f);
        }
    }
}
