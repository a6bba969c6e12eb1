using UnityEngine;

public class LoadFirstScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Removes this object on its first frame. Nothing else here runs.
		Destroy(gameObject);
	}

}
