/*
 * Records a door open or close marker over a list of hex coordinates. It also appends those
 * coordinates to the handler's running DoorList, so the handler knows every door touched while
 * recording.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReplayDoor : ReplayMarker
{
    public List<HexCoordinates> DoorCoords;
    public bool Close;

    public static void AddReplayDoor( string actor_name, float duration, List<HexCoordinates> door_list, bool close )
    {
        ReplayDoor replay_move = new ReplayDoor();

        replay_move.m_ActorName = actor_name;
        replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
        replay_move.m_Duration = duration;
        // Stores the caller's list itself, not a copy.
        replay_move.DoorCoords = door_list;
        replay_move.Close = close;

        ReplayHandler.Instance.AddMarker( replay_move );
        // Repeated coordinates are appended again, because AddRange does not remove duplicates.
        ReplayHandler.Instance.DoorList.AddRange( door_list );
    }
}
