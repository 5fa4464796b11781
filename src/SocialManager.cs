/*
 * Wraps the Android Twitter plugin in static helpers. Initialize attaches private handlers to the
 * plugin's login and request events and initialises the plugin. AuthenticateTwitter opens the
 * login dialog, and PostTwitter sends a status with the game link plus a saved screenshot when one
 * exists. A pending login callback and a pending post callback are kept in static fields; the
 * matching event handler calls each once and then clears it. The shared pathName is set by the
 * capture methods and PostTwitter, and the post handlers use it to delete the screenshot. Without
 * Initialize the handlers are not attached, so no stored callback is ever called.
 */
using System.Collections;
using UnityEngine;
using System.IO;

public class SocialManager
{
    public const string SCREENSHOT_NAME = "RoboRotor_Screenshot.png";

    private const string TWITTER_API = "YOUR_TWITTER_CONSUMER_KEY";
    private const string TWITTER_API_SECRET = "YOUR_TWITTER_CONSUMER_SECRET";
    private const string GAME_URL = "http://play.google.com/store/apps/details?id=com.welderix.roborotor";

    public delegate void AuthComplete(bool success);
    /// <summary>
    /// Pending login callback. AuthenticateTwitter stores it only when a non-null callback is
    /// given, so a call without one keeps any earlier callback.
    /// </summary>
    static AuthComplete _authCompleteTwitter;

    public delegate void PostComplete(bool success);
    /// <summary>
    /// Pending post callback. PostTwitter overwrites it on every authenticated call, even with
    /// null.
    /// </summary>
    static PostComplete _postCompleteTwitter;

    /// <summary>
    /// Full screenshot path, shared by the capture methods, PostTwitter and the post result
    /// handlers; it stays empty until one of them sets it.
    /// </summary>
    private static string pathName = string.Empty;
    public static bool IsUserAuthenticatedTwitter(string reason)
    {
        return TwitterAndroid.isLoggedIn();
    }

    public static void Initialize()
    {
        InitTwitter();
    }

    #region Twitter

    public static void InitTwitter()
    {
        TwitterManager.loginSucceededEvent += LoginTwitterSuccess;
        TwitterManager.loginFailedEvent += LoginTwitterFailure;

        TwitterManager.requestDidFinishEvent += PostTwitterSuccess;
        TwitterManager.requestDidFailEvent += PostTwitterFailure;

        TwitterAndroid.init(TWITTER_API, TWITTER_API_SECRET);
        Debug.Log("Init Twitter Called");
    }

    private static void LoginTwitter()
    {
        TwitterAndroid.showLoginDialog();
    }

    public static void AuthenticateTwitter(AuthComplete callback = null)
    {
        // When the user is already logged in, no dialog opens and the callback is neither stored
        // nor called.
        if (IsUserAuthenticatedTwitter("Authentication") == false)
        {
            if (callback != null)
            {
                _authCompleteTwitter = callback;
            }

            LoginTwitter();
        }
    }

    public static bool PostTwitter(string s, PostComplete callback = null)
    {
        string fullString;
        // With the link set, s = "New score" becomes "New score " followed by the link; otherwise
        // the text is sent unchanged.
        if(!string.IsNullOrEmpty(GAME_URL))
        {
            // report the score to Twitter
            fullString = s + " " + GAME_URL;
        }
        else
        {
            fullString = s;
        }
        // attempt to upload the score if we are authenticated
        if (IsUserAuthenticatedTwitter("Report Score") == true)
        {
            // This is reached only when the user is logged in. When not logged in, the method
            // returns false without storing or calling the callback.
            _postCompleteTwitter = callback;

            pathName = Path.Combine(Application.persistentDataPath, SCREENSHOT_NAME);
            // The image is attached only when a file exists at the path the capture methods use;
            // otherwise a text-only status is sent.
            if(File.Exists(pathName))
            { 
                Debug.Log("Found file path: " + pathName);
				byte[] img = File.ReadAllBytes(pathName);
                if(img != null)
                {
                    TwitterAndroid.postStatusUpdate(fullString, img);
                }
                else
                    TwitterAndroid.postStatusUpdate(fullString);
            }
			else
			{
				Debug.Log("Could not find file path: " + pathName);
                TwitterAndroid.postStatusUpdate(fullString);
			}
            
            // True means a post request was handed to the plugin, not that it succeeded; the
            // outcome arrives later through PostTwitterSuccess or PostTwitterFailure.
            return true;
        }

        return false;
    }

    private static void LoginTwitterSuccess(string msg)
    {
        Debug.Log("LoginTwitterSuccess! - " + msg);

        if (_authCompleteTwitter != null)
        {
            // The callback is cleared after the call, so each stored callback receives one login
            // result.
            _authCompleteTwitter(true);
            _authCompleteTwitter = null;
        }
    }

    private static void LoginTwitterFailure(string msg)
    {
        Debug.Log("LoginTwitterFailure - " + msg);

        if (_authCompleteTwitter != null)
        {
            _authCompleteTwitter(false);
            _authCompleteTwitter = null;
        }
    }

    private static void PostTwitterSuccess(object obj)
    {
        Debug.Log("PostTwitterSuccess! - " + obj.ToString());

        if (_postCompleteTwitter != null)
        {
            _postCompleteTwitter(true);
            _postCompleteTwitter = null;
        }

		// The screenshot is deleted after every result, so a later PostTwitter finds no file and
		// does not attach this image again.
		if (File.Exists(pathName))
		{
			Debug.Log("Found screenshot, deleting...");
			File.Delete(pathName);
		}
    }

    private static void PostTwitterFailure(string msg)
    {
        Debug.Log("PostTwitterFailure - " + msg);

        if (_postCompleteTwitter != null)
        {
            _postCompleteTwitter(false);
            _postCompleteTwitter = null;
        }

		if (File.Exists(pathName))
		{
			Debug.Log("Found screenshot, deleting...");
			File.Delete(pathName);
		}
    }
    #endregion

    public static void CaptureScreenshot()
    {
        pathName = Path.Combine(Application.persistentDataPath, SCREENSHOT_NAME);

        // Any earlier file is removed before capturing, so a later File.Exists check reflects this
        // capture.
        if (File.Exists(pathName))
        {
            Debug.Log("Found screenshot before taking, deleting...");
            File.Delete(pathName);
        }
        else
        {
            Debug.Log("No screenshot found");
        }

        // Only the file name is passed here; pathName, used by the later existence checks, points
        // at this name under persistentDataPath.
        Application.CaptureScreenshot(SCREENSHOT_NAME);
        Debug.Log("Taking Screenshot!");
    }

	/// <summary>
	/// Coroutine form of CaptureScreenshot. Run with StartCoroutine, it ends only once the file
	/// exists, so a caller that waits on it can post right after.
	/// </summary>
	public static IEnumerator DelayedCaptureScreenshot()
	{
		
		pathName = Path.Combine(Application.persistentDataPath, SCREENSHOT_NAME);
		
		if (File.Exists(pathName))
		{
			Debug.Log("Found screenshot before taking, deleting...");
			// Deleting first matters here, because a leftover file would end the wait loop below
			// at once.
			File.Delete(pathName);
		}
		else
		{
			Debug.Log("No screenshot found");
		}
		
		Application.CaptureScreenshot(SCREENSHOT_NAME);
        // The do-while yields at least one frame, then one frame per check, until the file
        // appears.
        do
        {
		    yield return 0;
        }
        while (!File.Exists(pathName));
	}
}
