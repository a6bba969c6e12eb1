/*
 * Ends its parent sub-scene when a plug is released: the first release ends with "title", every
 * later one with "nextcable". Plugging inverts the main camera, but only once the title has been
 * shown.
 */
using UnityEngine;

public class CableScene1 : MonoBehaviour
{
	void Start ()
	{
	}
	
    bool titleShown;

    public void OnReleasePlugged()
    {
        if (!titleShown)
        {
            titleShown = true;
            GetComponentInParent<SubSceneState>().End("title");
        }
        else
        {
            GetComponentInParent<SubSceneState>().End("nextcable");
        }
    }

    public void OnPlug()
    {
        if (titleShown)
        {
            Scene.mainCamera.Invert();
        }
    }
}
