using UnityEngine;

/// <summary>
/// Shows its object's position in the editor's scene view.
/// </summary>
public class DrawGizmo : MonoBehaviour
{
	private void OnDrawGizmos()
	{
		Gizmos.DrawWireSphere(transform.position, 0.1f);
	}
}
