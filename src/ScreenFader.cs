/*
 * A full-screen fade layer that starts opaque and blocking input in Awake. FadeOut lowers its
 * alpha linearly to zero over half a second, then stops it from blocking raycasts so the scene
 * below can be clicked. Other code reaches it through the lazy Instance lookup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFader : MonoBehaviour
{
    private static ScreenFader instance;

    [SerializeField]
    private CanvasGroup m_CanvasGroup;



    public static ScreenFader Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ScreenFader>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        m_CanvasGroup.blocksRaycasts = true;
        m_CanvasGroup.alpha = 1.0f;
    }

    public void Initialize()
    {
    }

    private void DeInitialize()
    {
        m_CanvasGroup.blocksRaycasts = false;
        m_CanvasGroup.alpha = 0f;
    }

    public void FadeOut()
    {
        StartCoroutine(FadeCoroutine());
    }

    IEnumerator FadeCoroutine()
    {
        float duration = 0.5f;
        float timer = 0.0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            // Alpha falls linearly: at 0.25 seconds it is 0.5. DeInitialize then sets exactly 0 in
            // case the last frame overshot.
            m_CanvasGroup.alpha = 1.0f - (timer / duration);
            yield return null;
        }

        DeInitialize();
    }
}
