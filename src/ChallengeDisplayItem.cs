/*
 * Shows one challenge as a UI row: title, description, its position in the whole list, a
 * percentage with a fill bar, and an optional countdown. Setup fills every part and points the
 * localizers at terms built from the challenge id. After that, UpdateProgress and UpdateTimerText
 * refresh only their own parts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDisplayItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_TitleText;

    [SerializeField]
    private I2.Loc.Localize m_TitleLocalizer;

    [SerializeField]
    private TextMeshProUGUI m_DescriptionText;

    [SerializeField]
    private I2.Loc.Localize m_DescriptionLocalizer;

    [SerializeField]
    private TextMeshProUGUI m_ProgressFractionText;

    [SerializeField]
    private TextMeshProUGUI m_ProgressPercentText;

    [SerializeField]
    private Image m_ProgressBar;

    [SerializeField]
    private TextMeshProUGUI m_TimerText;

    /// <summary>
    /// Starts at -1 so the first UpdateTimerText call always writes text, because a rounded-up time
    /// is never negative.
    /// </summary>
    private int m_SecondsDisplayed = -1;

    public void Setup(ChallengeHandler.Challenge _challenge)
    {
        m_TitleText.text = _challenge.m_Title;
        m_TitleLocalizer.Term = _challenge.m_Id + "_Title";

        m_DescriptionText.text = _challenge.m_Description;
        m_DescriptionLocalizer.Term = _challenge.m_Id + "_Desc";

        // A reset time of zero or less means the challenge is untimed, so the timer is hidden.
        if (_challenge.m_ResetTime > 0.0f)
        {
            m_TimerText.gameObject.SetActive(true);
            UpdateTimerText(_challenge.m_ResetTime);
        }
        else
        {
            m_TimerText.gameObject.SetActive(false);
        }
        
        // m_Index is zero-based, so the first of three challenges reads "1 / 3".
        m_ProgressFractionText.text = (_challenge.m_Index + 1) + " / " + _challenge.m_NumChallenges;

        UpdateProgress(0, _challenge.m_CompleteAmount);
    }

    public void UpdateProgress(int _progress, int _target)
    {
        // Progress is clamped to the target before dividing. For example, 3 of 4 gives 0.75 and
        // "75%", and 6 of 4 still shows "100%" with a full bar.
        float fraction = (float)Mathf.Min(_progress, _target) / _target;
        string percentageText = (fraction * 100.0f).ToString("F0") + "%";
        m_ProgressPercentText.text = percentageText;

        m_ProgressBar.fillAmount = fraction;
    }

    public void UpdateTimerText(float _time_left)
    {
        // Rounding up keeps a partial second on screen: 61.2 seconds becomes 62 and shows "01:02",
        // and 0.1 seconds still shows "00:01".
        int seconds = Mathf.CeilToInt(_time_left);
        // The label is rewritten only when the whole-second value changes, not on every per-frame
        // call.
        if (m_SecondsDisplayed != seconds)
        {
            int minutes = seconds / 60;
            int remainder = seconds - (minutes * 60);

            string time_str = minutes.ToString("00") + ":" + remainder.ToString("00");

            m_TimerText.text = time_str;
            m_SecondsDisplayed = seconds;
        }
    }
}
