/*
 * Once chainFinished is set, inverts the main camera while either plug is connected, and fires
 * onSecondConnected when both plugs are connected and released.
 */
using UnityEngine;
using UnityEngine.Events;

public class CableScene5 : MonoBehaviour
{
    public bool chainFinished { get; set; }

    public void UpdateConnected()
    {
        if (this.chainFinished)
        {
            Scene.mainCamera.isInverted = this.topConnection.connected || this.bottomConnection.connected;
            if (this.topConnection.connectedAndReleased && this.bottomConnection.connectedAndReleased)
            {
                this.onSecondConnected.Invoke();
            }
        }
    }

    public PlugConnectionEvent topConnection;

    public PlugConnectionEvent bottomConnection;

    public UnityEvent onSecondConnected;
}
