/*
 * Keeps a UI marker pinned over an actor on screen and chooses its sprite, colour and rank pips
 * from stored states. Initialize must run first: it caches the rect, camera and container,
 * reparents the marker and shows pips for the actor's rank. Each LateUpdate projects a point 0.3
 * units above the target into viewport space, clamps it into the 0.01–0.99 band and anchors the
 * rect there. A clamped marker becomes a rotated offscreen arrow. The setters mostly store flags
 * that the next position update turns into a sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Rewired;

public class ActorInterfaceTarget : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    private Transform m_Target;
    private RectTransform m_Rect;
    private Camera m_Camera;
    private RectTransform m_Container;

    [SerializeField]
    private Image m_Image;

    [SerializeField]
    private TextMeshProUGUI m_TimeText;

    [SerializeField]
    private GameObject m_RankOne;

    [SerializeField]
    private GameObject m_RankTwo;

    [SerializeField]
    private GameObject m_RankThree;

    [SerializeField]
    private RectTransform m_RankContainer;

    [SerializeField]
    public List<Image> m_RankImages;

    [SerializeField, Space(10f)]
    private Sprite m_EmptySprite;

    [SerializeField]
    private Sprite m_FilledSprite;

    [SerializeField]
    private Sprite m_CloseEmptySprite;

    [SerializeField]
    private Sprite m_CloseFilledSprite;

    [SerializeField]
    private Sprite m_OffscreenSprite;

    [SerializeField]
    private Sprite m_DeadSprite;

    [SerializeField]
    private Sprite m_StunSprite;

    [SerializeField]
    private Sprite m_StunFilledSprite;

    [SerializeField]
    private Sprite m_NotVisibleSprite;

    private Color m_BaseColor;
    private bool m_Hovered, m_Dead, m_Stun, m_Close, m_NotVisible, m_Danger;
    private Actor m_Actor;

    /// <summary>
    /// The previous update's offscreen result, so that leaving or returning to the screen is
    /// handled once, on the transition.
    /// </summary>
    private bool m_PreviousOffscreen;

    private void LateUpdate()
    {
        UpdatePosition();
    }

    public void Initialize(Transform target, Camera camera, RectTransform container, Actor actor)
    {
        m_Rect = GetComponent<RectTransform>();
        m_Target = target;
        m_Camera = camera;
        m_Container = container;

        // Passing false keeps the marker's local layout values instead of its world position.
        transform.SetParent(m_Container, false);
        m_Actor = actor;

        // The starting colour is saved as the colour SetDangerColor restores.
        m_BaseColor = m_Image.color;

        SetHovered(false);
        UpdatePosition();

        // Rank 0 hides every pip and ranks 1 to 3 show that many; any other rank leaves the pips
        // as they were.
        switch (m_Actor.GetActorDefinition().m_Rank)
        {
            case 0:
                m_RankOne.SetActive(false);
                m_RankTwo.SetActive(false);
                m_RankThree.SetActive(false);
                break;
            case 1:
                m_RankOne.SetActive(true);
                m_RankTwo.SetActive(false);
                m_RankThree.SetActive(false);
                break;
            case 2:
                m_RankOne.SetActive(true);
                m_RankTwo.SetActive(true);
                m_RankThree.SetActive(false);
                break;
            case 3:
                m_RankOne.SetActive(true);
                m_RankTwo.SetActive(true);
                m_RankThree.SetActive(true);
                break;
        }
    }

    public void SetTime(float time)
    {
        if (m_Dead)
        {
            return;
        }

        // One decimal place plus an s suffix, so 2.36 shows as "2.4s". Dead markers keep the empty
        // text SetDead gave them.
        m_TimeText.text = time.ToString("0.0") + "s";
    }

    public void UpdatePosition()
    {
        if (!m_Target)
        {
            return;
        }

        bool isOffscreen = false;
        // The viewport spans 0..1 across the screen, and assigning to a Vector2 drops the depth
        // component.
        Vector2 pos = m_Camera.WorldToViewportPoint(m_Target.position + new Vector3(0, 0.3f, 0));


        // Each axis outside the band is clamped onto it and flags the marker offscreen, which pins
        // it to the screen edge. Example: x of 1.2 becomes 0.99.
        float minScreenSpace = 0.01f;
        float maxScreenSpace = 0.99f;
        if (pos.x > maxScreenSpace)
        {
            isOffscreen = true;
            pos.x = maxScreenSpace;
        }
        if (pos.x < minScreenSpace)
        {
            isOffscreen = true;
            pos.x = minScreenSpace;
        }
        if (pos.y > maxScreenSpace)
        {
            isOffscreen = true;
            pos.y = maxScreenSpace;
        }
        if (pos.y < minScreenSpace)
        {
            isOffscreen = true;
            pos.y = minScreenSpace;
        }
        // Once dead, the sprite, rotation and pips stay frozen, but the anchors below still track
        // the target.
        if (!m_Dead)
        {
            if (isOffscreen)
            {
                m_Image.sprite = m_OffscreenSprite;
                // point the arrow at the camera if offscreen
                Vector2 dir = new Vector2(pos.x - 0.5f, pos.y - 0.5f);
                // The angle runs from straight down to the direction out of the screen centre, so
                // the sprite's downward axis turns toward the edge it is pinned to. Example:
                // pinned at the right edge at mid-height gives dir (0.49, 0) and 90°.
                float angle = Vector2.SignedAngle(Vector2.down, dir.normalized);
                m_Rect.rotation = Quaternion.Euler(0, 0, angle);

                // The player actor is told and the time text is hidden only on the first offscreen
                // frame.
                if (!m_PreviousOffscreen)
                {
                    PlayerActor.Instance.ActorOffScreen(m_Actor.GetName());
                    m_TimeText.enabled = false;
                }
            }
            else
            {
                // A not-visible marker that comes back on screen shows the not-visible sprite and
                // is unrotated; one that was already on screen is left unchanged, and its time
                // text stays hidden.
                if (m_NotVisible && m_PreviousOffscreen)
                {
                    // ignore hover changes
                    m_Image.sprite = m_NotVisibleSprite;
                    m_Rect.rotation = Quaternion.identity;
                }
                else if (!m_NotVisible)
                {
                    if (m_PreviousOffscreen)
                    {
                        m_TimeText.enabled = true;

                    }
                    if (m_Stun)
                    {
                        m_Image.sprite = m_Hovered ? m_StunFilledSprite : m_StunSprite;
                        m_Rect.rotation = Quaternion.identity;
                    }
                    else
                    {
                        m_Rect.rotation = Quaternion.identity;
                        if (m_Close)
                        {
                            m_Image.sprite = m_Hovered ? m_CloseFilledSprite : m_CloseEmptySprite;
                        }
                        else
                        {
                            m_Image.sprite = m_Hovered ? m_FilledSprite : m_EmptySprite;
                        }
                    }
                }
            }
            // Rank pips show only while the marker is on screen and not stunned.
            foreach (Image rank_image in m_RankImages)
            {
                rank_image.enabled = !isOffscreen && !m_Stun;
            }
        }


        m_Rect.anchorMin = pos;
        m_Rect.anchorMax = pos;

        m_PreviousOffscreen = isOffscreen;
    }

    /// <summary>
    /// Nothing in this class clears m_Dead, so after this call SetTime and the sprite logic in
    /// UpdatePosition stop changing the marker.
    /// </summary>
    public void SetDead()
    {
        m_Dead = true;
        m_Image.sprite = m_DeadSprite;
        m_TimeText.text = "";

        SetDangerColor(false);

        foreach (Image rank_image in m_RankImages)
        {
            rank_image.enabled = false;
        }
    }

    /// <summary>
    /// Hiding also drops the danger colour. Showing again resets to the empty sprite whatever the
    /// hover or close state, until the next UpdatePosition picks the proper sprite. The time text
    /// returns only when the marker is not offscreen.
    /// </summary>
    public void SetNotVisible(bool value)
    {

        m_NotVisible = value;
        if (value)
        {
            SetDangerColor(false);
        }
        m_Image.sprite = value ? m_NotVisibleSprite : m_EmptySprite;
        foreach (Image rank_image in m_RankImages)
        {
            rank_image.enabled = !value;
        }
        m_TimeText.enabled = !m_PreviousOffscreen && !value;
        m_RankContainer.gameObject.SetActive(!value);
    }

    /// <summary>
    /// Stored only; the filled sprite appears at the next UpdatePosition.
    /// </summary>
    public void SetHovered(bool value)
    {
        m_Hovered = value;
    }

    /// <summary>
    /// Pips are hidden at once, but the stun sprite waits for the next UpdatePosition.
    /// </summary>
    public void SetStun(bool value)
    {
        m_Stun = value;
        foreach (Image rank_image in m_RankImages)
        {
            rank_image.enabled = !value;
        }
    }

    /// <summary>
    /// The same colour goes to the image, the time text and every pip together, and false restores
    /// the colour saved in Initialize.
    /// </summary>
    public void SetDangerColor(bool value)
    {
        Color dangerColor = LevelHandler.Instance.m_DangerColor;
        Color targetColor = value ? dangerColor : m_BaseColor;


        m_Image.color = targetColor;
        m_TimeText.color = targetColor;
        foreach (Image rank_image in m_RankImages)
        {
            rank_image.color = targetColor;
        }
    }

    public void SetClose(bool value)
    {
        m_Close = value;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public RectTransform GetRankContainer()
    {
        return m_RankContainer;
    }
}
