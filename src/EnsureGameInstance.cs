/*
 * Spawns the Game prefab if none exists, then removes this helper object.
 */
using UnityEngine;

public class EnsureGameInstance : MonoBehaviour
{
	public GameObject gamePrefab;

	private void Awake()
	{
		if (!Game.instance)
		{
			Object.Instantiate(gamePrefab);
		}
		Object.Destroy(base.gameObject);
	}
}
