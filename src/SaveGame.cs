using UnityEngine;

/// <summary>
/// Serialized save layout. Changing fields affects existing save files, which m_VersionNumber
/// tracks.
/// </summary>
[System.Serializable]
public class SaveGame
{
    //The version save file version number. It starts at 0
    [SerializeField] public int m_VersionNumber;

    //All step-able objects to save
    [SerializeField] public SaveActor[] m_SaveActorList;

    //Step-able environment obj
    [SerializeField] public SaveEffectObject[] m_SaveEffectObjectList;

    //Timed doors to save
    [SerializeField] public SaveTimedDoor[] m_SaveTimedDoorList;

    //List of Timed triggers to save
    [SerializeField] public SaveTimedTrigger[] m_SaveTimedTriggerList;

    //List of Timeline Particles to save
    [SerializeField] public SaveTimelineParticle[] m_SaveTimelineParticleList;

    //All World Dropped Weapons
    [SerializeField] public SaveWeaponPickup[] m_SaveDroppedWeapons;

    //Health Pickups
    [SerializeField] public SaveHealthPickup m_SaveHealthPickup;

    //Weapon Pickups
    [SerializeField] public SaveWeaponPickup m_SaveWeaponPickup;

    //Name of the level
    [SerializeField] public string m_LevelName;

    [SerializeField] public float m_CameraZoom;
    
    [SerializeField] public float m_CameraRotate;
    
    [SerializeField] public SaveHex[] m_SaveHexList;

    [SerializeField] public SaveSpawnValues m_SaveSpawnValues;

    //Cached version of LevelStats
    [SerializeField] public LevelStats m_LevelStats;
}
