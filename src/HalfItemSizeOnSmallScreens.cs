/*
 * Every frame, in edit mode too, picks small or normal values by ScreenManager.IsSmallScreen. It
 * applies them to the RectTransform size and to the Text font size, each behind its own flag. Font
 * sizes are rounded to whole numbers.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class HalfItemSizeOnSmallScreens : MonoBehaviour
{
    public bool useForSize;
    public Vector2 smallScreenSize;
    public Vector2 normalScreenSize;

    public bool useForText;
    public float smallTextSize;
    public float normalTextSize;

    Text t;

    void Update()
    {
        if (useForSize)
        {
            (transform as RectTransform).sizeDelta = ScreenManager.IsSmallScreen ? smallScreenSize : normalScreenSize;
        }

        if (useForText)
        {
            // Looks up the Text once and caches it for later frames.
            if (!t) t = GetComponent<Text>();
            t.fontSize = Mathf.RoundToInt(ScreenManager.IsSmallScreen ? smallTextSize : normalTextSize);
        }
    }
}
