/*
 * Manages one actor's row on the timeline: a current ActionDisplay, a list of earlier displays
 * still scrolling left, and a pool of deinitialized displays kept for reuse. Initialize fills the
 * area left of the 0.5 mark with a completed placeholder. After that, NewAction starts each action
 * at 0.5, StepAction or StepPreviousActions shift the displays left, AdvanceCurrentAction or
 * RemoveAction end the current action, and RemoveOldActions recycles displays that have scrolled
 * fully past the left edge. Maximizing switches the row between heights of 30 and 15; player rows
 * and never-minimize rows ignore requests to shrink. Pointer events call into the TimelineHandler
 * and CameraHandler singletons.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ActionDisplayBlock : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    private const float m_MaxHeight = 30.0f;
    private const float m_MinHeight = 15.0f;

    private bool m_Maximized = true;

    private RectTransform m_Rect;

    [SerializeField] private GameObject m_ActionDisplayPrefab;
    [SerializeField] private RectTransform m_Container;

    [SerializeField] private string m_ActorName;
    [SerializeField] private ActionDisplay m_ActionDisplay;
    [SerializeField] private List<ActionDisplay> m_PreviousActionDisplayList;
    private List<ActionDisplay> m_PooledActionDisplayList = new List <ActionDisplay>();

    private bool m_PlayerFlag = false;
    private bool m_NeverMinimize = false;

    /// <summary>
    /// The name "player" marks the player's row. A placeholder action of width 1 is created, moved
    /// to 0..0.5 by SetAsPreTimeAction and completed at once, so the past side of the row starts
    /// filled.
    /// </summary>
    public void Initialize(string actor_name)
    {
        if (actor_name == "player")
            m_PlayerFlag = true;

        m_ActorName = actor_name;
        m_Rect = GetComponent<RectTransform>();
        Vector2 old_size = m_Rect.sizeDelta;
        m_Rect.sizeDelta = new Vector2(old_size.x, m_MaxHeight);
        GetComponent<LayoutElement>().minHeight = m_MaxHeight;
        SetMaximized(true);
        NewAction("", "", 0.0f, 1.0f, new float[] { 1.0f }, new string[] { }, false, false, m_PlayerFlag);
        m_ActionDisplay.SetAsPreTimeAction();
        AdvanceCurrentAction();
    }

    public RectTransform GetRect()
    {
        return m_Rect;
    }

    /// <summary>
    /// Unless destroy_current is set, the current action moves to the previous list and keeps
    /// scrolling; with it set, the current action is recycled. width is a fraction of the row, so
    /// 0.2 places the bar at 0.5..0.7.
    /// </summary>
    public void NewAction(string name, string term, float duration, float width, float[] execution_points, string[] texts, bool bright_display, bool safe_interrupt, bool player_action = false, bool destroy_current = false)
    {
        if (m_ActionDisplay)
        {
            if (destroy_current)
            {
                m_ActionDisplay.DeInitialize();
                m_PooledActionDisplayList.Add(m_ActionDisplay);
                m_ActionDisplay = null;
            }
            else
            {
                m_PreviousActionDisplayList.Add(m_ActionDisplay);
            }
        }

        // A pooled display is reused only when at least two are pooled; with zero or one, a new
        // instance of the prefab is created.
        if (m_PooledActionDisplayList.Count <= 1)
        {
            GameObject obj = GameObject.Instantiate(m_ActionDisplayPrefab);
            obj.transform.SetParent(m_Container, false);
            obj.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            m_ActionDisplay = obj.GetComponent<ActionDisplay>();
        }
        else
        {
            m_ActionDisplay = m_PooledActionDisplayList[0];
            m_PooledActionDisplayList.RemoveAt(0);
        }

        SetMaximized(player_action);

        if (player_action)
            m_ActionDisplay.SetPlayer();

        m_ActionDisplay.SetBright(bright_display);
        m_ActionDisplay.EnableSafeInterrupt(safe_interrupt);

        // SetText must come before SetExecutionPoints, which copies the term onto each label.
        m_ActionDisplay.SetText(name, duration, term);

        m_ActionDisplay.SetAnchors(0.5f, 0.5f + width);

        m_ActionDisplay.SetExecutionPoints(execution_points, texts);
        // Repeated after SetExecutionPoints so that the labels just built follow the player or
        // non-player state.
        m_ActionDisplay.SetMaximized(player_action);

        // An exact, case-sensitive match on the action name.
        if (name == "Stun")
        {
            m_ActionDisplay.EnableStun();
        }
    }

    /// <summary>
    /// Empties the duration, shows the completed background and leaves no current action, so
    /// StepAction must wait until the next NewAction.
    /// </summary>
    public void AdvanceCurrentAction()
    {
        if (m_ActionDisplay)
        {
            m_ActionDisplay.SetDuration(0.0f);
            m_ActionDisplay.SetCompleted();
            m_PreviousActionDisplayList.Add(m_ActionDisplay);
            m_ActionDisplay = null;
        }
    }

    /// <summary>
    /// Uses the current action without a null check, so one must exist; StepPreviousActions is the
    /// variant for when there is none.
    /// </summary>
    public void StepAction(float to_move, float remaining)
    {
        m_ActionDisplay.StepAnchors(to_move);
        m_ActionDisplay.SetDuration(remaining);

        foreach(ActionDisplay prev in m_PreviousActionDisplayList)
        {
            if (prev)
                prev.StepAnchors(to_move);
        }
    }

    public void StepPreviousActions(float to_move)
    {
        foreach (ActionDisplay prev in m_PreviousActionDisplayList)
        {
            if (prev)
                prev.StepAnchors(to_move);
        }
    }

    public void UpdateExecutionTexts(string[] texts)
    {
        if(m_ActionDisplay)
            m_ActionDisplay.UpdateExecutionTexts(texts);
    }

    public void CompleteAction()
    {
    }

    public void RemoveAction()
    {
        if (m_ActionDisplay)
        {
            m_ActionDisplay.DeInitialize();
            m_PooledActionDisplayList.Add(m_ActionDisplay);
            m_ActionDisplay = null;
        }
    }

    public void SetInterrupt()
    {
        if (m_ActionDisplay != null)
            m_ActionDisplay.SetInterrupt();
    }

    public void SetDead()
    {
        if (m_ActionDisplay)
        {
            m_ActionDisplay.SetDead();
        }

        for(int i = m_PreviousActionDisplayList.Count - 1; i >= 0; i--)
        {
            m_PreviousActionDisplayList[i].SetDead();
        }
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not skip entries. A display is recycled once its right
    /// anchor drops below 0: 0.1..0.3 stepped by 0.35 becomes -0.25..-0.05.
    /// </summary>
    public void RemoveOldActions()
    {
        for (int i = m_PreviousActionDisplayList.Count - 1; i >= 0; i--)
        {
            if(m_PreviousActionDisplayList[i].GetComponent<RectTransform>().anchorMax.x < 0.0f)
            {
                m_PreviousActionDisplayList[i].DeInitialize();
                m_PooledActionDisplayList.Add(m_PreviousActionDisplayList[i]);
                m_PreviousActionDisplayList.RemoveAt(i);
            }
        }
    }

    public void SetNeverMinimize(bool value)
    {
        m_NeverMinimize = value;
    }

    /// <summary>
    /// Requests to shrink are ignored for the player's row and for never-minimize rows. The height
    /// is set on both the RectTransform and the LayoutElement, so layout groups follow the change.
    /// </summary>
    public void SetMaximized(bool value)
    {
        if (m_PlayerFlag && !value)
        {
            return;
        }

        if(m_NeverMinimize && !value)
        {
            return;
        }

        m_Maximized = value;
        if (m_ActionDisplay)
            m_ActionDisplay.SetMaximized(value);

        Vector2 old_size = m_Rect.sizeDelta;

        if (m_Maximized)
        {
            m_Rect.sizeDelta = new Vector2(old_size.x, m_MaxHeight);
            GetComponent<LayoutElement>().minHeight = m_MaxHeight;
        }
        else
        {
            m_Rect.sizeDelta = new Vector2(old_size.x, m_MinHeight);
            GetComponent<LayoutElement>().minHeight = m_MinHeight;
        }

        foreach (ActionDisplay ad in m_PreviousActionDisplayList)
        {
            ad.SetMaximized(value);
        }
    }

    public void SetVisibility(bool value)
    {
        gameObject.SetActive(value);
    }

    /// <summary>
    /// Prefers the current action and falls back to the newest previous display when there is no
    /// current one.
    /// </summary>
    public RectTransform GetRightMostRect()
    {
        if(m_ActionDisplay == null && m_PreviousActionDisplayList != null && m_PreviousActionDisplayList.Count > 0)
            return m_PreviousActionDisplayList[m_PreviousActionDisplayList.Count - 1].GetComponent<RectTransform>();

        return m_ActionDisplay.GetComponent<RectTransform>();
    }

    public ActionDisplay GetActionDisplay()
    {
        return m_ActionDisplay;
    }

    //interface methods
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering over a dead actor's row shrinks it. Otherwise the row grows, the actor is
        // highlighted, non-player rows show their leader, and the timeline display's interrupt
        // state is cleared.
        TimelineHandler TH = TimelineHandler.Instance;

        Actor actor = TH.GetActorByName(m_ActorName);
        if(actor.IsDead())
        {
            SetMaximized(false);
            return;
        }

        SetMaximized(true);
        
        actor.ShowHoveringOnTimelineBar(true);

        if (!m_PlayerFlag)
        {
            TH.ShowTimelineLeader(m_ActorName);
        }

        TH.GetTimelineDisplay().SetInterrupt(false);
    }

    /// <summary>
    /// Shrinks the row, subject to the player and never-minimize guards, and removes the highlight;
    /// never-minimize rows keep their leader visible.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        SetMaximized(false);
        TimelineHandler TH = TimelineHandler.Instance;
        TimelineHandler.Instance.GetActorByName(m_ActorName).ShowHoveringOnTimelineBar(false);

        if(!m_NeverMinimize)
            TH.HideTimelineLeader();
    }

    /// <summary>
    /// Clicking the row of a living actor pans the camera to that actor's world position.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Actor actor = TimelineHandler.Instance.GetActorByName(m_ActorName);
        if(actor.IsDead())
        {
            return;
        }

        Vector3 pos = TimelineHandler.Instance.GetActorByName(m_ActorName).transform.position;
        
        CameraHandler.Instance.SetPanDestination(pos);
    }

}
