/*
 * Starts the analytics SDK on Start and sets its log level unless logLevel is Disabled.
 */
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration: MonoBehaviour
{
	public LogLevel logLevel;
	
	void Start()
	{
		UnityAnalytics.StartSDK ("YOUR_UNITY_ANALYTICS_APP_ID");

		if (logLevel != LogLevel.Disabled) 
		{
			UnityAnalytics.SetLogLevel(logLevel, true);
		}
	}
}
