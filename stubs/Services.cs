// Stand-ins for device and online services: Unity Analytics (records the events it gets), Social sign-in (answers that it failed), and the ShareBunch native share sheet (prints what it would share).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Cloud.Analytics
{
	public enum LogLevel { Disabled, Error, Warning, Info }

	public static class UnityAnalytics
	{
		/// <summary>The events sent, in order; cleared when the world resets.</summary>
		public static readonly List<(string name, IDictionary<string, object> data)> events = new List<(string, IDictionary<string, object>)>();
		/// <summary>The app id StartSDK was given (null before).</summary>
		public static string appId { get; private set; }

		static UnityAnalytics() { World.Reset += () => { events.Clear(); appId = null; }; }

		public static void StartSDK(string appId) { UnityAnalytics.appId = appId; }
		public static void SetLogLevel(LogLevel logLevel, bool enableLogging) { }
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) { events.Add((customEventName, eventData)); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		class LocalUser : SocialPlatforms.ILocalUser
		{
			public bool authenticated => false;
			/// <summary>There is no sign-in service here: the answer is always that it failed.</summary>
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		}

		public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();
	}
}

public class ShareBunch
{
	static readonly ShareBunch instance = new ShareBunch();
	/// <summary>The last text shared (null before); cleared when the world resets.</summary>
	public static string lastSharedText { get; private set; }

	static ShareBunch() { World.Reset += () => lastSharedText = null; }

	public static ShareBunch GetInstance() => instance;

	public void ShareText(string text)
	{
		lastSharedText = text;
		Console.WriteLine("Share: " + text);
	}
}
