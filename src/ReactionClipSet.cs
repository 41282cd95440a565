/*
 * Serializable record pairing a distance and four angles, the same keys AttackClipSet carries,
 * with six clip names, each tagged with AnimationCacheAttribute.
 */
using System;
using UnityEngine;

[Serializable]
public class ReactionClipSet
{
    public int m_Distance;
    public float m_AngleToTarget;
    public float m_JudoThrowEndAngle;
    public float m_StepStrikeFacingAngle;
    public float m_TargetFacingAngle;
    [AnimationCacheAttribute]
    public string m_Intro;
    [AnimationCacheAttribute]
    public string m_Execute;
    [AnimationCacheAttribute]
    public string m_Sustain;
    [AnimationCacheAttribute]
    public string m_Decay;
    [AnimationCacheAttribute]
    public string m_Stun;
    [AnimationCacheAttribute]
    public string m_Recover;
}
