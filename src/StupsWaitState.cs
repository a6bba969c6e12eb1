/*
 * Runs a row of characters from controller.characters, with one active at a time. Tapping a
 * character sets controller.lastTouched, and while the active character is idle Update queues
 * turn, poke or hit animations toward it. Controller events "action-stups", "action-hit" and
 * "impact" pass activity along the row, knock characters into lying animations, raise a speed
 * level used in animation names, and end the sub-scene at the night or hit character. Swipes turn
 * the other characters, and the first character can leave. ImmediateStupsJump and ImmediateHitNext
 * jump the row straight into a later layout.
 */
using UnityEngine;

public class StupsWaitState : ObjectFSMState
{
    bool hitExecuted;
    /// <summary>
    /// nightEnded and hitEnded make each sub-scene end fire once; unlike hasLeft and hitExecuted
    /// they are not reset on entry, so they stay set across re-entries.
    /// </summary>
    bool nightEnded;
    bool hitEnded;
    /// <summary>
    /// Set by ImmediateHitNext; keeps "action-hit" from shrinking the camera's maxScale to 0.65.
    /// </summary>
    bool cutFromHit;
    bool hasLeft;

    public StupsController controller;

    /// <summary>
    /// Level inserted into animation names, such as "anim-stupstense-hit-1-stupstense". Events
    /// raise it up to the maxima of 2, and new taps or target changes reset it to 0, so names use
    /// 0, 1 or 2.
    /// </summary>
    int speed;
    int maxHitSpeed = 2;
    int maxStupsSpeed = 2;

    public override void OnEnterState()
    {
        hasLeft = false;

        if (Game.fixWebgl)
        {
            // Runs before hitExecuted is cleared below, so its guard still sees whether a hit
            // happened during an earlier stay in this state.
            ImmediateHitNext();
            ImmediateStupsJump();
        }
        hitExecuted = false;

        // The first character in the list is made active on entry and brought into the tense pose.
        controller.activeCharacter = controller.characters[0];
        controller.activeCharacter.QueueAction("anim-stupsrelaxed-active-stupstense");
        controller.activeCharacter.QueueAction("anim-stupstense");

        UpdateSortingLayers();

        controller.OnAnimationEvent += HandleAnimationEvent;

        base.OnEnterState();
    }

    public override void OnExitState()
    {
        controller.OnAnimationEvent -= HandleAnimationEvent;

        base.OnExitState();
    }

    public override void Update()
    {
        // Lastet zum anfassen.
        if (!hasLeft)
        {
            for (int i = 0; i < controller.characters.Count; i++)
            {
                var character = controller.characters[i];

                // Characters whose last queued action is a lying animation are skipped, so fallen
                // ones cannot be tapped.
                if (character.queueEndAction.StartsWith("anim-lie"))
                {
                    continue;
                }

                if (Game.input.ContainsClick(character.screenRect, true))
                {
                    // Tapping the active character targets the one it faces; tapping another makes
                    // that one the target. Only the first match in list order counts per frame.
                    if (character == controller.activeCharacter)
                    {
                        controller.lastTouched = character.nextPlayerInViewDir;
                    }
                    else
                    {
                        controller.lastTouched = character;
                    }

                    speed = 0;

                    break;
                }
            }
        }

        // Focus changeg,
        if (controller.activeCharacter != controller.lastTouched && controller.lastTouched != null && !controller.activeCharacter.IsBusy)
        {
            // The target must differ and exist, and the active character must be idle. If the
            // target lies ahead in the facing the queue will end with, the character tenses up or
            // acts; otherwise it turns, keeping its pose.
            if (controller.activeCharacter.FindPlayerInDir(controller.lastTouched, controller.activeCharacter.queueEndLookDir))
            {
                if (controller.activeCharacter.queueEndAction == "anim-stupsrelaxed")
                {
                    controller.activeCharacter.QueueAction("anim-stupsrelaxed-active-stupstense");
                    controller.activeCharacter.QueueAction("anim-stupstense");
                }
                else if (controller.activeCharacter.queueEndAction == "anim-stupstense")
                {
                    // A hit needs the controller's facing and a last standing next character;
                    // otherwise the active character pokes and relaxes.
                    if (controller.activeCharacter.lookDir == controller.dir && IsLastStandingPlayer(controller.activeCharacter.nextPlayerInViewDir))
                    {
                        if (!controller.activeCharacter.nextPlayerInViewDir.IsBusy)
                        {
                            controller.activeCharacter.QueueAction("anim-stupstense-hit-" + speed + "-stupstense");
                            controller.activeCharacter.QueueAction("anim-stupstense-" + speed + "-stupsrelaxed");
                            controller.activeCharacter.QueueAction("anim-stupsrelaxed");

                            // An active character with nobody behind it leaves right after queuing
                            // the hit.
                            if (controller.activeCharacter.nextPlayerOnBack == null)
                            {
                                Leave(controller.activeCharacter);
                            }

                            // The first hit resets speed and sets hitExecuted, which decides where
                            // Leave goes and enables ImmediateHitNext.
                            if (!hitExecuted)
                            {
                                speed = 0;
                                hitExecuted = true;
                            }
                        }
                    }
                    else
                    {
                        controller.activeCharacter.QueueAction("anim-stupstense-poke-" + speed + "-stupstense");
                        controller.activeCharacter.QueueAction("anim-stupstense");
                        controller.activeCharacter.QueueAction("anim-stupstense-" + speed + "-stupsrelaxed");
                        controller.activeCharacter.QueueAction("anim-stupsrelaxed");
                    }
                }
            }
            else
            {
                if (controller.activeCharacter.queueEndAction == "anim-stupsrelaxed")
                {
                    controller.activeCharacter.QueueAction("anim-stupsrelaxed-turn-stupsrelaxed");
                    controller.activeCharacter.QueueAction("anim-stupsrelaxed");
                }
                else if (controller.activeCharacter.queueEndAction == "anim-stupstense")
                {
                    controller.activeCharacter.QueueAction("anim-stupstense-turn-stupstense");
                    controller.activeCharacter.QueueAction("anim-stupstense");
                }
            }
        }

        // Anderer Spieler wird gedreht.
        for (int i = 0; i < controller.characters.Count; i++)
        {
            var character = controller.characters[i];

            // The first character has its own leave gesture below; last standing characters are
            // also skipped.
            if (IsLastStandingPlayer(character) || character == controller.characters[0])
            {
                continue;
            }

            if (character.IsBusy)
            {
                continue;
            }

            // A swipe against the facing (the negated look vector) turns the character, keeping
            // its relaxed or tense pose.
            bool swipe = Game.input.CheckSwipe(-character.lookDirVector, character.screenRect, SwipeMode.OutOrOver);
            if (swipe)
            {
                if (character.queueEndAction == "anim-stupsrelaxed")
                {
                    character.QueueAction("anim-stupsrelaxed-turn-stupsrelaxed");
                    character.QueueAction("anim-stupsrelaxed");
                }
                else if (character.queueEndAction == "anim-stupstense")
                {
                    character.QueueAction("anim-stupstense-turn-stupstense");
                    character.QueueAction("anim-stupstense");
                }
            }
        }

        // Gehen
        var firstPlayer = controller.characters[0];
        if (controller.activeCharacter == firstPlayer && !firstPlayer.IsBusy && !hasLeft)
        {
            bool swipe = Game.input.CheckSwipe(-firstPlayer.lookDirVector, firstPlayer.screenRect, SwipeMode.OutOrOver);
            // A click in the rect extension on the side opposite controller.dir (RIGHT when it is
            // Left, else LEFT) also counts as a leave gesture.
            bool leaveClick = Game.input.ContainsClick(SpriteUtils.GetRect(controller.dir == Direction.Left ? RectExtensionType.RIGHT : RectExtensionType.LEFT, controller.characters[0].screenRect), true);

            if (leaveClick || swipe)
            {
                // A relaxed first character leaves, while a tense one only relaxes, so leaving
                // then takes a second gesture.
                if (firstPlayer.queueEndAction == "anim-stupsrelaxed")
                {
                    Leave(firstPlayer);
                }
                else if (firstPlayer.queueEndAction == "anim-stupstense")
                {
                    firstPlayer.QueueAction("anim-stupstense-" + speed + "-stupsrelaxed");
                    firstPlayer.QueueAction("anim-stupsrelaxed");
                }
            }
        }

        base.Update();
    }

    void UpdateSortingLayers()
    {
        for (int i = 0; i < controller.characters.Count; i++)
        {
            // Sorting order is minus the list distance from the active character. With the active
            // one at index 2, it gets 0 and is drawn in front, indices 1 and 3 get -1, and index 0
            // gets -2.
            int distToPlayerStart = Mathf.Abs(controller.characters.IndexOf(controller.activeCharacter) - i);
            controller.characters[i].sortingOrder = -distToPlayerStart;
        }
    }

    public void ImmediateStupsJump()
    {
        // Everyone faces controller.dir, cutFromNightCharacter is posed tense and the rest
        // relaxed. The target's tense start is then replaced by the direct poke while the camera
        // follows it.
        var target = controller.cutFromNightCharacter;

        for (int i = 0; i < controller.characters.Count; i++)
        {
            controller.characters[i].lookDir = controller.dir;

            if (controller.characters[i] == target)
            {
                controller.characters[i].StartActionImmediately("anim-stupstense");
            }
            else
            {
                controller.characters[i].StartActionImmediately("anim-stupsrelaxed");
            }
        }

        Scene.mainCamera.SetFollowTarget(target.transform);
        target.StartActionImmediately("anim-direct-poke-stupstense");
        target.QueueAction("anim-stupstense-" + speed + "-stupsrelaxed");
        target.QueueAction("anim-stupsrelaxed");
    }

    public void ImmediateHitNext()
    {
        if (!hitExecuted)
        {
            return;
        }

        var target = controller.cutFromButtonToHitCharacter;

        for (int i = 0; i < controller.characters.Count; i++)
        {
            controller.characters[i].lookDir = controller.dir;

            // Everyone up to the target is tense, the next one relaxed, the last on the slope, the
            // second-to-last at the edge, and the rest flat. Branch order matters: if the target
            // is second-to-last, the last gets relaxed, not the slope. With 6 characters and the
            // target at index 1, this gives tense 0–1, relaxed 2, flat 3, edge 4, slope 5.
            if (i <= controller.characters.IndexOf(target))
            {
                controller.characters[i].StartActionImmediately("anim-stupstense");
            }
            else if (i == controller.characters.IndexOf(target) + 1)
            {
                controller.characters[i].StartActionImmediately("anim-stupsrelaxed");
            }
            else if (i == controller.characters.Count - 1)
            {
                controller.characters[i].StartActionImmediately("anim-lieslope");
            }
            else if (i == controller.characters.Count - 2)
            {
                controller.characters[i].StartActionImmediately("anim-lieedge-end");
            }
            else
            {
                controller.characters[i].StartActionImmediately("anim-lieflat-end");
            }
        }

        // Fixes maxScale at 1, and cutFromHit keeps later hits from changing it.
        Scene.mainCamera.maxScale = 1f;
        cutFromHit = true;

        Scene.mainCamera.SetFollowTarget(target.transform);
        target.StartActionImmediately("anim-direct-hit-stupstense");
        target.QueueAction("anim-stupstense-" + speed + "-stupsrelaxed");
        target.QueueAction("anim-stupsrelaxed");
    }

    void HandleAnimationEvent(Character character, string eventName)
    {
        if (eventName == "action-stups")
        {
            // Activity passes to the faced character, which plays a passive reaction at the
            // current speed and updates sorting once tense.
            var newActiveCharacter = character.nextPlayerInViewDir;

            if (newActiveCharacter)
            {
                Scene.mainCamera.SetFollowTargetSmooth(newActiveCharacter.transform);
                controller.activeCharacter = newActiveCharacter;

                newActiveCharacter.QueueAction("anim-stupsrelaxed-passive-" + speed + "-stupstense");
                newActiveCharacter.QueueAction("anim-stupstense", () => UpdateSortingLayers());

                // Target and speed reset when the new active character will face a different way
                // than the stupsing one, or is second-to-last in the list.
                if (newActiveCharacter.queueEndLookDir != character.lookDir || newActiveCharacter == controller.characters[controller.characters.Count - 2])
                {
                    controller.lastTouched = null;
                    speed = 0;
                }

                // night/day
                if (newActiveCharacter == controller.nightCharacter && !nightEnded)
                {
                    nightEnded = true;
                    controller.lastTouched = null;
                    speed = 0;

                    // The "nightcouple" end is deferred to the end of the frame and fires once
                    // because of nightEnded.
                    UnityExtensions.DoActionAtEndOfFrame(this, () => 
                    {
                        GetComponentInParent<SubSceneState>().End("nightcouple");
                    });
                }
            }
            // Rises after every stups event, even with nobody in view, capped at 2: 0, 1, 2, 2.
            if (speed < maxStupsSpeed)
            {
                speed++;
            }
        }

        if (eventName == "action-hit")
        {
            var pushedCharacter = character.nextPlayerInViewDir;

            if (pushedCharacter)
            {
                if (!cutFromHit)
                {
                    Scene.mainCamera.maxScale = 0.65f;
                }

                // The fall depends on how many characters stand beyond the pushed one: none gives
                // slope, one gives edge, more gives flat.
                if (pushedCharacter.nextPlayerInViewDir == null)
                {
                    pushedCharacter.StartActionImmediately("anim-stupsrelaxed-fall-lieslope");
                    pushedCharacter.QueueAction("anim-lieslope");
                }
                else if (pushedCharacter.nextPlayerInViewDir.nextPlayerInViewDir == null)
                {
                    pushedCharacter.StartActionImmediately("anim-stupsrelaxed-fall-lieedge");
                    pushedCharacter.QueueAction("anim-lieedge");
                }
                else
                {
                    pushedCharacter.StartActionImmediately("anim-stupsrelaxed-fall-lieflat");
                    pushedCharacter.QueueAction("anim-lieflat");
                }

                // The character behind the hitter becomes active. Unless it already ends tense, it
                // turns if not facing the hitter and then tenses, and the camera follows it.
                if (character.nextPlayerOnBack)
                {
                    if (character.nextPlayerOnBack.queueEndAction != "anim-stupstense")
                    {
                        if (character.nextPlayerOnBack.nextPlayerInViewDir != character)
                        {
                            character.nextPlayerOnBack.QueueAction("anim-stupsrelaxed-turn-stupsrelaxed");
                        }

                        character.nextPlayerOnBack.QueueAction("anim-stupsrelaxed-passive-" + speed + "-stupstense");
                        character.nextPlayerOnBack.QueueAction("anim-stupstense");
                    }

                    Scene.mainCamera.SetFollowTargetSmooth(character.nextPlayerOnBack.transform);
                    controller.activeCharacter = character.nextPlayerOnBack;
                    controller.lastTouched = null;

                    if (speed < maxHitSpeed)
                    {
                        speed++;
                    }
                }

                UpdateSortingLayers();

                // hit
                if (pushedCharacter == controller.hitCutCharacter && !hitEnded)
                {
                    // Ends with "hit" once, when the pushed character is
                    // controller.hitCutCharacter.
                    hitEnded = true;
                    GetComponentInParent<SubSceneState>().End("hit");
                }
            }
        }

        if (eventName == "impact")
        {
            if (character.nextPlayerInViewDir)
            {
                // Edge and flat lying characters play their impact and settle into the end pose;
                // slope lying ones are left alone.
                if (character.nextPlayerInViewDir.queueEndAction == "anim-lieedge")
                {
                    character.nextPlayerInViewDir.StartActionImmediately("anim-lieedge-impact");
                    character.nextPlayerInViewDir.QueueAction("anim-lieedge-end");
                }

                if (character.nextPlayerInViewDir.queueEndAction == "anim-lieflat")
                {
                    character.nextPlayerInViewDir.StartActionImmediately("anim-lieflat-impact");
                    character.nextPlayerInViewDir.QueueAction("anim-lieflat-end");
                }
            }
        }
    }

    void Leave(Character target)
    {
        // Blocks further taps and leave gestures for the rest of this stay in the state.
        hasLeft = true;

        target.QueueAction("anim-stupsrelaxed-leave-walk");
        target.QueueAction("anim-walk-loop-walk");
        target.QueueAction("anim-walk-loop-walk");
        // After the third walk loop, the facing is stored in Scene.lastSceneDirection. The
        // sub-scene then ends with "finished" if a hit happened, or else returns to
        // StupsApproachState.
        target.QueueAction("anim-walk-loop-walk", () =>
        {
            Scene.lastSceneDirection = target.lookDir;

            if (hitExecuted)
            {
                GetComponentInParent<SubSceneState>().End("finished");
            }
            else
            {
                fsm.SetStateByType<StupsApproachState>();
            }
        });
    }

    bool IsLastStandingPlayer(Character target)
    {
        // Last standing means nobody stands in view, or the next character's last queued action is
        // a lying animation.
        if (target.nextPlayerInViewDir == null)
        {
            return true;
        }

        if (target.nextPlayerInViewDir.queueEndAction.StartsWith("anim-lie"))
        {
            return true;
        }

        return false;
    }
}
