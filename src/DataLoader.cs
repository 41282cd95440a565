/*
 * Gives static access to game data assets loaded from Resources, built on first use of the class.
 * The field initializers load the global and animation assets first. The static constructor then
 * loads every asset under the action, actor and weapon folders into dictionaries keyed by asset
 * name.
 */
using System.Collections.Generic;

public static class DataLoader
{
    /// <summary>
    /// The as cast leaves the field null when the asset is missing or of another type, and nothing
    /// here reports it.
    /// </summary>
    public static GlobalData m_GlobalData = UnityEngine.Resources.Load("Data/Global Data", typeof(GlobalData)) as GlobalData;
    public static AnimationData m_AnimationData = UnityEngine.Resources.Load("Data/AnimationData", typeof(AnimationData)) as AnimationData;

    /// <summary>
    /// Public and mutable, so entries added or replaced by other code are seen by every reader.
    /// </summary>
    public static Dictionary<string, ActionData> m_ActionDataMap = new Dictionary<string, ActionData>();
    const string m_ActionPath = "Data/Action";

    public static Dictionary<string, ActorData> m_ActorDataMap = new Dictionary<string, ActorData>();
    const string m_ActorPath = "Data/Actor";

    public static Dictionary<string, WeaponData> m_WeaponDataMap = new Dictionary<string, WeaponData>();
    const string m_WeaponPath = "Data/Weapon";

    static DataLoader()
    {
        // Populate Action
        UnityEngine.Object[] action_data_objects = UnityEngine.Resources.LoadAll(m_ActionPath, typeof(ActionData));
        foreach (ActionData action_data in action_data_objects)
            m_ActionDataMap[action_data.name] = action_data;

        // Populate Actor
        UnityEngine.Object[] actor_data_objects = UnityEngine.Resources.LoadAll(m_ActorPath, typeof(ActorData));
        foreach (ActorData actor_data in actor_data_objects)
            m_ActorDataMap[actor_data.name] = actor_data;

        // Populate Weapon
        UnityEngine.Object[] weapon_data_objects = UnityEngine.Resources.LoadAll(m_WeaponPath, typeof(WeaponData));
        foreach (WeaponData weapon_data in weapon_data_objects)
            m_WeaponDataMap[weapon_data.name] = weapon_data;
    }
}
