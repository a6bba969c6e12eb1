/*
 * Holds two InteractiveObject references set in the Inspector and has no behaviour.
 */
using UnityEngine;

public class Chain : MonoBehaviour
{
    public InteractiveObject singlePlayer;

    public InteractiveObject loop;
}
