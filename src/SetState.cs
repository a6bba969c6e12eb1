/*
 * On Start, switches every listed FSM to the state type named by stateName.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetState : MonoBehaviour 
{
	public List<ObjectFSM> fsm;
	public string stateName;

	void Start()
	{
		for (var i=0; i<this.fsm.Count; i++)
		{
			this.fsm[i].SetStateByType(System.Type.GetType(stateName));
		}
	}
}
