using System.Collections;
using System.Collections.Generic;
using Core.Events;
using Core.Utils;
using SpillzServerObjects;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// While the cup is high enough on screen, the hand moves to random blocks and taps them, then
/// waits a random cooldown before looking again.
/// </summary>
public class BossHand : BaseBehaviour
{
    private const float MIN_SPEED = 0.1f;

    private const string ANIM_HANDIDLE = "HandIdle";
    private const string ANIM_HANDTAP = "HandTap";

    [SerializeField]
    private UIAnimator m_animator;

    [SerializeField]
    private Vector3 m_startingPosition;

    private float m_lowerCooldown;

    private float m_upperCooldown;

    private float m_speed;

    private float[] m_destroyProbabilities;

    private float timer;

    private float m_targetHeight;

    private Shape[] m_levelBlocks;
    private List<Shape> m_targets;
    private Shape m_target;

    private Cup m_cup;

    private bool m_paused;

    public void Configure(SpillzLevel.BossSettings settings, Shape[] levelBlocks, float targetHeight, Cup cup)
    {
        // With cooldown 3 and randomisation 1 the wait is 2 to 4 seconds. A randomisation above
        // the cooldown gives a negative lower bound, which GetCooldown clamps to 0.
        m_lowerCooldown = settings.cooldown - settings.cooldownRandomisation;
        m_upperCooldown = settings.cooldown + settings.cooldownRandomisation;
        // The floor keeps 1 / m_speed in DestroyTargets finite, at most 10 seconds per move.
        m_speed = Mathf.Max(MIN_SPEED, settings.speed);
        m_animator.PlayAnimation(ANIM_HANDIDLE);
        m_destroyProbabilities = settings.destroyBlockProbabilities;

        m_targetHeight = targetHeight;
        m_levelBlocks = levelBlocks;
        m_cup = cup;

        Vector3 viewport = Camera.main.ViewportToWorldPoint(m_startingPosition);
        transform.position = cup.transform.position + new Vector3(viewport.x, viewport.y, 0);

        // Handlers are added here and removed in OnDestroy, so Configure runs once per hand to
        // keep them paired.
        GameplayEvents.SetInteraction += HandleInteraction;
        AdEvents.AdShown += SetActive;
        AdEvents.AdStartedShow += SetInActive;

        // The hand stays idle until interaction is enabled or an ad finishes showing.
        m_paused = true;
    }

    public void SetCup(Cup cup)
    {
        m_cup = cup;
    }

    protected override void OnDestroy()
    {
        GameplayEvents.SetInteraction -= HandleInteraction;
        AdEvents.AdShown -= SetActive;
        AdEvents.AdStartedShow -= SetInActive;

        base.OnDestroy();
    }

    private void SetInActive()
    {
        m_paused = true;
        // This cancels only the pending target search. A running DestroyTargets coroutine waits on
        // m_paused instead.
        CancelInvoke(SetNewTargets);
    }

    private void SetActive()
    {
        m_paused = false;
        // A running DestroyTargets looks again itself when it ends, so a search is scheduled only
        // while none runs, and once.
        if (ReferenceEquals(m_target, null))
        {
            CancelInvoke(SetNewTargets);
            Invoke(SetNewTargets, GetCooldown());
        }
    }

    private void HandleInteraction(bool active)
    {
        if (active)
        {
            SetActive();
        }
        else
        {
            SetInActive();
        }
    }

    private void SetNewTargets()
    {
        m_targets = new List<Shape>();

        float cupHeightViewport = Camera.main.WorldToViewportPoint(m_cup.transform.position).y;
        // m_targetHeight is a viewport fraction, 0 at the screen bottom and 1 at the top.
        float targetHeightWorld = Camera.main.ViewportToWorldPoint(Vector3.up * m_targetHeight).y;

        // Checks to see if the cup has GONE BEYOND the destroy threshhold height
        if (cupHeightViewport >= m_targetHeight)
        {
            // Generate probability of destroy
            int targetNumber = GetNumberOfTargets();

            // Generate blocks to destroy
            for (int i = 0; i < targetNumber; i++)
            {
                // Gets valid targets that are below the target height, but above the bottom of the screen
                Shape target = GetShape(targetHeightWorld);

                if (target != null && !m_targets.Contains(target))
                {
                    m_targets.Add(target);
                }
            }
        }

        if (m_targets.Count > 0)
        {
            m_target = m_targets[0];
            StartCoroutine(DestroyTargets());
        }
        else
        {
            // When no target is found, the search simply runs again after another cooldown.
            Invoke(SetNewTargets, GetCooldown());
        }
    }


    /// <summary>
    /// Returns how many targets the hand should target to destroy.
    /// </summary>
    private int GetNumberOfTargets()
    {
        // Gets sum of probabilities
        float sum = 0;
        // Weighted pick where entry i is the weight for targeting i + 1 blocks. With weights 0.5,
        // 0.3, 0.2 and a roll of 0.6, the running sum first passes it at 0.8, giving 2. An empty
        // array gives 0.
        for (int i = 0; i < m_destroyProbabilities.Length; i++)
        {
            sum += m_destroyProbabilities[i];
        }

        // Gets a number between 0 and the sum of the probabilities
        float roll = Random.Range(0, sum);

        // Runs through array and gets the index of the element that surpasses or equals the roll
        // That's how many blocks we're going to target
        int amount = 0;
        sum = 0;
        for (int i = 0; i < m_destroyProbabilities.Length; i++)
        {
            sum += m_destroyProbabilities[i];
            amount = i + 1;

            if (sum > roll)
            {
                return amount;
            }
        }

        return 0;
    }

    private Shape GetShape(float maxHeight)
    {
        List<Shape> availableTargets = new List<Shape>();
        // Only blocks between the screen bottom and maxHeight in world y qualify. Destroyed blocks
        // are skipped.
        float bottomHeight = Camera.main.ViewportToWorldPoint(Vector3.zero).y;

        for (int i = 0; i < m_levelBlocks.Length; i++)
        {
            if (m_levelBlocks[i] != null)
            {
                float height = m_levelBlocks[i].transform.position.y;

                if (height < maxHeight && height > bottomHeight)
                {
                    availableTargets.Add(m_levelBlocks[i]);
                }
            }
        }

        if (availableTargets.Count > 0)
        {
            return availableTargets[Random.Range(0, availableTargets.Count)];
        }

        return null;
    }

    private IEnumerator DestroyTargets()
    {
        timer = 0;
        // A target destroyed before the hand reaches it still ends its move, and is passed over.
        while (!ReferenceEquals(m_target, null))
        {
            // t = timer * m_speed reaches 1 after 1 / m_speed seconds. Lerping from the current
            // position each frame eases the hand onto a moving target.
            while (timer < 1f / m_speed)
            {
                // Pausing freezes the move without resetting the timer.
                while (m_paused)
                {
                    yield return null;
                }
                timer += Time.deltaTime;
                float t = timer * m_speed;
                if (m_target != null)
                {
                    transform.position = Vector3.Lerp(transform.position, m_target.transform.position, t);
                }
                yield return null;
            }

            if (m_target != null)
            {
                transform.position = m_target.transform.position;
            }

            yield return null;

            OnReachedTarget();

            timer = 0;
            yield return null;
        }
    }

    private void OnReachedTarget()
    {
        m_animator.PlayAnimation(ANIM_HANDTAP, 
        () => 
            {
                m_animator.PlayAnimation(ANIM_HANDIDLE);
            });

        // m_target is cleared once reached, and tapped if it still stands. It is set again only
        // when a next target exists, which is what ends DestroyTargets on the last one.
        int index = m_targets.IndexOf(m_target);

        if (m_targets[index] != null)
        {
            m_targets[index].Tapped(true);
        }
        m_targets[index] = null;
        m_target = null;

        // End of the list
        if (index == m_targets.Count - 1)
        {
            StopCoroutine(DestroyTargets());

            // Cooldown, new targets
            Invoke(SetNewTargets, GetCooldown());
        }
        else
        {
            // Increment
            m_target = m_targets[index + 1];
        }
    }

    private float GetCooldown()
    {
        // The result is never negative.
        return Mathf.Max(Random.Range(m_lowerCooldown, m_upperCooldown), 0);
    }
}
