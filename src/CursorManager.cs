/*
 * Each frame, picks a cursor texture from PointerManager state in priority order: pointing,
 * grabbing, preparing grab, then default. The inverted variant is used while the main camera is
 * inverted. SetCursor passes the texture to Unity only when it differs from the last one set.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour
{
	public Texture2D cursorPoint;
	public Texture2D cursorDefault;
	public Texture2D cursorPrepareGrab;
	public Texture2D cursorGrab;
	public Texture2D cursorPointInvert;
	public Texture2D cursorDefaultInvert;
	public Texture2D cursorPrepareGrabInvert;
	public Texture2D cursorGrabInvert;
	private Texture2D cursor;
	public Vector2 hotspot;
	public CursorMode cursorMode;

	private bool supportsCursor
	{
		get
		{
			// A windowed web player counts as having no custom cursor, so Update restores the
			// system cursor by passing null.
			if (Application.isWebPlayer &&
			Screen.fullScreen == false)
			{
				return false;
			}
			return true;
		}
	}

	private void Update()
	{
		if (!Game.useMouseInput || !supportsCursor)
		{
			SetCursor(null);
			return;
		}

		var isInverted = Scene.mainCamera != null && Scene.mainCamera.isInverted;

		Texture2D c;
		if (PointerManager.IsPointing(Input.mousePosition))
		{
			c = isInverted ? cursorPointInvert : cursorPoint;
		}
		else if (PointerManager.IsGrabbing())
		{
			c = isInverted ? cursorGrabInvert : cursorGrab;
		}
		else if (PointerManager.IsPreparingGrab())
		{
			c = isInverted ? cursorPrepareGrabInvert : cursorPrepareGrab;
		}
		else
		{
			c = isInverted ? cursorDefaultInvert : cursorDefault;
		}

		SetCursor(c);
	}

	private void SetCursor(Texture2D newCursor)
	{
		// Skipping unchanged textures avoids resetting the cursor every frame. A changed
		// cursorMode takes effect only with the next texture change.
		if (newCursor == cursor)
			return;

		cursor = newCursor;

		// On the Windows player, software mode overrides whatever mode is set in the inspector.
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			cursorMode = CursorMode.ForceSoftware;
		}

		Cursor.SetCursor(cursor, hotspot, cursorMode);
	}
}
