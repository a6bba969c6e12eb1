// Stand-in for Unity's asset access: PlayerPrefs in memory, Resources from what the host registered, and compile-only asset bundles and WWW (the game never uses bundles).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Kept in memory; cleared by the host's reset.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		static PlayerPrefs() { World.Reset += ints.Clear; }
		public static int GetInt(string key, int defaultValue = 0) => ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => ints[key] = value;
		public static void DeleteAll() => ints.Clear();
	}

	/// <summary>Loads what the host registered under a path; cleared by the host's reset.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static Resources() { World.Reset += assets.Clear; }

		/// <summary>The host's part, not Unity API: makes an asset loadable under its path (Host.RegisterResource).</summary>
		public static void Register(string path, Object asset) => assets[path] = asset;

		/// <summary>Null when nothing is registered under the path or it is not a T.</summary>
		public static T Load<T>(string path) where T : Object => Find(path) as T;
		/// <summary>Done at once.</summary>
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest(Find(path));
		static Object Find(string path) => assets.TryGetValue(path, out Object a) ? a : null;
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; }
		internal ResourceRequest(Object asset) { this.asset = asset; isDone = true; }
	}

	/// <summary>Compile-only: an empty bundle.</summary>
	public class AssetBundle : Object
	{
		public static AssetBundle CreateFromFile(string path) => new AssetBundle { name = path };
		public AssetBundleRequest LoadAssetWithSubAssetsAsync(string name) => new AssetBundleRequest();
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal AssetBundleRequest() { isDone = true; }
	}

	/// <summary>Compile-only: there is no network, so every download fails with an error.</summary>
	public class WWW
	{
		public readonly string error;
		public readonly AssetBundle assetBundle;
		public WWW(string url) { error = "no network in the stand-in: " + url; }
	}
}
