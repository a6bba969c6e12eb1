/*
 * Signs the local user into the platform social service at startup, logging only failure.
 */
using UnityEngine;

public class SocialIntegration : MonoBehaviour {
    void Start () {
        Social.localUser.Authenticate (OnProcessAuthentication);
    }

    void OnProcessAuthentication (bool success) {
        if (!success) {
            Debug.Log("Social: Failed to authenticate");
        }
    }
}
