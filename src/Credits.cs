/*
 * Shows the objs entries one at a time. After the last one, nothing is shown and the enclosing
 * SubSceneState is ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Credits : MonoBehaviour
{
	public List<GameObject> objs;
	
	int objId;
	
	private void Start()
	{
		// Starting at -1 makes the first Next show index 0.
		objId = -1;
		Next();
	}
	
	public void Next()
	{
		objId++;
		for (int i = 0; i < objs.Count; i++)
		{
			objs[i].SetActiveWithCheck(i == objId);
		}
		if (objId >= objs.Count)
		{
			GetComponentInParent<SubSceneState>().End();
		}
	}
}
