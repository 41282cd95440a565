/*
 * Marks a fixed Cinemachine virtual camera for replays. It registers the camera with ReplayHandler
 * along with the hex coordinates it can see and a priority that ReplayCamera uses to choose among
 * cameras. It then disables itself until it is selected.
 */
using Cinemachine;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(CinemachineVirtualCamera))]
public class PresetCamera : MonoBehaviour
{
    public CinemachineVirtualCamera m_VirtualCam;

    [SerializeField]
    public List<HexCoordinates> m_VisibleCoordList;

    public int Priority;

    private void Awake()
    {
        m_VirtualCam = GetComponent<CinemachineVirtualCamera>();
    }

    private void Start()
    {
        // Registration happens in Start, after every Awake, and the object is then switched off,
        // so it must begin active for Start to run.
        ReplayHandler.Instance.m_PresetCameraList.Add(this);
        gameObject.SetActive(false);
    }

    private void Update()
    {

    }
}
