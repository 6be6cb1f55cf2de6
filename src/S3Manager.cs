/*
 * Fetches the game settings JSON for the running application version and passes the raw text to
 * subscribers of a static event. Init adds a random number to the query string and starts the
 * first request. A non-empty response raises OnRecievedGameSettings, and an empty one schedules a
 * retry after a delay that doubles each time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Challenges;
using Core.Utils;
using Core.Social;
using Core;
using Kanga.Utils;
using AudioScriptableObjects;

public class S3Manager : MonoSingleton<S3Manager>
{
	private string S3_GAME_SETTINGS_URL = "https://settings.example/Spillz/SpillzConfig-" + GetApplicationVersion() + ".json?random=";

    public delegate void RecievedGameSettingsDelegate(string data);
    public static event RecievedGameSettingsDelegate OnRecievedGameSettings;

    public delegate void RecievedChallengesDelegate(string data);
    public static event RecievedChallengesDelegate OnRecievedChallenges;


	/// <summary>
	/// The null check makes raising the event with no subscribers a no-op instead of a
	/// NullReferenceException.
	/// </summary>
	public static void SendReceivedGameSettingsEvent(string data)
    {
        if (OnRecievedGameSettings != null)
        {
            OnRecievedGameSettings(data);
        }
    }

	public static void SendReceivedChallengesEvent(string data)
    {
        if (OnRecievedChallenges != null)
        {
            OnRecievedChallenges(data);
        }
    }

    protected override void Init()
    {
        // Random.Range with int arguments excludes the upper bound, so the appended value falls in
        // 1000000 to 8999999.
        S3_GAME_SETTINGS_URL += UnityEngine.Random.Range(1000000, 9000000);
        RequestGameSettings();
    }

    public void RequestGameSettings()
    {    
        StartCoroutine(RequestGameSettingsFromS3());
    }

    private static float s_waitTime = 1000;

	public IEnumerator RequestGameSettingsFromS3()
    {   
        WWW www = new WWW(S3_GAME_SETTINGS_URL);

		yield return www;

        if (!string.IsNullOrEmpty(www.text))
        {
            SendReceivedGameSettingsEvent(www.text);
        }
		else
        {
			// The delay is in seconds and is static, so every retry shares it and it is never
			// reset: 1000, then 2000, then 4000.
			yield return new WaitForSeconds(S3Manager.s_waitTime);

			S3Manager.s_waitTime *= 2f;

			// This starts a new coroutine instead of looping, so the current coroutine ends here.
			RequestGameSettings();
        }
    }

	public static string GetApplicationVersion()
    {
		return Utils.EmbededVersion.Version;
    }

	static string CalculateVersion(string version, string suffix)
	{
		string[] splitString = version.Split('.');
		// 4 digits needs to be converted back to 3 digits as unity doesnt like .0 at the end in their AssetBundle URL
		if (splitString.Length == 4)
		{
			version = string.Empty;
			for (int i = 0; i < splitString.Length - 1; i++)
			{
				if (i > 0)
					version += ".";

				version += splitString[i];
			}
		}
		
		version += suffix;

		return version;
	}
}
