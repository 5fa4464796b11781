/*
 * Turns scores and play times into fixed bucket labels for analytics parameters, starts the Flurry
 * session, and logs events. When an event has parameters, the dictionary is also printed to the
 * Unity log.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class AnalyticsManager
{	
	// Score
	public static string GetScoreThreshold(int score)
	{
		// Upper bounds are inclusive, with buckets 100 wide up to 1000 and then 200 wide up to
		// 1600. For example, 250 gives "201 - 300", 1100 gives "1001 - 1200", and any score of 50
		// or less, negatives included, gives "0 - 50".
		if(score <= 50)
		{
			return "0 - 50";
		}
		else if(score <= 100)
		{
			return "51 - 100";
		}
		else if(score <= 200)
		{
			return "101 - 200";
		}
		else if(score <= 300)
		{
			return "201 - 300";
		}
		else if(score <= 400)
		{
			return "301 - 400";
		}
		else if(score <= 500)
		{
			return "401 - 500";
		}
		else if(score <= 600)
		{
			return "501 - 600";
		}
		else if(score <= 700)
		{
			return "601 - 700";
		}
		else if(score <= 800)
		{
			return "701 - 800";
		}
		else if(score <= 900)
		{
			return "801 - 900";
		}
		else if(score <= 1000)
		{
			return "901 - 1000";
		}
		else if(score <= 1200)
		{
			return "1001 - 1200";
		}
		else if(score <= 1400)
		{
			return "1201 - 1400";
		}
		else if(score <= 1600)
		{
			return "1401 - 1600";
		}
		return "1600+";
	}
	
	// Time
	public static string GetTimeThreshold(float time)
	{
		// Only the first bucket includes its upper bound, and each later bucket stops just below
		// its bound. For example, 15.0 gives "0 - 15", 45.2 gives "31 - 60", and 240.0 gives
		// "240+".
		if(time <= 15.0f)
		{
			return "0 - 15";
		}
		else if(time < 30.0f)
		{
			return "16 - 30";
		}
		else if(time < 60.0f)
		{
			return "31 - 60";
		}
		else if(time < 90.0f)
		{
			return "61 - 90";
		}
		else if(time < 120.0f)
		{
			return "91 - 120";
		}
		else if(time < 150.0f)
		{
			return "121 - 150";
		}
		else if(time < 180.0f)
		{
			return "151 - 180";
		}
		else if(time < 210.0f)
		{
			return "181 - 210";
		}
		else if(time < 240.0f)
		{
			return "211 - 240";
		}
		return "240+";
	}

	public static void Initialize()
	{	
		// Flurry Analytics init
		FlurryAnalytics.startSession("YOUR_FLURRY_API_KEY", false);		
	}
	
	// Printing helper
	public static string PrintOutDictionary(Dictionary<string, string> dict)
	{
		// An empty dictionary yields an empty string, while a null one throws at the foreach,
		// before LogEventParameters reaches the Flurry call.
		string s = string.Empty;
		foreach(KeyValuePair<string, string> kvp in dict)
		{
			s += "PARAM: " + kvp.Key + ", VALUE: " + kvp.Value + "\n";
		}
		return s;
	}

	// Attempt to log events with parameters
	public static void LogEvent(string eventName)
	{
		Debug.Log("ANALYTICS - Logging Event --> " + eventName);
		FlurryAnalytics.logEvent(eventName, false);
	}
	
	public static void LogEventParameters(string eventName, Dictionary<string, string> parameters)
	{
		Debug.Log("ANALYTICS - Logging Event --> " + eventName + " @@@ Parameters -->" + PrintOutDictionary(parameters));
		FlurryAnalytics.logEvent(eventName, parameters, false);
	}
}
