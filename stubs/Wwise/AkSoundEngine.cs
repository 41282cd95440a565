// Stand-in for the Wwise sound engine API (AkSoundEngine and its enums): mixes no sound; keeps what is posted and set so a caller can read it back.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_NotImplemented = 0,
    AK_Success = 1,
    AK_Fail = 2
}

public enum AkQueryRTPCValue
{
    RTPCValue_Default = 0,
    RTPCValue_Global = 1,
    RTPCValue_GameObject = 2
}

public enum AkCurveInterpolation
{
    AkCurveInterpolation_Linear = 4
}

public enum AkActionOnEventType
{
    AkActionOnEventType_Stop = 0
}

public static class AkSoundEngine
{
    /// <summary>Stand-in only: one posted event or trigger.</summary>
    public class Record
    {
        public uint Id;                 // event or trigger id
        public string Name;             // known name of the id, or null
        public GameObject GameObject;
        public uint PlayingId;          // posted events only
    }

    /// <summary>Stand-in only: events posted, in order.</summary>
    public static readonly List<Record> PostedEvents = new List<Record>();
    /// <summary>Stand-in only: triggers posted, in order.</summary>
    public static readonly List<Record> PostedTriggers = new List<Record>();
    /// <summary>Stand-in only: global RTPC values by id.</summary>
    public static readonly Dictionary<uint, float> GlobalRTPCValues = new Dictionary<uint, float>();
    /// <summary>Stand-in only: RTPC values set on one game object, by (id, object).</summary>
    public static readonly Dictionary<(uint, GameObject), float> GameObjectRTPCValues = new Dictionary<(uint, GameObject), float>();
    /// <summary>Stand-in only: current state id per state group id.</summary>
    public static readonly Dictionary<uint, uint> States = new Dictionary<uint, uint>();
    /// <summary>Stand-in only: current switch id per (game object, switch group id).</summary>
    public static readonly Dictionary<(GameObject, uint), uint> Switches = new Dictionary<(GameObject, uint), uint>();

    static readonly Dictionary<uint, string> s_Names = new Dictionary<uint, string>();
    static uint s_NextPlayingId = 1;

    /// <summary>Stand-in only: clears every record and value.</summary>
    public static void ResetStandIn()
    {
        PostedEvents.Clear(); PostedTriggers.Clear();
        GlobalRTPCValues.Clear(); GameObjectRTPCValues.Clear(); States.Clear(); Switches.Clear();
        s_NextPlayingId = 1;
    }

    /// <summary>Stand-in only: the name last seen for an id (from a string call or a Wwise object reference), or null.</summary>
    public static string NameOf(uint id)
    {
        string name;
        return s_Names.TryGetValue(id, out name) ? name : null;
    }

    internal static void RememberName(uint id, string name)
    {
        if (id != 0 && !string.IsNullOrEmpty(name)) s_Names[id] = name;
    }

    /// <summary>Wwise short id of a name: the 32-bit FNV-1 hash of the lower-cased name.</summary>
    public static uint GetIDFromString(string in_pszString)
    {
        uint id = AkUtilities.ShortIDGenerator.Compute(in_pszString);
        RememberName(id, in_pszString);
        return id;
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        return PostEvent(GetIDFromString(in_pszEventName), in_gameObjectID);
    }

    /// <summary>Returns a new playing id; 0 (invalid) for event id 0, which is not recorded.</summary>
    public static uint PostEvent(uint in_eventID, GameObject in_gameObjectID)
    {
        if (in_eventID == 0) return 0;
        var r = new Record { Id = in_eventID, Name = NameOf(in_eventID), GameObject = in_gameObjectID, PlayingId = s_NextPlayingId++ };
        PostedEvents.Add(r);
        return r.PlayingId;
    }

    public static AKRESULT ExecuteActionOnEvent(uint in_eventID, AkActionOnEventType in_ActionType, GameObject in_gameObjectID, int in_uTransitionDuration, AkCurveInterpolation in_eFadeCurve)
    {
        if (in_eventID == 0) return AKRESULT.AK_Fail;
        return AKRESULT.AK_Success;
    }

    /// <summary>A null game object posts the trigger globally.</summary>
    public static AKRESULT PostTrigger(uint in_TriggerID, GameObject in_gameObjectID)
    {
        if (in_TriggerID == 0) return AKRESULT.AK_Fail;
        PostedTriggers.Add(new Record { Id = in_TriggerID, Name = NameOf(in_TriggerID), GameObject = in_gameObjectID });
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetRTPCValue(string in_pszRtpcName, float in_value)
    {
        return SetRTPCValue(GetIDFromString(in_pszRtpcName), in_value);
    }

    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value)
    {
        return SetRTPCValue(in_rtpcID, in_value, null);
    }

    /// <summary>A null (or destroyed) game object sets the global value.</summary>
    public static AKRESULT SetRTPCValue(uint in_rtpcID, float in_value, GameObject in_gameObjectID)
    {
        if (in_rtpcID == 0) return AKRESULT.AK_Fail;
        if (in_gameObjectID == null) GlobalRTPCValues[in_rtpcID] = in_value;
        else GameObjectRTPCValues[(in_rtpcID, in_gameObjectID)] = in_value;
        return AKRESULT.AK_Success;
    }

    /// <summary>
    /// Asked for the game object scope, answers the object's own value, else the global one, else the
    /// default 0; io_rValueType is set to the scope that answered.
    /// </summary>
    public static AKRESULT GetRTPCValue(uint in_rtpcID, GameObject in_gameObjectID, uint in_playingID, out float out_rValue, ref int io_rValueType)
    {
        out_rValue = 0f;
        if (in_rtpcID == 0) return AKRESULT.AK_Fail;
        if (io_rValueType == (int)AkQueryRTPCValue.RTPCValue_GameObject && in_gameObjectID != null
            && GameObjectRTPCValues.TryGetValue((in_rtpcID, in_gameObjectID), out out_rValue))
            return AKRESULT.AK_Success;
        if (GlobalRTPCValues.TryGetValue(in_rtpcID, out out_rValue))
        {
            io_rValueType = (int)AkQueryRTPCValue.RTPCValue_Global;
            return AKRESULT.AK_Success;
        }
        out_rValue = 0f;
        io_rValueType = (int)AkQueryRTPCValue.RTPCValue_Default;
        return AKRESULT.AK_Success;
    }

    public static AKRESULT SetState(uint in_stateGroup, uint in_state)
    {
        if (in_stateGroup == 0) return AKRESULT.AK_Fail;
        States[in_stateGroup] = in_state;
        return AKRESULT.AK_Success;
    }

    /// <summary>Switches belong to a game object; a null one fails.</summary>
    public static AKRESULT SetSwitch(uint in_switchGroup, uint in_switchState, GameObject in_gameObjectID)
    {
        if (in_switchGroup == 0 || in_gameObjectID == null) return AKRESULT.AK_Fail;
        Switches[(in_gameObjectID, in_switchGroup)] = in_switchState;
        return AKRESULT.AK_Success;
    }
}
