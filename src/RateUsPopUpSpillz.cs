/*
 * Star-rating popup that sends the player either to the store review page or to a feedback email,
 * based on how many stars were tapped. Each star press compares the rating with
 * ratingReviewThreshold from the game settings. A rating above it plays the thanks animation and
 * locks the rating at once. A rating at or below it plays the feedback animation and locks only
 * after a delay coroutine, so the player can still change it. The confirm and not-now buttons
 * repeat the same threshold test, then destroy every rate popup with no hide flags and close this
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

using Core.Audio;
using Core.Utils;
using Core.Analytics;
using Core.Localisation;
using System.Collections;
using System;

using SpillzServerObjects;

public class RateUsPopUpSpillz : Core.Utils.PopupBase
{
    private const float SHOW_BUTTON_DELAY = 1.5f;

    [SerializeField]
    private Animator[] m_stars;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Text m_confirmText;
    [SerializeField]
    private Text m_actionLaterText;
    [SerializeField]
    private Text m_pleaseRateUs;
    [SerializeField]
    private Text m_lowFeedback;
    [SerializeField]
    private Text m_highFeedback;
    [SerializeField]
    private Animator m_anim;

    private Coroutine m_showButtonsCoroutine;
    /// <summary>
    /// Stars from the last press; stays 0 until a star is pressed, so the buttons treat an unrated
    /// popup as a low rating whenever the threshold is zero or more.
    /// </summary>
    private int m_rating;
    /// <summary>
    /// Once true, further star presses are ignored.
    /// </summary>
    private bool m_rated = false;

    private const string STAR_ANIM = "ThanksforalltheStars";
    private const string FEEDBACK_ANIM = "GiveusFeedback";
    private const string SFX_POPUP_APPEARS = "dialogPopup";
    private const string SFX_PRESSED_STAR = "select";
    private const string SFX_NOT_NOW = "back";
    private const string SFX_LEAVE_FEEDBACK = "buttonClick";
    private const string SFX_CONFIRM = "buttonClick";

    /// <summary>
    /// Only the shared texts are set here; the low and high feedback texts are filled when a star
    /// is pressed.
    /// </summary>
    private void Start()
    {
        m_title.text = TextManager.Get("RatingWidget.Title");
        m_confirmText.text = TextManager.Get("RatingWidget.Review");
        m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
        m_pleaseRateUs.text = TextManager.Get("RatingWidget.PleaseRate");

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_POPUP_APPEARS);
    }

    public void OnStarPressed(int number)
    {
        if (m_rated)
        {
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_PRESSED_STAR);
        SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();

        m_rating = number;

        // Plays the star animation on indices below the rating only, e.g. rating 3 animates stars
        // 0, 1 and 2; stars from an earlier low press are not reset.
        for (int i = 0; i < m_stars.Length; i++)
        {
            if (i < m_rating)
            {
                m_stars[i].Play("RateUsStar");
            }
        }
        // Strictly greater: with a threshold of 3, ratings 4 and 5 count as high and 3 counts as
        // low.
        if (m_rating > settings.ratingsSettings.ratingReviewThreshold)
        {
            m_title.text = TextManager.Get("RatingWidget.Title");
            m_confirmText.text = TextManager.Get("RatingWidget.Review");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
            m_highFeedback.text = TextManager.Get("RatingWidget.HighStars");

            // Cancels a pending delay from an earlier low rating so it cannot retitle the popup or
            // send a second rating event.
            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }

            m_anim.Play(STAR_ANIM);
            // A high rating locks immediately and reports the event right away.
            m_rated = true;
            Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
        }
        else
        {
            m_confirmText.text = TextManager.Get("RatingWidget.GiveFeedback");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");
            m_lowFeedback.text = TextManager.Get("RatingWidget.LowStars");

            // Restarts the delay so only the latest low rating is reported, 1.5 seconds after the
            // last press.
            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }

            m_showButtonsCoroutine = StartCoroutine(ShowButtonsCoroutine());
            m_anim.Play(FEEDBACK_ANIM);
        }
    }

    /// <summary>
    /// After SHOW_BUTTON_DELAY seconds, switches to the feedback title, locks the rating and
    /// reports it; until then another star press replaces the rating and restarts the wait.
    /// </summary>
    private IEnumerator ShowButtonsCoroutine()
    {
        yield return new WaitForSeconds(SHOW_BUTTON_DELAY);

        //--wait before swapping text and display feedback button
        m_title.text = TextManager.Get("RatingWidget.FeedbackTitle");
        m_rated = true;
        Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
    }


    private void RemovePopUps()
    {
        // FindObjectsOfTypeAll also returns inactive objects and assets; the hideFlags check
        // limits destruction to ordinary scene objects.
        RateUsPopUpSpillz[] ratePopups = Resources.FindObjectsOfTypeAll(typeof(RateUsPopUpSpillz)) as RateUsPopUpSpillz[];

        foreach (RateUsPopUpSpillz popUp in ratePopups)
        {
            if (popUp.hideFlags == HideFlags.None)
            {
                Destroy(popUp.gameObject);
            }
        }
        // Unity defers Destroy to the end of the frame, so Close still runs on this instance.
        Close();
    }

    public void OnNotNowPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_NOT_NOW);
  
        SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();
        // Postponing after a high rating records a positive not-now state; postponing after a low
        // or missing rating marks the app as reviewed.
        if (m_rating > settings.ratingsSettings.ratingReviewThreshold)
        {
            MonoSingleton<RateAppManager>.Instance.SetAppRatedPositiveNotNow();
        }
        else
        {
            MonoSingleton<RateAppManager>.Instance.SetAppReviewed();
        }

        RemovePopUps();
    }

    public void OnConfirmPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_CONFIRM);
        SpillzGameSettings settings = SpillzGameSettingsManager.Instance.GetGameSettings();

        // The same threshold as OnStarPressed, so the confirm button matches the text set there:
        // review page for high ratings, feedback email for low ones.
        if (m_rating > settings.ratingsSettings.ratingReviewThreshold)
        {
            MonoSingleton<RateAppManager>.Instance.GoToRateUsPage();
        }
        else
        {
            LeaveFeedback();
        }

        RemovePopUps();
    }

    public void LeaveFeedback()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(SFX_LEAVE_FEEDBACK);

        // Builds a mailto URL from a localised recipient, subject and body; the body format string
        // receives the player ID as its {0} argument.
        string playerID = MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
        string versionNumber = SpillzServer.Instance.AuthDetails.authGameEditionVersion;

        // Recipient
        string recipient = TextManager.Get("SettingsScreen.EmailRecipient");

        // Subject
        string subject = EscapeURL(TextManager.Get("SettingsScreen.EmailSubject"));

        // Body
        string body = EscapeURL(string.Format(TextManager.Get("SettingsScreen.EmailBody"), playerID));

        string mailtoUrl = "mailto:" + recipient + "?subject=" + subject + "&body=" + body;
        Application.OpenURL(mailtoUrl);
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
