/*
 * Locates, loads and caches asset bundles by name, and loads assets from Resources.
 * DownloadAssetBundle is a coroutine that fetches name + ".unity3d" under basePath, either over
 * the web or from the local file system. It then registers the bundle in the shared name-to-bundle
 * dictionary, which GetAssetBundle, LoadAssetWithSubAssetsAsync and Unload read. Since
 * useAssetBundles returns false, the coroutine ends at once and registers nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AssetLoader
{
    /// <summary>
    /// Loaded bundles keyed by the name passed to DownloadAssetBundle, shared by every caller
    /// because the class is static.
    /// </summary>
    private static Dictionary<string, AssetBundle> dictAssetBundleRefs = new Dictionary<string, AssetBundle>();

    public static bool useAssetBundles {
        get { return false; }
    }

    public static string basePath
    {
        get
        {
            // This gets the correct path for both Editor and Standalone runtime
            if (Application.isEditor)
            {
                return Application.dataPath + "/StreamingAssets/AssetBundles/";
            }
            else
            {
                return Application.streamingAssetsPath + "/AssetBundles/";
            }
        }
    }

    public static bool IsAssetBundleLoaded(string name)
    {
        return dictAssetBundleRefs.ContainsKey(name);
    }

    public static AssetBundle GetAssetBundle(string name)
    {
        if (dictAssetBundleRefs.ContainsKey(name))
        {
            return dictAssetBundleRefs[name];
        }

        throw new UnityException("Asset bundle is not loaded: " + name);
    }

    public static IEnumerator DownloadAssetBundle(string name)
    {
        // Names already registered are skipped, so repeated calls load a bundle only once.
        if (IsAssetBundleLoaded(name) || !useAssetBundles)
        {
            yield break;
        }

        AssetBundle bundle = null;

        var path = basePath + name + ".unity3d";
        if (path.Contains("://") && !path.StartsWith("jar:")) // "jar:" paths are local files on Android
        {
            // We're running on an HTTP Webserver, can't load local file system files in WebGL!
            var url = basePath + name + ".unity3d";
            Debug.Log("Downloading asset bundle from URL: " + url);

            // Load assetBundle.
            var www = new WWW(url);
            yield return www;
            // A failed download throws out of the coroutine before anything is registered.
            if (www.error != null)
            {
                throw new UnityException("WWW download:" + www.error);
            }
            bundle = www.assetBundle;
        }
        else
        {
            // We can load the local file system files here (Standalone or Editor)
            if (!File.Exists(path))
            {
                throw new UnityException("Asset bundle not found: " + path);
            }
            if (!Application.isEditor)
            {
                Debug.Log("Load asset bundle from file: " + path);
            }
            bundle = AssetBundle.CreateFromFile(path);
        }

        // Only reached after a successful load, so a failed attempt leaves the name unregistered
        // and can be retried.
        dictAssetBundleRefs.Add(name, bundle);
    }

    /// <summary>
    /// Unknown names are ignored; with allObjects true, AssetBundle.Unload also destroys the assets
    /// already loaded from the bundle.
    /// </summary>
    public static void Unload(string name, bool allObjects)
    {
        if (dictAssetBundleRefs.ContainsKey(name))
        {
            dictAssetBundleRefs[name].Unload(allObjects);
            dictAssetBundleRefs.Remove(name);
        }
    }

    /// <summary>
    /// Needs no bundle: "chars" and "walk" load the Resources path "chars/walk" asynchronously.
    /// </summary>
    public static ResourceRequest LoadAssetFromResourcesAsync(string bundleName, string animationName)
    {
        string path = bundleName + "/" + animationName;
        return Resources.LoadAsync(path);
    }

    /// <summary>
    /// The bundle must already be registered by DownloadAssetBundle, otherwise GetAssetBundle
    /// throws.
    /// </summary>
    public static AssetBundleRequest LoadAssetWithSubAssetsAsync(string bundleName, string assetName)
    {
        AssetBundle bundle = GetAssetBundle(bundleName);
        return bundle.LoadAssetWithSubAssetsAsync(assetName);
    }

    /// <summary>
    /// Loads synchronously from Resources at bundleName/assetName without consulting any bundle;
    /// Resources.Load returns null when no T exists at that path.
    /// </summary>
    public static T LoadAssetWithSubAssets<T>(string bundleName, string assetName) where T : Object
    {
        string path = bundleName + "/" + assetName;
        return Resources.Load<T>(path);
    }
}
