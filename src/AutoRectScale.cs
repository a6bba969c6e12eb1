/*
 * Scales this RectTransform uniformly, every frame and in edit mode too, to smallScreenScale while
 * ScreenManager reports a small screen, otherwise to 1.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class AutoRectScale : MonoBehaviour
{
	public float smallScreenScale = 0.8f;
	
	private void Start()
	{
	
	}
	
	private void OnEnable()
	{
		Update();
	}
	
	private void Update()
	{
		var rt = transform as RectTransform;
		rt.localScale = Vector3.one * (ScreenManager.IsSmallScreen ? smallScreenScale : 1.0f);
	}
}
