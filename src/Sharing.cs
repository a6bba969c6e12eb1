/*
 * Share buttons: two open a prebuilt share link in the browser, and the third hands the share text
 * to a native sharing helper.
 */
using UnityEngine;

public class Sharing : MonoBehaviour
{

	string shareText = "I love Plug & Play.\nhttp://www.puzzlegame.example/";
	string facebookUrl = "https://www.facebook.com/sharer/sharer.php?u=http://www.puzzlegame.example";
	/// <summary>
	/// The status text is percent-encoded because it travels in the query string.
	/// </summary>
	string twitterUrl = "https://twitter.com/home?status=I%20love%20Plug%20%26%20Play.%20%0Ahttp://www.puzzlegame.example";

	public void ShareFacebook ()
	{
		ShareThroughUrl(facebookUrl);
	}

	public void ShareTwitter ()
	{
		ShareThroughUrl(twitterUrl);
	}

	public void ShareNative ()
	{
		ShareBunch.GetInstance().ShareText(shareText);
	}

	private void ShareThroughUrl (string url)
	{
		Application.OpenURL(url);
	}
}
