using Core.Utils;

/// <summary>
/// The app delegate's side of its messages (notifications, opened links): the splash screen tells
/// it once the game is ready for them.
/// </summary>
public class AppDelegateLoudspeaker : MonoSingleton<AppDelegateLoudspeaker>
{
    private bool m_ready;

    public void SetReadyForMessages()
    {
        m_ready = true;
    }
}
