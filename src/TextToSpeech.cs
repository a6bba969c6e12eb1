/*
 * Plays prerecorded speech. A clip named from the voice, a dash and the safe-filename form of the
 * text is loaded from the language's bundle and played on obj, and the coroutine runs until
 * playback stops.
 */
using UnityEngine;
using System.Collections;

public class TextToSpeech : MonoBehaviour
{
	public static string baseBundleName = "speech";
	public static string lang = "en";
	public static string speechPath = "Assets/Bundle Content/speech-en/";
	public static string femaleVoice = "Victoria";
	public static string maleVoice = "Alex";

	public static string fullBundleName
	{
		get
		{
			return baseBundleName + "-" + lang;
		}
	}

	public static IEnumerator Say_Coroutine(string text, string voice, GameObject obj){
		// Check for existing sound file
		string assetName = voice + "-" + FileUtils.GetSafeFileName(text);

		AudioClip clip = AssetLoader.LoadAssetWithSubAssets<AudioClip>(fullBundleName, assetName);
		
		// Perform
		if(clip){
			AudioSource source = AudioUtils.PlayClip(clip, 1, obj);
			
			while(source && source.isPlaying){
				// Pitch follows the time scale every frame, so speech slows and speeds with the
				// game.
				source.pitch = Time.timeScale;
				yield return 0;
			}
		}
		else {
			Debug.LogWarning("no clip found: " + text);
			yield return 0;
		}
	}	
}
