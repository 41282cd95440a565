/*
 * Drives the replay camera from a time-ordered list of markers. Each marker names an acting and a
 * targeted actor and their hex locations. AddCameraMarker records markers during play. Initialize
 * builds the shared target-group camera and loads marker 0. ExecuteReplay then advances time and
 * switches markers as their start times pass. LoadCamera picks the highest-priority preset camera
 * that sees the marker's hexes and points it at a target group built from the actors. When no
 * camera sees both hexes, GetPresetCamera activates the next marker if it is a fallback marker,
 * which is otherwise skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Cinemachine;
using Cinemachine.Utility;

[Serializable]
public class ReplayCamera
{
    [Serializable]
    private class CameraMarker
    {
        public double m_StartTime;

        public HexCoordinates m_Location;
        public HexCoordinates m_TargetLoc;

        public List<HexCoordinates> m_BestCalculatedPositions;

        public string m_Actor;
        public string m_TargetActor;

        public Vector3 m_CamPosition;

        public bool AttackCutFallbackCam;

        public bool AttackCutFallbackActive;
    }

    /// <summary>
    /// Which actors the target group follows: both, only the attacker, or only the target.
    /// </summary>
    private enum ActorTargetingMode
    {
        Both = 0,
        Attacker = 1,
        Target = 2
    }

    /// <summary>
    /// Kept in insertion order. ExecuteReplay assumes start times do not decrease along the list.
    /// </summary>
    List<CameraMarker> m_ListCameraMarkers = new List<CameraMarker>();

    /// <summary>
    /// Index of the marker currently in effect, and the playback clock compared against marker
    /// start times.
    /// </summary>
    private int m_CameraIndex;

    private ReplayTargetCamera m_ReplayTargetCamera;

    private double m_Time;

    /// <summary>
    /// Makes InitializeCameras run only once, even when Initialize is called for several replays.
    /// </summary>
    private bool m_Initialized;

    /// <summary>
    /// The preset camera now active. LoadCamera compares against it to decide between a cut and a
    /// target-only change.
    /// </summary>
    private PresetCamera m_CurrentPresetCamera;

    /// <summary>
    /// Markers without an actor are rejected with an error. The duplicate check covers only the
    /// last marker: adding (target "B", time 3.0) twice in a row keeps one, but the same pair with
    /// another marker in between keeps both.
    /// </summary>
    public void AddCameraMarker(HexCoordinates location, HexCoordinates target_location, string actor, string target_actor, double start_time, bool attack_fallback)
    {
        if (string.IsNullOrEmpty(actor))
        {
            Debug.LogError("Actor string cannot be empty when adding a camera marker!");
            return;
        }

        // A marker with the same target and start time as the last one is dropped.
        if (m_ListCameraMarkers.Count > 0)
        {
            if (m_ListCameraMarkers[m_ListCameraMarkers.Count - 1].m_TargetActor == target_actor && m_ListCameraMarkers[m_ListCameraMarkers.Count - 1].m_StartTime == start_time)
            {
                return;
            }
        }



        CameraMarker marker = new CameraMarker();
        marker.m_StartTime = start_time;
        marker.m_Actor = actor;
        marker.m_TargetActor = target_actor;
        marker.m_Location = location;
        marker.m_TargetLoc = target_location;
        marker.AttackCutFallbackCam = attack_fallback;

        m_ListCameraMarkers.Add(marker);
    }

    /// <summary>
    /// Drops the last marker only when it is a fallback marker and is not the only marker, so the
    /// first marker is never removed.
    /// </summary>
    public void RemoveLastFallbackMarker()
    {
        if (m_ListCameraMarkers.Count > 1)
        {
            if(m_ListCameraMarkers[m_ListCameraMarkers.Count - 1].AttackCutFallbackCam)
            {
                m_ListCameraMarkers.RemoveAt(m_ListCameraMarkers.Count - 1);
            }
        }
    }

    /// <summary>
    /// Loads the target-camera prefab from Resources once and moves it into ReplayHandler's scene,
    /// so it shares that scene's lifetime. Each call rewinds to marker 0 and loads it, so the
    /// marker list must not be empty.
    /// </summary>
    public void Initialize()
    {
        if (m_ReplayTargetCamera == null)
        {
            GameObject replay_cam;
            replay_cam = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Replay/ReplayTargetCamera", typeof(GameObject)));
            SceneManager.MoveGameObjectToScene(replay_cam, ReplayHandler.Instance.gameObject.scene);
            m_ReplayTargetCamera = replay_cam.GetComponent<ReplayTargetCamera>();
        }

        if (!m_Initialized)
        {
            m_Initialized = true;
            InitializeCameras();
        }

        m_CameraIndex = 0;
        m_Time = 0;

        LoadCamera(0);
    }

    private void InitializeCameras()
    {
    }

    /// <summary>
    /// Places the target group's transform from its targets directly. This way the group is in
    /// position before LoadCamera mutates the camera state in the same frame.
    /// </summary>
    private void UpdateTransform()
    {
        CinemachineTargetGroup targetGroup = m_ReplayTargetCamera.m_TargetGroup;

        if (targetGroup.IsEmpty)
            return;

        // Position
        switch (targetGroup.m_PositionMode)
        {
            case CinemachineTargetGroup.PositionMode.GroupCenter:
                targetGroup.transform.position = targetGroup.BoundingBox.center;
                break;
            case CinemachineTargetGroup.PositionMode.GroupAverage:
                float unused;
                targetGroup.transform.position = CalculateAveragePosition(out unused);
                break;
        }

        // Rotation
        switch (targetGroup.m_RotationMode)
        {
            case CinemachineTargetGroup.RotationMode.Manual:
                break;
            case CinemachineTargetGroup.RotationMode.GroupAverage:
                targetGroup.transform.rotation = CalculateAverageOrientation();
                break;
        }
    }

    /// <summary>
    /// Takes the weighted mean of live targets' positions and skips null targets and weights at or
    /// below epsilon. For example, (0,0,0) with weight 1 and (4,0,0) with weight 3 gives (3,0,0)
    /// and an averageWeight of 2. With no usable target, it returns the group's current position
    /// and a weight of 0.
    /// </summary>
    private Vector3 CalculateAveragePosition(out float averageWeight)
    {
        CinemachineTargetGroup targetGroup = m_ReplayTargetCamera.m_TargetGroup;

        Vector3 pos = Vector3.zero;
        float weight = 0;

        int count = 0;
        for (int i = 0; i < targetGroup.m_Targets.Length; ++i)
        {
            if (targetGroup.m_Targets[i].target != null && targetGroup.m_Targets[i].weight > UnityVectorExtensions.Epsilon)
            {
                ++count;
                weight += targetGroup.m_Targets[i].weight;
                pos += targetGroup.m_Targets[i].target.position * targetGroup.m_Targets[i].weight;
            }
        }
        if (weight > UnityVectorExtensions.Epsilon)
            pos /= weight;
        if (count == 0)
        {
            averageWeight = 0;
            return targetGroup.transform.position;
        }
        averageWeight = weight / count;
        return pos;
    }

    /// <summary>
    /// Sums each target's rotation components scaled by its weight onto identity, then normalizes.
    /// The result is a weighted blend, not a slerp, and it leans toward identity when the weights
    /// are small.
    /// </summary>
    private Quaternion CalculateAverageOrientation()
    {
        CinemachineTargetGroup targetGroup = m_ReplayTargetCamera.m_TargetGroup;

        Quaternion dir = Quaternion.identity;

        for (int i = 0; i < targetGroup.m_Targets.Length; ++i)
        {
            if (targetGroup.m_Targets[i].target != null)
            {
                float w = targetGroup.m_Targets[i].weight;
                Quaternion r = targetGroup.m_Targets[i].target.rotation;
                dir = new Quaternion(dir.x + r.x * w, dir.y + r.y * w, dir.z + r.z * w, dir.w + r.w * w);
            }
        }
        return dir.Normalized();
    }

    /// <summary>
    /// Called with each frame's delta. The index still advances to a fallback marker that stays
    /// inactive, so the previous camera keeps showing until a later marker loads.
    /// </summary>
    public void ExecuteReplay(double delta_time)
    {
        m_Time += delta_time;

        //check if it's time to move on to the next marker
        int new_index = m_CameraIndex + 1;

        if (new_index < m_ListCameraMarkers.Count)
        {
            // Switches once time reaches the next start time, and at most one marker per
            // call, so a large delta skips no marker but lags behind.
            if (m_Time >= m_ListCameraMarkers[new_index].m_StartTime)
            {
                m_CameraIndex = new_index;

                // A fallback marker loads only if GetPresetCamera activated it while the marker
                // before it was loading.
                if (!m_ListCameraMarkers[new_index].AttackCutFallbackCam|| m_ListCameraMarkers[new_index].AttackCutFallbackActive)
                {
                    LoadCamera(m_CameraIndex);
                }
            }
        }
    }

    /// <summary>
    /// Returns with nothing changed when no preset camera fits. A different camera disables the old
    /// one and signals a cut. The same camera on a later marker only retargets the group. Marker 0
    /// always goes through the full setup.
    /// </summary>
    public void LoadCamera(int index)
    {
        ReplayHandler INST = ReplayHandler.Instance;

        CameraMarker index_marker = m_ListCameraMarkers[index];

        ActorTargetingMode target_mode = ActorTargetingMode.Both;
        // Fallback framing of the target alone applies only to fallback markers that were
        // activated.
        PresetCamera new_camera = GetPresetCamera(index_marker.m_Location, index_marker.m_TargetLoc, (index_marker.AttackCutFallbackActive && index_marker.AttackCutFallbackCam), out target_mode);

        if (new_camera == null)
        {
            return;
        }

        ReplayHandler.ActorMarkerContainer actor = null;
        ReplayHandler.ActorMarkerContainer target = null;

        GetActorMarkerContainers(index_marker, target_mode, out actor, out target);

        bool moved_to_new_marker = true;

        if (new_camera != m_CurrentPresetCamera)
        {
            if (m_CurrentPresetCamera != null)
            {
                m_CurrentPresetCamera.gameObject.SetActive(false);
            }

            m_CurrentPresetCamera = new_camera;
            INST.CameraCut();
        }
        else if (index > 0)
        {
            //code for when position doesnt change but target changes
            moved_to_new_marker = false;
        }

        // The target group is rebuilt for every load, including when only the target changes.
        CinemachineTargetGroup group = m_ReplayTargetCamera.SetupTargetGroup(actor, target);

        new_camera.m_VirtualCam.m_LookAt = group.transform;

        new_camera.m_VirtualCam.m_LookAt = group.transform;

        if (moved_to_new_marker)
        {

            // The group is positioned before the camera is enabled, so its first evaluation aims
            // at the actors.
            UpdateTransform();
            new_camera.gameObject.SetActive(true);
            CameraState new_state = new_camera.m_VirtualCam.State;
            CinemachineGroupComposer composer = new_camera.m_VirtualCam.GetCinemachineComponent<CinemachineGroupComposer>();
            CinemachineTrackedDolly dolly = new_camera.m_VirtualCam.GetCinemachineComponent<CinemachineTrackedDolly>();

            bool track_dolly = (dolly) ? true : false;


            // A negative delta time asks Cinemachine to compose without damping, so the new shot
            // snaps onto the group.
            composer.MutateCameraState(ref new_state, -1f);
        }
    }

    public void EndReplay()
    {

    }

    /// <summary>
    /// Normal mode keeps cameras that see both hexes; fallback mode keeps those that see the
    /// target. If none qualify, it activates the next marker when that marker is a fallback one,
    /// switches to attacker-only framing, and gathers cameras seeing loc_a, then loc_b. The highest
    /// Priority wins, and equal priorities keep list order because OrderByDescending is stable.
    /// </summary>
    private PresetCamera GetPresetCamera(HexCoordinates loc_a, HexCoordinates loc_b, bool fallback_mode, out ActorTargetingMode targetingMode)
    {
        List<PresetCamera> list = ReplayHandler.Instance.m_PresetCameraList;
        targetingMode = ActorTargetingMode.Both;

        List<PresetCamera> validOptions = new List<PresetCamera>();

        if (list == null || list.Count == 0)
        {
            Debug.LogError("Replay preset camera list is empty.");
            return null;
        }
        else
        {
            if (fallback_mode == false)
            {
                foreach (PresetCamera camera in list)
                {
                    if (camera.m_VisibleCoordList.Contains(loc_a) && camera.m_VisibleCoordList.Contains(loc_b))
                    {
                        validOptions.Add(camera);
                    }
                }
            }
            else
            {
                foreach (PresetCamera camera in list)
                {
                    if (camera.m_VisibleCoordList.Contains(loc_b))
                    {
                        validOptions.Add(camera);
                        // This mode is kept only if a camera matched. Otherwise the empty-list
                        // branch below replaces it with Attacker.
                        targetingMode = ActorTargetingMode.Target;
                    }
                }
            }
        }

        //momentary solution for missing preset cameras
        if (validOptions.Count == 0)
        {
            // This uses m_CameraIndex as the marker being loaded, which matches how Initialize and
            // ExecuteReplay call LoadCamera.
            if((m_CameraIndex + 1) < m_ListCameraMarkers.Count)
            {
                CameraMarker next_index_marker = m_ListCameraMarkers[m_CameraIndex + 1];

                if(next_index_marker.AttackCutFallbackCam)
                {
                    next_index_marker.AttackCutFallbackActive = true;
                }
            }

            targetingMode = ActorTargetingMode.Attacker;

            foreach (PresetCamera camera in list)
            {
                if (camera.m_VisibleCoordList.Contains(loc_a))
                {
                    validOptions.Add(camera);
                }
            }

            foreach (PresetCamera camera in list)
            {
                if (camera.m_VisibleCoordList.Contains(loc_b))
                {
                    validOptions.Add(camera);
                }
            }
        }

        if(validOptions.Count > 0)
        {
            validOptions = validOptions.OrderByDescending(x => x.Priority).ToList();

            return validOptions[0];
        }
        else
        {
            Debug.LogErrorFormat("Replay preset camera not found for supplied coordinates {0} and/or {1}.", loc_a, loc_b);
        }

        return null;
    }

    /// <summary>
    /// In Both mode, the target is null when the marker has no target actor, so the group follows
    /// the actor alone. Attacker mode puts the actor in both outputs. Target mode puts the target
    /// actor in both, or the actor when there is no target.
    /// </summary>
    private void GetActorMarkerContainers(CameraMarker marker, ActorTargetingMode targetingMode, out ReplayHandler.ActorMarkerContainer actor, out ReplayHandler.ActorMarkerContainer target)
    {
        ReplayHandler INST = ReplayHandler.Instance;

        if (targetingMode == ActorTargetingMode.Both)
        {
            actor = INST.GetActorMarkerContainerForCamera(marker.m_Actor);

            if (string.IsNullOrEmpty(marker.m_TargetActor))
            {
                target = null;
            }
            else
            {
                target = INST.GetActorMarkerContainerForCamera(marker.m_TargetActor);
            }

        }

        //focus on actor only

        else if (targetingMode == ActorTargetingMode.Attacker)
        {
            actor = INST.GetActorMarkerContainerForCamera(marker.m_Actor);
            target = INST.GetActorMarkerContainerForCamera(marker.m_Actor);
        }

        //focus on target only

        else
        {
            if (string.IsNullOrEmpty(marker.m_TargetActor))
            {
                Debug.Log("a 'target only' attacking mode was assigned to a marker with a null target. index:" + m_CameraIndex);

                actor = INST.GetActorMarkerContainerForCamera(marker.m_Actor);
                target = INST.GetActorMarkerContainerForCamera(marker.m_Actor);
            }
            else
            {
                actor = INST.GetActorMarkerContainerForCamera(marker.m_TargetActor);
                target = INST.GetActorMarkerContainerForCamera(marker.m_TargetActor);
            }
        }
    }
}
