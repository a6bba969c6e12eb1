/// <summary>
/// Components on a grabbable body that PhysicsGrabObject tells when it grabs and releases the body.
/// </summary>
public interface IGrabHandler
{
	void OnGrabObject(PhysicsGrabObject grabber);

	void OnReleaseObject();
}
