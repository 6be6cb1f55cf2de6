using Core.Utils;

/// <summary>
/// The logged-in player of the session; asking for it logs in if nobody has yet.
/// </summary>
public class PlayerHandler : MonoSingleton<PlayerHandler>
{
    public string GetPlayerID()
    {
        return SpillzServer.Instance.GetPlayer().id;
    }
}
