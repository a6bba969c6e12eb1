/*
 * Keeps the highest level reached in PlayerPrefs, cached after the first read; finished means
 * progress above 5.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class Progress : MonoBehaviour {

	public void ResetProgress () {
		// DeleteAll removes the 0 written here again, but the cache keeps 0, and a missing key
		// also reads as 0.
		levelProgress = 0;
		PlayerPrefs.DeleteAll();
	}

	public static bool finished { get { return levelProgress > 5; } }

	static int? _levelProgress;
	public static int levelProgress {
		get {
			if (_levelProgress == null) {
				_levelProgress = PlayerPrefs.GetInt("levelProgress", 0);
			}
			return (int)_levelProgress;
		}
		set {
			if (_levelProgress == value) return;
			// Analytics fire only for a rise over a value already loaded, so a set that comes
			// before any read is not reported.
			if (_levelProgress != null && value > (int)_levelProgress) {
				UnityAnalytics.CustomEvent("game.levelProgress", new Dictionary<string, object>() {
					{"levelId", value}
				});
			}
			_levelProgress = value;
			PlayerPrefs.SetInt("levelProgress", value);
		}
	}

	public void SetLevelProgress (int newLevelProgress) {
		levelProgress = newLevelProgress;
	}
}
