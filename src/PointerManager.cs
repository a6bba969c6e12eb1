/*
 * Answers static questions about what the pointer is doing by combining touch physics input, UI
 * raycasts and registered mouse-over sources. Sources must be registered and unregistered by their
 * owners; the list is shared by all three queries. Grab queries count only sources that report a
 * grab pointer. IsPointing counts the others, along with interactable UI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class PointerManager
{
    static PointerEventData pointer;
    static List<RaycastResult> hits = new List<RaycastResult>();
    static List<IMouseOverSource> mouseOverSources = new List<IMouseOverSource>();

    /// <summary>
    /// True if touch input is grabbing. Otherwise true only while the left mouse button is held
    /// over a grab-type source.
    /// </summary>
    public static bool IsGrabbing()
    {
        if (PhysicsTouchInput.IsGrabbing)
            return true;

        if (!Input.GetMouseButton(0))
        {
            return false;
        }

        for (int i = 0; i <  mouseOverSources.Count; i++)
        {
            if (mouseOverSources[i].IsMouseOver() && mouseOverSources[i].IsGrabPointer())
                return true;
        }

        return false;

    }

    /// <summary>
    /// Unlike IsGrabbing, no mouse button is required, so hovering a grabbable thing counts as
    /// preparing.
    /// </summary>
    public static bool IsPreparingGrab()
    {
        if (PhysicsTouchInput.IsMouseOverGrabbable)
            return true;

        for (int i = 0; i < mouseOverSources.Count; i++)
        {
            if (mouseOverSources[i].IsMouseOver() && mouseOverSources[i].IsGrabPointer())
                return true;
        }

        return false;
    }

    public static bool IsPointing(Vector3 screenPos)
    {
        if (Game.input && Game.input.mouseOver)
        {
            return true;
        }

        // Created once and reused; only the position changes per call. Raycast hits go into the
        // shared hits list.
        if (pointer == null) pointer = new PointerEventData(EventSystem.current);
        pointer.position = screenPos;
        EventSystem.current.RaycastAll(pointer, hits);

        bool pressOnButton = false;

        // The first hit whose parent chain has an interactable Selectable stops the search. A
        // non-interactable button does not count.
        for (int i = 0; i < hits.Count; i++)
        {
            var b = hits[i].gameObject.GetComponentInParent<Selectable>();
            pressOnButton = b && b.interactable;

            if (pressOnButton) break;
        }

        if (pressOnButton)
        {
            return true;
        }

        // Only sources that are not grab pointers count as pointing, keeping pointing and grabbing
        // apart.
        for (int i = 0; i < mouseOverSources.Count; i++)
        {
            if (mouseOverSources[i].IsMouseOver() && !mouseOverSources[i].IsGrabPointer())
                return true;
        }

        return false;
    }

    public static void RegisterMouseOverSource(IMouseOverSource src)
    {
        // Adding the same source twice stores it twice.
        mouseOverSources.Add(src);
    }

    public static void UnregisterMouseOverSource(IMouseOverSource src)
    {
        // Remove drops only one occurrence, so a source registered twice needs two calls.
        if (mouseOverSources.Contains(src))
        {
            mouseOverSources.Remove(src);
        }
    }

    public interface IMouseOverSource
    {
        bool IsMouseOver();
        bool IsGrabPointer();
    }
}
