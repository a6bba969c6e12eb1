using UnityEngine;

/// <summary>
/// The finger puppet starts loose. Stiff means its bodies hold their pose (kinematic).
/// </summary>
public class FingerPuppet : MonoBehaviour
{
    bool stiff;

    public void ToggleStiff()
    {
        SetStiff(!stiff);
    }

    public void SetStiffImmediately()
    {
        SetStiff(true);
    }

    void SetStiff(bool value)
    {
        stiff = value;
        Rigidbody2D[] bodies = GetComponentsInChildren<Rigidbody2D>();
        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].isKinematic = stiff;
        }
    }
}
