using System;
using Core.Utils;
using UI;
using UnityEngine;

// Stand-in for the social sign-in SDK: there is no sign-in service here, so the player is signed
// out unless the environment setting SIGNIN_LOCAL_PLAYER names a local player, who then counts
// as signed in with read permissions.
public static class FacebookAuth
{
    public const string LOCAL_PLAYER_SETTING = "SIGNIN_LOCAL_PLAYER";

    public enum LoginType
    {
        READ
    }

    public static bool IsLoggedIn()
    {
        return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable(LOCAL_PLAYER_SETTING));
    }

    /// <summary>
    /// Calls onSuccess when the player is signed in; otherwise the sign-in attempt fails and
    /// onFail is called. A silent check shows no sign-in dialog.
    /// </summary>
    public static void CheckReadPermissionsOrLogin(Action onFail, Action<LoginType> onSuccess, Action onCancel, bool silent)
    {
        if (IsLoggedIn())
        {
            onSuccess(LoginType.READ);
            return;
        }
        if (!silent)
        {
            // The spinner shows while the sign-in is asked for; onFail is where the game hides it.
            MonoSingleton<FullScreenLoading>.Instance.RequestSent();
            EngineHost.Log("[SignIn] sign-in requested: no sign-in service");
        }
        onFail();
    }
}
