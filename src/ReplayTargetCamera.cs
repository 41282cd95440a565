/*
 * Positions a Cinemachine target-group camera for replay shots and builds the weighted target list
 * that each actor contributes. GenerateTargetListForActor runs once per actor from
 * ReplayHandler.RegisterActor. Setup or SetupTargetGroup later load one actor's list, or a
 * subject's and an object's lists combined, into m_TargetGroup so the virtual camera frames them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class ReplayTargetCamera : MonoBehaviour
{
    public CinemachineVirtualCamera m_Camera;
    public CinemachineTargetGroup m_TargetGroup;
    /// <summary>
    /// Created in Start, so it is null until Start has run.
    /// </summary>
    private List<CinemachineTargetGroup.Target> m_FadingTargets;

    float m_TargetFadePower = 3.0f;

    bool m_Truck;
    Vector3 m_TruckStart;
    Vector3 m_TruckEnd;
    float m_TruckTimer;
    float m_TruckDuration;

    void Start()
    {
        m_FadingTargets = new List<CinemachineTargetGroup.Target>();
    }
    
    void Update()
    {

    }

    public void Setup( Vector3 _position, ReplayHandler.ActorMarkerContainer _subject, ReplayHandler.ActorMarkerContainer _object )
    {
        // Moves the camera rig only when the requested position differs from the current one.
        if ( _position != transform.position )
        {
            HexCoordinates old_coord = HexHelper.GetCoordsFromPosition( transform.position );
            HexCoordinates new_coord = HexHelper.GetCoordsFromPosition( _position );

            HexGrid grid = GridRenderer.Instance.GetHexGrid();

            transform.position = _position;
        }

        // With an object, a new array joins both actors' targets, subject first. Without one, the
        // subject's own array is assigned directly, and the reference check avoids assigning the
        // same array again.
        if ( _object != null )
        {
            List<CinemachineTargetGroup.Target> target_list = new List<CinemachineTargetGroup.Target>();
            target_list.AddRange( _subject.m_ReplayTargetList );
            target_list.AddRange( _object.m_ReplayTargetList );
            m_TargetGroup.m_Targets = target_list.ToArray();
        }
        else
        {
            if ( m_TargetGroup.m_Targets != _subject.m_ReplayTargetList )
            {
                m_TargetGroup.m_Targets = _subject.m_ReplayTargetList;
            }
        }
    }

    /// <summary>
    /// Assigns targets the same way as Setup but leaves the position alone, then returns
    /// m_TargetGroup.
    /// </summary>
    public CinemachineTargetGroup SetupTargetGroup( ReplayHandler.ActorMarkerContainer _subject, ReplayHandler.ActorMarkerContainer _object )
    {
        if ( _object != null )
        {
            List<CinemachineTargetGroup.Target> target_list = new List<CinemachineTargetGroup.Target>();
            target_list.AddRange( _subject.m_ReplayTargetList );
            target_list.AddRange( _object.m_ReplayTargetList );
            m_TargetGroup.m_Targets = target_list.ToArray();
        }
        else
        {
            if ( m_TargetGroup.m_Targets != _subject.m_ReplayTargetList )
            {
                m_TargetGroup.m_Targets = _subject.m_ReplayTargetList;
            }
        }

        return m_TargetGroup;
    }

    /// <summary>
    /// Builds 1 to 3 targets: the actor root at weight 0.5, the chest at 1, and the head at 2 with
    /// a 0.3 radius. The chest and head are added only if the actor returns them. Example: with all
    /// three present, the head carries 2 of the 3.5 total weight, so framing leans toward it.
    /// </summary>
    public static CinemachineTargetGroup.Target[] GenerateTargetListForActor( Actor _actor )
    {
        List<CinemachineTargetGroup.Target> target_list = new List<CinemachineTargetGroup.Target>();

        {
            CinemachineTargetGroup.Target root;
            root.target = _actor.transform;
            root.radius = 0.0f;
            root.weight = 0.5f;
            target_list.Add( root );
        }

        Transform chest_transform = _actor.GetChestTransform();
        if ( chest_transform != null )
        {
            CinemachineTargetGroup.Target chest;
            chest.target = chest_transform;
            chest.radius = 0.0f;
            chest.weight = 1.0f;
            target_list.Add( chest );
        }

        Transform head_transform = _actor.GetHeadTransform();
        if ( head_transform != null )
        {
            CinemachineTargetGroup.Target head;
            head.target = head_transform;
            head.radius = 0.3f;
            head.weight = 2.0f;
            target_list.Add( head );
        }

        return target_list.ToArray();
    }

    private static Transform FindChildByName( Transform _root, string _name )
    {
        // A depth-first search that visits children from last to first. It returns the first
        // exact, case-sensitive name match, or null when the subtree has none.
        for ( int child_index = _root.childCount - 1; child_index >= 0; --child_index )
        {
            Transform child = _root.GetChild( child_index );

            if ( string.Equals( child.name, _name ) )
            {
                return child;
            }

            Transform found = FindChildByName( child, _name );
            if ( found != null )
            {
                return found;
            }
        }

        return null;
    }
}
