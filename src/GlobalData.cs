/*
 * Holds project-wide settings in one asset: UI colours and sprites, door and bullet-miss curves,
 * Wwise events and banks, voice caches, a backup replay post-process profile, tutorial objects,
 * ranking display info, and lists of locomotion, attack and reaction animation assets. Each lookup
 * method scans its list in order and returns the first entry whose asset name, tutorial name or
 * ranking equals the query, or null otherwise. Only the tutorial lookup logs on a miss. DataLoader
 * loads this asset from Resources.
 */
using AK.Wwise;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Event = AK.Wwise.Event;

/// <summary>
/// Display data for one map-completion ranking; GetRankingInfo finds an entry through m_Ranking.
/// </summary>
[Serializable]
public class RankingInfo
{
    [SerializeField]
    public MapCompleteScreen.Ranking m_Ranking;
    [SerializeField]
    public Sprite m_Icon;
    [SerializeField]
    public string NameLocTerm;
    [SerializeField]
    public string DescLocTerm;
}

public class GlobalData : ScriptableObject
{
    public Color m_UIBlack;
    public Color m_UIWhite;
    public Color m_UISelected;
    public Color m_UiBright;
    public Color m_UiDim;
    public Color m_UiDefaultPink;

    [Header("Sprites")]
    public Sprite m_DoorSprite;
    public Sprite m_ElevatorSprite;

    /// <summary>
    /// A private type, so tutorial objects can only be reached by name through GetTutorialObject.
    /// </summary>
    [Serializable]
    class TutorialStringPair
    {
        public string TutorialName;
        public GameObject TutorialObject;
    }

    [Space(10)]
    [SerializeField]
    List<TutorialStringPair> m_TutorialList = new List<TutorialStringPair>();

    [SerializeField]
    public List<RankingInfo> RankingInfoList = new List<RankingInfo>();

    [Header("Effects")]
    public float m_DoorOpenDuration = 0.2f;
    public float m_DoorHoldOpenDuration = 0.2f;
    public AnimationCurve m_DoorRotateCurve;
    public AnimationCurve m_DoorTranslateCurve;

    [Header("Bullet Curves")]
    public AnimationCurve m_BulletMissVert;
    public AnimationCurve m_BulletMissHori;

    [Header("Global Audio Events")]
    public Event m_TimelinePauseEvent;
    public Event m_TimelineResumeEvent;
    public Event m_ReplayPauseEvent;
    public Event m_ReplayResumeEvent;
    public Event m_GamePauseEvent;
    public Event m_GameResumeEvent;
    public Event m_VoicePauseEvent;
    public Event m_VoiceResumeEvent;
    public Event m_MusicPauseEvent;
    public Event m_MusicResumeEvent;
    [Space(10)]

    public Event m_CameraTurnEvent;
    public Event m_HoverCoordinate;
    public Event m_SelectCoordinate;
    public Event m_ContextActionSelect;
    public Event m_ContextActionPullup;
    public Event m_BottomButtonSelect;

    public Bank m_CutsceneBank;

    public Event m_HealthPickupEvent;
    public Event m_GunPickupEvent;
    public Event m_EnemySpottedEvent;
    public Event StopVOEvent;
    public Event StopExitEvent;
    public Event StopExitFastEvent;

    
    [Space(10)]
    public SoundVoiceCache m_VoiceCachePain;
    public SoundVoiceCache m_VoiceCacheAttack;
    public SoundVoiceCache m_VoiceCacheDeath;
    public SoundVoiceCache m_VoiceCacheFootsteps;

    [Space(10)]
    public Bank m_BodyFallBank;
    public List<Event> m_RagdollImpactEvents;

    [Space(10)]
    public Event m_FallbackDoorOpenEvent;

    [Space(10)]
    public PostProcessProfile m_BackupReplayPostprocessProfile;

    /// <summary>
    /// Searched by each asset's Object.name using ordinal, case-sensitive string equality; a null
    /// list throws as soon as a lookup iterates it.
    /// </summary>
    [Header("Anim Data Database")]
    public List<LocomotionData> m_LocomotionData;
    public List<AttackAnimData> m_AttackAnimData;
    public List<ReactionAnimData> m_ReactionAnimData;

    /// <summary>
    /// Linear scan each call, so cost grows with the list; callers that look up often may want to
    /// keep the result.
    /// </summary>
    public LocomotionData GetLocomotionData(string name)
    {
        foreach (var item in m_LocomotionData)
        {
            if (name == item.name)
                return item;
        }
        return null;
    }

    public AttackAnimData GetAttackAnimData(string name)
    {
        foreach (var item in m_AttackAnimData)
        {
            if (name == item.name)
                return item;
        }
        return null;
    }

    public ReactionAnimData GetReactionAnimData(string name)
    {
        foreach (var item in m_ReactionAnimData)
        {
            if (name == item.name)
                return item;
        }
        return null;
    }

    public GameObject GetTutorialObject(string tut_name)
    {
        foreach (TutorialStringPair item in m_TutorialList)
        {
            if (tut_name == item.TutorialName)
                return item.TutorialObject;
        }

        Debug.LogErrorFormat("Tutorial object not found for supplied string {0}", tut_name);
        return null;
    }

    /// <summary>
    /// Duplicate rankings resolve to the first in list order.
    /// </summary>
    public RankingInfo GetRankingInfo(MapCompleteScreen.Ranking query)
    {
        foreach (var item in RankingInfoList)
        {
            if (item.m_Ranking == query)
                return item;
        }
        return null;
    }
}

/// <summary>
/// Grouping used by the four voice cache fields on GlobalData.
/// </summary>
[Serializable]
public class SoundVoiceCache
{
    public string m_Keyword;
    public Vector2 m_PitchRange;
    public List<Event> m_EventList;
}
