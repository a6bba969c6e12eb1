/*
 * Publishes itself as the static GameGUI instance along with its ObjectFSM, and hides the loading
 * object in Awake. ShowLoading goes through the static instance, so it needs Awake to have run
 * first.
 */
using UnityEngine;

public class GameGUI : MonoBehaviour
{
    public GameObject loading;
    public GameObject fullscreen;
    public static GameGUI instance;
    public ObjectFSM fsm { get; private set; }
    void Awake()
    {
        GameGUI.instance = this;
        fsm = GetComponent<ObjectFSM>();
        ShowLoading(false);
    }

    public static void ShowLoading(bool show)
    {
        instance.loading.SetActiveWithCheck(show);
    }
}
