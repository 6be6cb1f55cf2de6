using Core.Analytics;
using UnityEngine;

public class ShareMomentCheck
{
    private int[] m_ballsHistory;
    int m_index;
    int m_ballsLost;
    int m_numBallsTrigger;
    int m_delayFrames;
    bool m_enoughData;

    public void Init()
    {
        SpillzServerObjects.SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        m_delayFrames = settings.shareMomentSettings.delayFrames;
        m_numBallsTrigger = settings.shareMomentSettings.lostBalls;
        int inFrames = settings.shareMomentSettings.inFrames;
        // A ring buffer holding inFrames plus delayFrames samples. If both are zero, Update does
        // nothing.
        m_ballsHistory = new int[inFrames + m_delayFrames];
        m_ballsLost = 0;
    }

    public void Update(int numBalls)
    {
        if (m_ballsHistory.Length > 0)
        {
            m_ballsHistory[m_index] = numBalls;

            int current = m_index;

            m_index++;
            if (m_index == m_ballsHistory.Length)
            {
                m_enoughData = true;
                m_index = 0;
            }

            if (m_enoughData)
            {
                int delayed = current - m_delayFrames;
                if (delayed < 0)
                {
                    delayed += m_ballsHistory.Length;
                }
                // After the increment, m_index is the oldest sample. With inFrames 30 and delay
                // 10, the drop is measured from 39 frames ago to 10 frames ago.
                m_ballsLost = m_ballsHistory[m_index] - m_ballsHistory[delayed];
            }
            else
            {
                m_ballsLost = 0;
            }
        }
    }

    public bool ShouldCaptureScreen()
    {
        // The loss must be strictly greater than the trigger; equal does not capture.
        if(m_ballsLost > m_numBallsTrigger)
        {
            return true;
        }

        return false;
    }
}
