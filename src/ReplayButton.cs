/*
 * Maps a replay UI button to one ReplayHandler action, chosen in the inspector. It also stops the
 * related sound events before starting or ending a replay.
 */
using Rewired;
using System;
using UnityEngine;

public class ReplayButton : HoverButton
{
    [Header("Replay Button")]

    [SerializeField]
    Action m_Action;

    /// <summary>
    /// The serialized enum value picks the branch. A value with no case does nothing.
    /// </summary>
    public void OnClick()
    {
        switch (m_Action)
        {
            case Action.StartReplay:

                // The fast-exit sound is stopped before the replay starts so it does not keep
                // playing.
                DataLoader.m_GlobalData.StopExitFastEvent.Post(gameObject);
                ReplayHandler.Instance.StartReplay();

                break;

            case Action.PauseReplay:

                ReplayHandler.Instance.Pause();

                break;


            case Action.ResumeReplay:

                ReplayHandler.Instance.Resume();

                break;

            case Action.EndReplay:

                // Voice-over and exit sounds are stopped before the replay ends.
                GlobalData data = DataLoader.m_GlobalData;
                data.StopVOEvent.Post(gameObject);
                data.StopExitEvent.Post(gameObject);

                ReplayHandler.Instance.EndReplay();

                break;

        }
    }

    public enum Action
    {
        StartReplay = 0,
        PauseReplay,
        ResumeReplay,
        EndReplay
    }
}
