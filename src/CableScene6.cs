/*
 * Resets the main camera's scale multiplier and moves it half a unit down.
 */
using UnityEngine;

public class CableScene6 : MonoBehaviour
{
    public void ZoomOut()
    {
        Scene.mainCamera.scaleMultiplier = 1f;
        Scene.mainCamera.transform.position += Vector3.up * -0.5f;
    }
}
