using System;
using System.Collections.Generic;
using Core.Utils;

/// <summary>
/// Passes on the messages the app delegate posts (notifications, opened links). Messages that
/// arrive before the game is ready for them are held and delivered once it is.
/// </summary>
public class AppDelegateLoudspeaker : MonoSingleton<AppDelegateLoudspeaker>
{
    public static event Action<string> MessageReceived;

    private Queue<string> m_pending;
    private bool m_ready;

    protected override void Init()
    {
        m_pending = new Queue<string>();
    }

    public void PostMessage(string message)
    {
        if (m_ready)
        {
            Deliver(message);
        }
        else
        {
            m_pending.Enqueue(message);
        }
    }

    public void SetReadyForMessages()
    {
        m_ready = true;

        while (m_pending.Count > 0)
        {
            Deliver(m_pending.Dequeue());
        }
    }

    void Deliver(string message)
    {
        if (MessageReceived != null)
        {
            MessageReceived(message);
        }
    }
}
