/*
 * Opens a confirmation dialog and quits the application only when the player confirms.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{
    public ConfirmDialog confirmDialog;

    public void Quit()
    {
        confirmDialog.OpenDialog("Do you want to quit?", string.Empty, Confirm, Cancel);
    }

    void Confirm()
    {
        Application.Quit();
    }

    void Cancel()
    {
        
    }
}
