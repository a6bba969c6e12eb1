/*
 * Scene-wide registry of characters, re-sorted by x position on every frame tick so that
 * Character's neighbour walks run left to right. instance is set in Awake, before Character.Start
 * adds to the list. Spawn instantiates the prefab at a position and parents it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
	public static CharacterManager instance;

	internal List<Character> players = new List<Character>();

	public GameObject prefab;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		FrameTickManager.OnFrameTick += OnFrameTick;
	}

	private void OnDestroy()
	{
		FrameTickManager.OnFrameTick -= OnFrameTick;
	}

	private void OnFrameTick()
	{
		SortPlayers();
	}

	public void SortPlayers()
	{
		// Sorts by ascending x; List.Sort is not stable, so characters at equal x may swap order.
		players.Sort((Character x, Character y) => x.transform.position.x.CompareTo(y.transform.position.x));
	}

	public Character Spawn(Vector3 pos, Transform parent)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
		Character component = gameObject.GetComponent<Character>();
		component.transform.parent = parent;
		return component;
	}
}
