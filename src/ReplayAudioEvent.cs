/*
 * Records an audio event id as a replay marker for the named actor. It is stamped with the current
 * timeline time and filed through ReplayHandler.AddMarker, which may extend the replay's end.
 */
using UnityEngine;

public class ReplayAudioEvent : ReplayMarker
{
	public uint m_EventId;

	public static void AddReplayAudioEvent(string actor_name, float duration, uint event_id)
	{
		ReplayAudioEvent replay_move = new ReplayAudioEvent();

		replay_move.m_ActorName = actor_name;
		replay_move.m_Timestamp = TimelineHandler.Instance.GetTime();
		replay_move.m_Duration = duration;
		replay_move.m_EventId = event_id;

		ReplayHandler.Instance.AddMarker(replay_move);
	}
}
