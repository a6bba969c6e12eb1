using UnityEngine;

public class SliderMotorTarget : MonoBehaviour
{
    public void AnimateTo(float target)
    {
    }
}
