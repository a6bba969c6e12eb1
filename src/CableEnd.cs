/*
 * Holds a cable end's connection point, found by child name on component reset.
 */
using UnityEngine;

public class CableEnd : MonoBehaviour
{
    public Transform visualConnectionPoint;

    void Reset()
    {
        visualConnectionPoint = transform.Find("plug-connection-circle");
    }

    void Update()
    {

    }
}
