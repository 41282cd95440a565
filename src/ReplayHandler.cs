/*
 * Records replay markers per actor during play and plays them back later on a fixed-step clock.
 * Marker classes call AddMarker as the game runs; it files each marker under its actor's
 * registered container and stretches m_FinalTime to cover it. StartReplay resets actors, doors,
 * dropped weapons, UI, music and post-processing, then sets m_Playing so FixedUpdate drives
 * UpdateTime. UpdateTime steps physics, effects, actors and the ReplayCamera, and hands each
 * marker to its actor once the clock passes its timestamp. RegisterActor must run for an actor
 * before any marker names it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering.PostProcessing;
using Cinemachine;

public class ReplayHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the Instance getter falls back to a scene search if it is read earlier.
    /// </summary>
    static ReplayHandler instance;

    /// <summary>
    /// Holds playback state for one actor: the pose restored at replay start, its markers in
    /// recording order, its camera framing targets, and a cursor into the markers.
    /// </summary>
    [System.Serializable]
    public class ActorMarkerContainer
    {
        public Actor m_Actor;
        public Vector3 m_StartPosition;
        public Quaternion m_StartRotation;
        public List<ReplayMarker> m_ReplayMarkers = new List<ReplayMarker>();
        public CinemachineTargetGroup.Target[] m_ReplayTargetList;

        /// <summary>
        /// Seconds of replay time spent dead. CameraCut and GetActorMarkerContainerForCamera treat
        /// anything over 5 as long dead.
        /// </summary>
        public float DeathTimer = 0.0f;

        /// <summary>
        /// Index of the last marker handed to the actor; -1 means none has been handed over yet,
        /// and PrepActors resets it to -1.
        /// </summary>
        public int m_CurrentIndex = -1;
    }

    List<ActorMarkerContainer> m_ActorMarkerContainerList = new List<ActorMarkerContainer>();

    /// <summary>
    /// Playback clock in seconds, advanced by Time.fixedDeltaTime on each FixedUpdate that runs
    /// while playing.
    /// </summary>
    double m_Time;
    bool m_Playing;
    bool m_Initialized;
    /// <summary>
    /// The latest end time (timestamp plus duration) of any marker added so far.
    /// </summary>
    float m_FinalTime;
    /// <summary>
    /// How many seconds before m_FinalTime the outro music is posted; StartReplay sets it.
    /// </summary>
    float outroTime;

    ReplayCamera m_Camera = new ReplayCamera();

    [SerializeField] private ReplayTargetCamera m_CameraPrefab;

    private AK.Wwise.Event introMusicEvent;

    private AK.Wwise.Event outroMusicEvent;

    private AK.Wwise.Event m_PauseEvent;
    private AK.Wwise.Event m_ResumeEvent;
    
    public List<PresetCamera> m_PresetCameraList;
    /// <summary>
    /// Hex coordinates of the doors named by ReplayDoor markers, appended in recording order.
    /// </summary>
    public List<HexCoordinates> DoorList = new List<HexCoordinates>();
    /// <summary>
    /// The cached start pose of each door, written back to that door when a replay starts.
    /// </summary>
    public Dictionary<DoorProp, DoorProp.DoorPropCache> DoorStartMap = new Dictionary<DoorProp, DoorProp.DoorPropCache>();
    public List<EffectObject> EnvironmentEffectObjs = new List<EffectObject>();

    /// <summary>
    /// Weapon objects keyed by a string id. StartReplay destroys every value and replaces the map
    /// with an empty one.
    /// </summary>
    public Dictionary<string, GameObject > DroppedWeaponMap = new Dictionary<string, GameObject>();

    /// <summary>
    /// Extra seconds added to the end margin after m_FinalTime before EndReplay is called.
    /// </summary>
    public double ExtraDelay = 0;

    public static ReplayHandler Instance
    {
        get
        {
            if ( instance == null )
            {
                instance = FindObjectOfType<ReplayHandler>();
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        // The pause and resume sound events come from DataLoader global data, which must already
        // be loaded when this Awake runs.
        m_PauseEvent = DataLoader.m_GlobalData.m_ReplayPauseEvent;
        m_ResumeEvent = DataLoader.m_GlobalData.m_ReplayResumeEvent;
    }

    void FixedUpdate()
    {
        // Runs only while playing, so Pause freezes the clock, physics and actor stepping
        // together.
        if ( m_Playing )
        {
            UpdateTime();
        }
    }

    void Update()
    {
    }

    void UpdateTime()
    {
        float delta_time = Time.fixedDeltaTime;

        double prev_time = m_Time;
        m_Time += delta_time;

        // Physics is stepped here with the same delta, which keeps bodies in time with the replay
        // clock.
        Physics.Simulate( Time.fixedDeltaTime );

        foreach ( var effect_obj in EnvironmentEffectObjs )
        {
            effect_obj.Step( delta_time );
        }

        // Stays true only if no container has a marker still waiting; containers with no markers
        // do not count.
        bool is_end = true;

        foreach ( var marker_container in m_ActorMarkerContainerList )
        {
            // The death timer counts up on every step in which the actor reports ReplayDead.
            if ( marker_container.m_Actor.ReplayDead )
            {
                marker_container.DeathTimer += delta_time;
            }

            marker_container.m_Actor.StepReplay( delta_time );

            if ( marker_container.m_CurrentIndex != marker_container.m_ReplayMarkers.Count )
            {
                if ( marker_container.m_ReplayMarkers.Count == 0 ) continue;

                // Fires each marker whose timestamp lies in (prev_time, m_Time], and several can
                // fire in one step. Markers are read in list order, so each list must be in
                // nondecreasing timestamp order. Example: with a 0.02 step, prev_time 1.00 and
                // m_Time 1.02, markers at 1.01 and 1.02 both fire, while one at 1.03 waits for the
                // next step.
                while ( marker_container.m_CurrentIndex + 1 < marker_container.m_ReplayMarkers.Count )
                {
                    is_end = false;

                    double next_time = marker_container.m_ReplayMarkers[marker_container.m_CurrentIndex + 1].m_Timestamp;

                    if ( prev_time < next_time && m_Time >= next_time )
                    {
                        marker_container.m_CurrentIndex++;

                        // The actor is made visible in the replay when its first marker fires.
                        if ( marker_container.m_CurrentIndex == 0 )
                        {
                            marker_container.m_Actor.SetVisibleInReplay( true );
                        }

                        ReplayMarker marker = marker_container.m_ReplayMarkers[marker_container.m_CurrentIndex];
                        marker_container.m_Actor.LoadReplayMarker( marker );
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        m_Camera.ExecuteReplay(delta_time);

        // Posts the outro once, on the step whose window crosses m_FinalTime - outroTime. Example:
        // a final time of 30 with an outroTime of 2 posts it on the step that passes 28.
        if(m_Time - delta_time < m_FinalTime - outroTime && m_Time >= m_FinalTime - outroTime && outroMusicEvent != null)
        {
            outroMusicEvent.Post( this.gameObject );
        }

        // Ends one second plus ExtraDelay after m_FinalTime, and only once no markers remain.
        // Example: a final time of 30 with no extra delay ends on the first step past 31.
        if( is_end && m_Time > m_FinalTime + 1f + ExtraDelay)
        {
			EndReplay();
        }
    }

    public void StartReplay()
    {
		// Restores actor poses and marker cursors before anything below reads them.
		PrepActors();

        // Starting just below zero lets markers stamped at exactly 0 pass the prev_time <
        // timestamp test on the first step.
        m_Time = 0f - 0.0000001f;

        Debug.Log( "Replay started in " + gameObject.scene );

        foreach ( var marker_container in m_ActorMarkerContainerList )
        {
            foreach ( var replay_marker in marker_container.m_ReplayMarkers )
            {
                // Clears the progress each marker kept from any previous playback.
                replay_marker.m_Progress = 0.0f;
            }
        }

        m_Camera.Initialize();

        // Stops music left over from a previous playback before the new events are chosen further
        // down.
        if(introMusicEvent != null)
        {
            introMusicEvent.Stop( this.gameObject );
        }

        if(outroMusicEvent != null)
        {
            outroMusicEvent.Stop( this.gameObject );
        }

        m_Playing = true;
        m_Initialized = true;

        GridRenderer grid_renderer = GridRenderer.Instance;
        CanvasRoot canvas_root = CanvasRoot.Instance;

        canvas_root.SetGameplayScreenActive( false );
        canvas_root.SetReplayScreenActive( true );
        canvas_root.ChessClock.SetEnabled( false );
        grid_renderer.SetAllHexesVisible();
        FogOfWar.Instance.Disable();
        ReplayDisplay.Instance.ShowPauseButton();
        
        CameraHandler.Instance.Reset();

        LevelHandler.Instance.ClearDroppedWeapons();

        TimelineHandler.Instance.InitializeForReplay();
        grid_renderer.InitializeVisibility();

        // Doors

        foreach ( var door_pair in DoorStartMap )
        {
            // Puts each door back at its cached starting pose, so the door markers replay from the
            // state that was recorded.
            door_pair.Key.transform.position = door_pair.Value.Pos;
            door_pair.Key.transform.rotation = door_pair.Value.Rot;
        }

		//Weapons

        if ( DroppedWeaponMap != null )
        {
            foreach ( var weapon_pair in DroppedWeaponMap )
            {
                // Destroys weapon objects left from an earlier playback; the map is then replaced
                // with a new one, not cleared.
                Destroy( weapon_pair.Value );
            }

            DroppedWeaponMap = new Dictionary<string, GameObject>();
        }

        MetagameManager meta = FindObjectOfType<MetagameManager>();
        if (meta != null)
        {
            introMusicEvent = meta.currentMetamapDesign.ReplayStartEvent;
            introMusicEvent.Post( this.gameObject );

            // If the full outro is longer than the whole replay, the short outro is used with a 2
            // second lead; otherwise the lead equals the full outro's length. Example: a final
            // time of 20 and a full outro of 25 give the short outro at 18, while a final time of
            // 60 gives the full outro at 35. When no MetagameManager exists, the previous choice
            // is kept.
            if(meta.currentMetamapDesign.ReplayFullOutroDuration > m_FinalTime)
            {
                outroTime = 2f;
                outroMusicEvent = meta.currentMetamapDesign.ReplayShortOutroEvent;
            }
            else
            {
                outroTime = meta.currentMetamapDesign.ReplayFullOutroDuration;
                outroMusicEvent = meta.currentMetamapDesign.ReplayOutroEvent;
            }
        }

        Camera cam = PlayerActor.Instance.GetCamera();
        // Uses the level's replay profile when one is set, otherwise the global backup profile;
        // the player camera must carry a PostProcessVolume.
        if(LevelHandler.Instance.m_ReplayPostProcessProfile != null)
        {
            cam.GetComponent<PostProcessVolume>().profile = LevelHandler.Instance.m_ReplayPostProcessProfile;
        }
        else
        {
            cam.GetComponent<PostProcessVolume>().profile = DataLoader.m_GlobalData.m_BackupReplayPostprocessProfile;
        }
    }

    public void EndReplay()
    {
        // Clearing m_Initialized turns Pause and Resume into no-ops until the next StartReplay.
        m_Playing = false;
        m_Initialized = false;

        LevelHandler.Instance.OpenLevelCompleteScreen();
        CanvasRoot.Instance.SetReplayScreenActive( false );

        m_Camera.EndReplay();
    }

    public void CameraCut()
    {
        foreach ( var marker_container in m_ActorMarkerContainerList )
        {
            // Moves actors that have been dead for more than 5 seconds far off the level. The x
            // test skips actors that have already been moved.
            if ( marker_container.m_Actor.ReplayDead && marker_container.DeathTimer > 5.0f )
            {
                if ( marker_container.m_Actor.transform.position.x > -10000f )
                {
                    marker_container.m_Actor.transform.position = new Vector3( -10000f, -10000f, -10000f );
                }
            }
        }
    }

    public void Pause()
    {
        // Has no effect outside a started replay.
        if ( !m_Initialized )
            return;
        
        m_Playing = false;
        ReplayDisplay.Instance.ShowResumeButton();
        m_PauseEvent.Post( this.gameObject );
    }

    public void Resume()
    {
        if ( !m_Initialized )
            return;
        
        m_Playing = true;
        ReplayDisplay.Instance.ShowPauseButton();
        m_ResumeEvent.Post( this.gameObject );
    }

    public bool IsPlaying()
    {
        return m_Playing;
    }

    public bool IsInitialized()
    {
        return m_Initialized;
    }

    void PrepActors()
    {
        // Puts every actor back at its registered start pose, or the pose set by FixActorStart,
        // and rewinds its marker cursor and death timer.
        foreach ( var marker_container in m_ActorMarkerContainerList )
        {
            marker_container.m_Actor.InitializeForReplay();
            marker_container.m_Actor.transform.position = marker_container.m_StartPosition;
            marker_container.m_Actor.transform.rotation = marker_container.m_StartRotation;
            marker_container.DeathTimer = 0;
            marker_container.m_CurrentIndex = -1;
        }
    }

    public void RegisterActor( Actor actor )
    {
        // Takes the actor's current pose as its replay start and builds its camera targets once.
        // Registering the same actor twice adds a second container that name lookups never reach.
        ActorMarkerContainer container = new ActorMarkerContainer();
        container.m_Actor = actor;
        container.m_StartPosition = actor.transform.position;
        container.m_StartRotation = actor.transform.rotation;
        container.m_ReplayMarkers = new List<ReplayMarker>();
        container.m_ReplayTargetList = ReplayTargetCamera.GenerateTargetListForActor( actor );

        m_ActorMarkerContainerList.Add( container );
    }

    public void FixActorStart( string name, Vector3 pos, Quaternion rot )
    {
        // An unregistered name makes the lookup return null, so this throws
        // NullReferenceException.
        ActorMarkerContainer container = GetActorMarkerContainerByActorName( name );
        container.m_StartPosition = pos;
        container.m_StartRotation = rot;
    }

    public void AddMarker( ReplayMarker marker )
    {
        // The marker goes to the first registered actor with a matching name; an unknown name logs
        // an error and then throws on the null container.
        ActorMarkerContainer actorMarkerContainer = GetActorMarkerContainerByActorName( marker.m_ActorName );
        actorMarkerContainer.m_ReplayMarkers.Add( marker );

        // Extends the replay's end to this marker's end. Example: a marker at 12.5 that lasts 3
        // sets the end to 15.5 if that is later than the current end.
        if ( marker.m_Timestamp + marker.m_Duration > m_FinalTime )
        {
            m_FinalTime = (float)marker.m_Timestamp + marker.m_Duration;
        }
    }

    public void AddCameraMarker( string actor, string target_actor, HexCoordinates location, HexCoordinates target_location, bool attack_cut_fallback = false )
    {
        // The camera marker is stamped with the current timeline time, the same way actor markers
        // are.
        m_Camera.AddCameraMarker( location, target_location, actor, target_actor, TimelineHandler.Instance.GetTime(), attack_cut_fallback );
    }

    public void RemovePreviousAttackCutFallback()
    {
        m_Camera.RemoveLastFallbackMarker();
    }

    /// <summary>
    /// Cuts short any of the actor's markers still running at the current time, so they end now.
    /// Moves are set to end at the given pose. Markers that have already ended, such as zero-length
    /// ones, are skipped.
    /// </summary>
    public void SetInterrupt( string _actor, Vector3 pos, Quaternion rot )
    {
        List<ReplayMarker> marker_list = GetActorMarkerContainerByActorName( _actor ).m_ReplayMarkers;

        double current_time = TimelineHandler.Instance.GetTime();

        for ( int i = marker_list.Count - 1; i >= 0; i-- )
        {
            ReplayMarker cur = marker_list[i];

            if ( cur.m_Timestamp + cur.m_Duration <= current_time )
            {
                continue;
            }

            // Example: a move stamped at 10 that lasts 4, interrupted at 11.5, keeps 1.5 seconds
            // and ends at pos. m_FinalTime keeps any later end it has already recorded.
            cur.m_Duration = (float)(current_time - cur.m_Timestamp);

            if ( cur is ReplayMove )
            {
                ( cur as ReplayMove ).m_MoveEndPoint = pos;
                ( cur as ReplayMove ).m_RotationEndPoint = rot;
            }
        }
    }

    /// <summary>
    /// A linear search comparing names with ==. It returns the first match, or logs an error and
    /// returns null when none matches.
    /// </summary>
    public ActorMarkerContainer GetActorMarkerContainerByActorName( string name )
    {
        foreach ( ActorMarkerContainer marker in m_ActorMarkerContainerList )
        {
            if ( marker.m_Actor.GetName() == name )
            {
                return marker;
            }
        }

        Debug.LogError( "Actor Marker Container not found for name " + name );

        return null;
    }

    /// <summary>
    /// Works like the name lookup but skips an actor that has been dead for over 5 seconds once
    /// CameraCut has moved it away. It then logs and returns null unless another container has the
    /// same name.
    /// </summary>
    public ActorMarkerContainer GetActorMarkerContainerForCamera( string name )
    {
        foreach ( ActorMarkerContainer marker in m_ActorMarkerContainerList )
        {
            if ( marker.m_Actor.GetName() == name )
            {
                if ( marker.m_Actor.ReplayDead && marker.DeathTimer > 5.0f )
                {
                    if (marker.m_Actor.transform.position.x <= -10000f)
                    {
                        continue;
                    }
                }

                return marker;
            }
        }

        Debug.LogError( "Actor Marker Container not found for name " + name );

        return null;
    }

    /// <summary>
    /// Throws NullReferenceException for a name that is not registered.
    /// </summary>
    public Actor GetActor( string name )
    {
        return GetActorMarkerContainerByActorName( name ).m_Actor;
    }

    private void OnDrawGizmosSelected()
    {
    }
}
