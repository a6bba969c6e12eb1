/*
 * Runs a branching conversation between a controlled character and an NPC, driven by a DialogData
 * asset. StartTalking points the two floating labels at the characters, moves the container
 * children to the controlled player's side, and starts a coroutine that walks the items. For each
 * item it shows and speaks the NPC line, fills the option buttons, and waits until SelectOption
 * sets an index. It then speaks the chosen reply and follows that option's target. Callbacks
 * report each speaker starting and stopping, and the ending type once an item without options is
 * reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
    /// <summary>
    /// Called with the character whose line is about to be spoken; OnEndTalking gets the same
    /// character once speech finishes.
    /// </summary>
    public Action<Character> OnStartTalking;

    public Action<Character> OnEndTalking;

    /// <summary>
    /// Receives the type of the ending whose endItem matches the final item.
    /// </summary>
    public Action<DialogData.DialogEndingType> OnDialogEnded;

    public Text npcPlayerText;

    public Text controlledPlayerText;

    /// <summary>
    /// Indexed by option position, so there must be at least as many buttons as options in any
    /// item.
    /// </summary>
    public List<Text> buttonTexts;

    public DialogData dialog;

    /// <summary>
    /// Weight over a jump's normalised time 0..1, multiplying the wobble angle.
    /// </summary>
    public AnimationCurve jumpAnim;

    public RectTransform leftContainer;

    public RectTransform rightContainer;

    private void Start()
    {
        this.ClearAllText();
    }

    /// <summary>
    /// The second loop hides every button, because the first loop has just emptied all their texts.
    /// </summary>
    private void ClearAllText()
    {
        for (int i = 0; i < this.buttonTexts.Count; i++)
        {
            this.buttonTexts[i].text = string.Empty;
        }
        this.npcPlayerText.text = string.Empty;
        this.controlledPlayerText.text = string.Empty;
        for (int i = 0; i < this.buttonTexts.Count; i++)
        {
            this.buttonTexts[i].gameObject.SetActiveWithCheck(!string.IsNullOrEmpty(this.buttonTexts[i].text));
        }
    }

    public void StartTalking(Character controlledPlayer, Character npcPlayer)
    {
        ((GUIFollow)this.npcPlayerText.GetComponent(typeof(GUIFollow))).target = npcPlayer.textPosition;
        ((GUIFollow)this.controlledPlayerText.GetComponent(typeof(GUIFollow))).target = controlledPlayer.textPosition;
        RectTransform rectTransform = this.rightContainer;
        RectTransform rectTransform2 = this.leftContainer;
        // Children end up in the container on the controlled player's side. For example, with the
        // controlled player at x=2 and the NPC at x=5, the right container's children move into
        // the left one.
        if (controlledPlayer.transform.position.x > npcPlayer.transform.position.x)
        {
            rectTransform = this.leftContainer;
            rectTransform2 = this.rightContainer;
        }
        // Goes backwards because each reparent removes a child from rectTransform and shifts the
        // indexes of the children after it.
        for (int i = rectTransform.childCount - 1; i >= 0; i--)
        {
            rectTransform.GetChild(i).SetParent(rectTransform2, false);
        }
        base.StartCoroutine(this.Dialog_Coroutine(controlledPlayer, npcPlayer));
    }

    public void SelectOption(int id)
    {
        // Outside the waiting window, a click leaves selectedOptionId unchanged.
        if (!this.waitingForSelection)
        {
            return;
        }
        this.selectedOptionId = id;
    }

    private IEnumerator Dialog_Coroutine(Character controlledPlayer, Character npcPlayer)
    {
        // The first run begins at startItem. A later run continues from nextStart of the ending
        // stored for the item where the previous run stopped.
        if (string.IsNullOrEmpty(this.activeDialogItem))
        {
            this.activeDialogItem = this.dialog.startItem;
        }
        else
        {
            this.activeDialogItem = this.dialog.GetEnding(this.activeDialogItem).nextStart;
        }
        for (; ; )
        {
            DialogData.DialogItem activeDialogItemData = this.dialog.GetItem(this.activeDialogItem);
            this.selectedOptionId = -1;
            this.ClearAllText();
            if (activeDialogItemData.delay > 0f)
            {
                yield return new WaitForSeconds(this.dialog.GetItem(this.activeDialogItem).delay);
            }
            string npcText = DialogData.GetRandom(Game.instance.language, activeDialogItemData.text);
            if (!string.IsNullOrEmpty(npcText))
            {
                this.npcPlayerText.text = npcText;
                if (OnStartTalking != null)
                {
                    this.OnStartTalking(npcPlayer);
                }
                string npcSpeechText = npcText;
                // Text is shown in the game language, but speech uses the English variant unless
                // the language is French.
                if (Game.instance.language != Language.Fr)
                {
                    npcSpeechText = DialogData.GetRandom(Language.En, activeDialogItemData.text);
                }
                yield return base.StartCoroutine(TextToSpeech.Say_Coroutine(npcSpeechText, npcPlayer.voice, npcPlayer.gameObject));
                if (this.OnEndTalking != null)
                {
                    this.OnEndTalking(npcPlayer);
                }
            }
            // A terminal item ends the conversation after the NPC line, and activeDialogItem keeps
            // its name for the ending lookup.
            if (activeDialogItemData.isEnd)
            {
                this.ClearAllText();
                break;
            }
            int i = 0;
            while (i < activeDialogItemData.options.Count)
            {
                this.buttonTexts[i].text = DialogData.GetRandom(Game.instance.language, activeDialogItemData.options[i].text);
                this.buttonTexts[i].gameObject.SetActiveWithCheck(!string.IsNullOrEmpty(this.buttonTexts[i].text));
                i++;
            }
            this.waitingForSelection = true;
            // After 5 s without a choice, the buttons jump one per second: each jump pulls the
            // timer back by 1 s. After the last button the timer restarts at 0, so with 3 buttons
            // the jumps come at 5, 6, 7, then 12, 13, 14 s.
            float waitingForSelectionTime = 0f;
            float feedbackTime = 5f;
            float feedback2Time = 1f;
            int jumpId = 0;
            while (this.selectedOptionId == -1)
            {
                waitingForSelectionTime += Time.deltaTime;
                if (waitingForSelectionTime > feedbackTime)
                {
                    waitingForSelectionTime -= feedback2Time;
                    // Tilt in degrees (57.29578 converts radians) shrinks as the label gets
                    // longer. 4 characters give atan(0.25) ≈ 14°, and 20 give about 2.9°. An empty
                    // label gives 1/0 = infinity, which is 90°.
                    float angle = Mathf.Atan(1f / (float)this.buttonTexts[jumpId].text.Length) * 57.29578f;
                    base.StartCoroutine(this.Jump(this.buttonTexts[jumpId].transform, angle));
                    jumpId++;
                    if (jumpId >= this.buttonTexts.Count)
                    {
                        waitingForSelectionTime = 0f;
                        jumpId = 0;
                    }
                }
                // Waits one frame before polling the selection again.
                yield return 0;
            }
            this.waitingForSelection = false;
            // Reads the label back, so the shown reply is the same random variant the player saw.
            string playerText = this.buttonTexts[this.selectedOptionId].text;
            this.ClearAllText();
            this.controlledPlayerText.text = playerText;
            if (OnStartTalking != null)
            {
                this.OnStartTalking(controlledPlayer);
            }
            string playerSpeechText = playerText;
            if (Game.instance.language != Language.Fr)
            {
                // The English speech variant is picked again at random, so it need not match the
                // text shown.
                playerSpeechText = DialogData.GetRandom(Language.En, activeDialogItemData.options[this.selectedOptionId].text);
            }
            yield return base.StartCoroutine(TextToSpeech.Say_Coroutine(playerSpeechText, controlledPlayer.voice, controlledPlayer.gameObject));
            if (this.OnEndTalking != null)
            {
                this.OnEndTalking(controlledPlayer);
            }
            this.controlledPlayerText.text = string.Empty;
            // Only the chosen option's target decides the next item.
            this.activeDialogItem = activeDialogItemData.options[this.selectedOptionId].target;
            yield return new WaitForSeconds(0.5f);
        }
        // The ending is keyed by the terminal item's name.
        DialogData.DialogEnding end = this.dialog.GetEnding(this.activeDialogItem);
        if (end == null)
        {
            Debug.LogError("Ending for '" + this.activeDialogItem + "' not found");
        }
        if (this.OnDialogEnded != null)
        {
            this.OnDialogEnded(end.type);
        }
        yield break;
    }

    /// <summary>
    /// Wobbles the button's Z rotation through one sine cycle over 0.3 s, scaled by jumpAnim and
    /// rotMax. The cycle ends at sin(2π)=0, so the rotation settles back to roughly zero.
    /// </summary>
    private IEnumerator Jump(Transform tf, float rotMax)
    {
        float t = 0f;
        float time = 0.3f;
        Vector2 startPos = tf.localPosition;
        while (t < 1f)
        {
            t += Time.deltaTime / time;
            // Clamping makes the last frame evaluate exactly t=1.
            t = Mathf.Clamp01(t);
            float r = this.jumpAnim.Evaluate(t) * Mathf.Sin(t * 3.1415927f * 2f) * rotMax;
            tf.localRotation = Quaternion.Euler(0f, 0f, r);
            yield return 0;
        }
        tf.localPosition = startPos;
        yield break;
    }

    /// <summary>
    /// Set only while the coroutine waits for an option, which gates SelectOption.
    /// </summary>
    private bool waitingForSelection;

    /// <summary>
    /// Keeps its value between conversations, so the next StartTalking resumes from this item's
    /// ending.
    /// </summary>
    private string activeDialogItem = string.Empty;

    /// <summary>
    /// -1 means no option chosen yet. It is reset for every item.
    /// </summary>
    private int selectedOptionId = -1;
}
