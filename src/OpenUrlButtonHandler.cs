/*
 * Opens a confirm dialog with the configured texts. On confirm it opens the URL and, on standalone
 * platforms, quits the application. When Game.fixWebgl is set, the dialog opens by itself on
 * Awake. Cancelling does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenUrlButtonHandler : MonoBehaviour
{
    public string url;
    public string smallText;
    public string mainText;
    public ConfirmDialog target;

    void Awake()
    {
        if(Game.fixWebgl)
        {
            Open();
        }
    }

    public void Open()
    {
        target.OpenDialog(mainText, smallText, ConfirmHandler, CancelHandler);
    }

    void ConfirmHandler()
    {
        Application.OpenURL(url);

        if(Game.platformIsStandalone)
        {
            Application.Quit();
        }
    }

    void CancelHandler()
    {
    }
}
