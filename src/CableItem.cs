using UnityEngine;

/// <summary>
/// One hinged segment of a Cable. isColliding holds while any collider touches it.
/// </summary>
public class CableItem : MonoBehaviour
{
	private Rigidbody2D _rigidbody2D;

	private HingeJoint2D _hingeJoint2D;

	private int contacts;

	// Looked up on first use, because Cable reads them right after instantiating the item.
	public Rigidbody2D rigidbody2D => _rigidbody2D ? _rigidbody2D : (_rigidbody2D = GetComponent<Rigidbody2D>());

	public HingeJoint2D hingeJoint2D => _hingeJoint2D ? _hingeJoint2D : (_hingeJoint2D = GetComponent<HingeJoint2D>());

	public bool isColliding => contacts > 0;

	private void OnCollisionEnter2D(Collision2D collision)
	{
		contacts++;
	}

	private void OnCollisionExit2D(Collision2D collision)
	{
		contacts--;
	}
}
