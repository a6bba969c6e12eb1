using UnityEngine;

public class FingerPuppet : MonoBehaviour
{
    public void ToggleStiff()
    {
    }

    public void SetStiffImmediately()
    {
    }
}
