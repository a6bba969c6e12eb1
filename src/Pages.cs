/*
 * Shows one object of a list at a time as a page, with previous and next buttons. Each button is
 * hidden when there is no page in its direction. Every time the component is enabled, it returns
 * to the first page.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Pages : MonoBehaviour
{
    public List<GameObject> objs;
    public Button leftButton;
    public Button rightButton;
    /// <summary>
    /// -1 means no page has been shown yet; OnEnable replaces it with 0.
    /// </summary>
    int currentPageId = - 1;

    void Start()
    {
        leftButton.onClick.AddListener(Previous);
        rightButton.onClick.AddListener(Next);
    }
    
    void OnEnable()
    {
        SetPage(0);
    }

    void OnDestroy()
    {
        leftButton.onClick.RemoveListener(Previous);
        rightButton.onClick.RemoveListener(Next);
    }

    public void Next()
    {
        SetPage(currentPageId + 1);
    }

    public void Previous()
    {
        SetPage(currentPageId - 1);
    }

    public void SetPage(int id)
    {
        // Out-of-range ids are ignored, leaving the current page shown. For example, Next on the
        // last of 3 pages asks for id 3 and does nothing; an empty list shows nothing.
        if (id < 0 || id > objs.Count - 1)
        {
            return;
        }

        currentPageId = id;

        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].SetActiveWithCheck(i == currentPageId);
        }

        // With 3 pages: page 0 hides the left button, page 2 hides the right one, and page 1 shows
        // both.
        leftButton.gameObject.SetActiveWithCheck(currentPageId > 0);
        rightButton.gameObject.SetActiveWithCheck(currentPageId < objs.Count - 1);
    }
}
