/*
 * At start, spawns one button per level under this object; e.g. i = 0 gets sceneId 0 and label
 * "1".
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateButtonForLevels : MonoBehaviour 
{
	public GameObject buttonPrefab;

	private int sceneCount = 6;

	void Start () 
	{
		for(int i = 0; i < sceneCount; i++)
		{
			var go = (GameObject)Instantiate(buttonPrefab);

			go.transform.SetParent(this.transform);
			// Parenting can change the clone's scale, so it is reset to one.
			go.transform.localScale = Vector3.one;
			go.GetComponent<LevelButton>().sceneId = i;
			go.GetComponentInChildren<Text>().text = (i+1).ToString();
		}
	}
}
