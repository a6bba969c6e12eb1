/*
 * Animates a "loading" label whose trailing dots appear one by one, using real time so it keeps
 * running while the game is paused. Timing restarts each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour
{
    Text text;
    float enableTime;
    float noLoadingTime;

    float secondsPerFill = 1.0f;
    float dotCount = 3;

    void Awake()
    {
        text = GetComponent<Text>();
        text.text = string.Empty;
    }

    void OnEnable()
    {
        enableTime = Time.realtimeSinceStartup;
        // Updates at once on enable so the first frame already shows the animation rather than
        // older text.
        Update();
    }

    void Update()
    {
        float t = Time.realtimeSinceStartup - enableTime - noLoadingTime;

        if (t < 0)
        {
            text.text = string.Empty;
            return;
        }

        // With dotCount 3 and secondsPerFill 1, there are four positions per second. At t = 0.6,
        // 0.6 × 4 = 2.4, so dotId is 2. Dots from index 2 on sit inside a transparent color tag,
        // showing "loading..". At dotId 0, all dots are hidden.
        int dotId = Mathf.FloorToInt((t / secondsPerFill) * (dotCount + 1) % (dotCount + 1));
        string dots = string.Empty;

        for (int i = 0; i < dotCount + 1; i++)
        {
            if (i == dotId) dots += "<color=#ffffff00>";
            dots += ".";
        }

        dots += "</color>";

        text.text = "loading" + dots;
    }
}
