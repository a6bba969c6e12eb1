using UnityEngine;

/// <summary>
/// Slides the body on this object along its SliderJoint2D until the joint's translation is the
/// target, at speed world units a second.
/// </summary>
public class SliderMotorTarget : MonoBehaviour
{
    public float speed = 1;

    SliderJoint2D joint;
    Rigidbody2D body;
    float target;
    bool moving;

    void Awake()
    {
        joint = GetComponent<SliderJoint2D>();
        body = GetComponent<Rigidbody2D>();
    }

    public void AnimateTo(float target)
    {
        this.target = target;
        moving = true;
    }

    void FixedUpdate()
    {
        if (!moving)
        {
            return;
        }
        float translation = joint.jointTranslation;
        float next = Mathf.MoveTowards(translation, target, speed * Time.deltaTime);
        float angle = joint.angle * Mathf.Deg2Rad;
        body.MovePosition(body.position + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (next - translation));
        moving = next != target;
    }
}
