/*
 * Debug toggles whose object names carry their values: level numbers, Language names, and "True"
 * or "False" for exhibition mode. Start checks the toggle that matches the current state, and each
 * handler parses its name back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugMenu : MonoBehaviour
{
    public ToggleGroup progressGroup;
    public ToggleGroup languageGroup;
    public ToggleGroup exhibitionModeGroup;

    void Start()
    {
        foreach (Toggle t in this.progressGroup.GetComponentsInChildren<Toggle>())
        {
            t.isOn = t.name == Progress.levelProgress.ToString ();
        }
        foreach (Toggle t in this.languageGroup.GetComponentsInChildren<Toggle>())
        {
            t.isOn = t.name == Game.instance.language.ToString ();
        }
        foreach (Toggle t in this.exhibitionModeGroup.GetComponentsInChildren<Toggle>())
        {
            // bool.Parse ignores case but throws on any other name.
            t.isOn = bool.Parse(t.name) == ExhibitionMode.modeEnabled;
        }
    }

    public void OnProgressToggle(Toggle toggle)
    {
        // Acts only on the toggle turning on; the toggle that its group switches off fires as well
        // and is ignored.
        if (toggle.isOn)
        {
            Progress.levelProgress = int.Parse(toggle.name);
        }
    }

    public void OnLanguageToggle(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // Matches the Language name without regard to case.
            Game.instance.language = (Language) Enum.Parse(typeof(Language), toggle.name, true);
        }
    }

    public void OnExhibitionModeToggle(Toggle toggle)
    {
        if (toggle.isOn)
        {
            ExhibitionMode.modeEnabled = bool.Parse(toggle.name);
        }
    }
}
