/*
 * A modal yes/no dialog: OpenDialog shows it with two texts and stores the two callbacks. Yes or
 * No, from buttons or from Return/Escape, hides it and runs one stored callback once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmDialog : MonoBehaviour 
{
	public Text mainText;
	public Text smallText;

	public Action confirmHandler;
	public Action cancelHandler;

	public bool isDialogActive
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	void Awake()
	{
		// Hides the dialog at load and clears both handlers.
		if (Game.fixWebgl)
		{
			Yes ();
			No ();
		}
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Return))
		{
			Yes ();
		}
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			No ();
		}
	}

	public void OpenDialog(string mainTextStr, string smallTextStr, Action confirmHandler, Action cancelHandler)
	{
		// A second open while the dialog is showing is ignored, so the first caller's texts and
		// handlers stay.
		if (gameObject.activeInHierarchy)
			return;

		gameObject.SetActive (true);

		mainText.text = mainTextStr;
		smallText.text = smallTextStr;
		this.confirmHandler = confirmHandler;
		this.cancelHandler = cancelHandler;
	}

	public void Yes()
	{
		gameObject.SetActive (false);
		// The handler is cleared before it runs, so each runs at most once, and a handler that
		// reopens the dialog keeps its new handlers.
		Action handler = confirmHandler;
		confirmHandler = null;

		if (handler != null) handler();
	}
	public void No()
	{
		gameObject.SetActive (false);
		Action handler = cancelHandler;
		cancelHandler = null;

		if (handler != null) handler();
	}
}
