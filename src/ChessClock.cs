/*
 * Runs a per-turn countdown that starts at Duration seconds and shows whole seconds and
 * hundredths. FixedUpdate counts down only while the clock is enabled, playing and not
 * menu-paused. When time runs out it makes the player wait through PlayerActor and resets itself.
 * In the last second it turns pink, and its danger gradient flashes once.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChessClock : MonoBehaviour
{
    public UnityEngine.Color DefaultColor;
    public UnityEngine.Color PinkColor;
    public Image BackgroundImage;
    public TextMeshProUGUI SecondsText;
    public TextMeshProUGUI MilliText;
    public GameObject DangerGradient;

    public double Timer;
    private bool Initialized;

    public bool Playing;
    private bool MenuPaused;
    private bool Danger;

    public double Duration = 2;

    void Awake()
    {
        Timer = Duration;
        // The clock starts hidden and inert, and only SetEnabled(true) shows it and lets
        // FixedUpdate run.
        gameObject.SetActive(false);
        Initialized = false;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SetEnabled(bool value)
    {
        gameObject.SetActive(value);
        Initialized = value;
        DangerGradient.SetActive(false);
        if (Initialized)
        {
            RenderTimer();
        }
    }

    void FixedUpdate()
    {
        if (!Initialized)
        {
            return;
        }
        if (MenuPaused)
        {
            return;
        }

        if (Playing)
        {
            // Counts with the fixed step, so the countdown follows physics time and stops while
            // timeScale is zero.
            Timer -= Time.fixedDeltaTime;

            if (Timer <= 0)
            {
                TimerExpired();
            }

            RenderTimer();
        }
    }

    private void RenderTimer()
    {
        SecondsText.text = ((int)Timer).ToString("00");

        // For example, a Timer of 1.237 shows "01" seconds and 23 hundredths.
        int hundredths = (int)((Timer - (int)Timer) * 100.0f);
        MilliText.text = (hundredths).ToString("00");


        var danger_enter = Timer <= 1;

        // The pulse starts only on the frame the timer crosses into the last second. After
        // ResetTimer, Danger is false again, so the next crossing pulses again.
        if (!Danger && danger_enter)
        {
            StartCoroutine(PulseGradient());
        }

        Danger = danger_enter;

        BackgroundImage.color = danger_enter ? PinkColor : DefaultColor;
    }

    public void TimerExpired()
    {
        PlayerActor.Instance.ChessWait();
        ResetTimer();
    }

    public void MenuPause(bool value)
    {
        MenuPaused = value;
    }

    public void StartTimer()
    {
        Playing = true;
    }

    public void ResetTimer()
    {
        Timer = Duration;
        Playing = false;

        RenderTimer();
    }

    IEnumerator PulseGradient()
    {
        DangerGradient.SetActive(true);
        // Uses real time, so the 0.25-second flash still ends while timeScale is zero.
        yield return new WaitForSecondsRealtime(0.25f);
        DangerGradient.SetActive(false);
    }
}
