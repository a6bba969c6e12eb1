/*
 * Sets the sibling Text's font size to smallScreenFontSize every frame, in edit mode too, while
 * ScreenManager reports a small screen; otherwise the size is left untouched.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class AutoTextScale : MonoBehaviour
{
	private Text text;

	public int smallScreenFontSize = 50;
	
	private void Start()
	{
	
	}
	
	private void OnEnable()
	{
		Update();
	}
	
	private void Update()
	{
		if (!text)
		{
			text = GetComponent<Text>();
		}
		
		if (ScreenManager.IsSmallScreen) text.fontSize = smallScreenFontSize;
	}
}
