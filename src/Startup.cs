/*
 * In the editor, waits for space before asynchronously loading "scene"; builds load it at once.
 */
using UnityEngine;
using System.Collections;

public class Startup : MonoBehaviour {
	
	IEnumerator Start () {
		while (Application.isEditor && !Input.GetKey("space")) {
			yield return 0;
		}
		Application.LoadLevelAsync("scene");
	}
}
