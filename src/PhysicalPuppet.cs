using System;
using UnityEngine;

public class PhysicalPuppet : MonoBehaviour
{
    public void FinishPhysics(float time, Action onFinished)
    {
    }
}
