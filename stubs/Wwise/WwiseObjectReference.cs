// Stand-in for Wwise's object reference assets (WwiseObjectReference and kinds, WwiseObjectType): a name and its short id; no Wwise project behind them.
using UnityEngine;

public enum WwiseObjectType
{
    None,
    AcousticTexture,
    AuxBus,
    Event,
    GameParameter,
    Soundbank,
    State,
    StateGroup,
    Switch,
    SwitchGroup,
    Trigger
}

public abstract class WwiseObjectReference : ScriptableObject
{
    [SerializeField] private string objectName;
    [SerializeField] private uint id;

    /// <summary>The Wwise object's name. Stand-in only: settable; setting it sets Id to the name's short id.</summary>
    public string ObjectName
    {
        get { return objectName; }
        set { objectName = value; id = string.IsNullOrEmpty(value) ? 0 : AkUtilities.ShortIDGenerator.Compute(value); }
    }

    /// <summary>The stored id, or the short id of the name when none is stored.</summary>
    public uint Id
    {
        get
        {
            uint v = id != 0 || string.IsNullOrEmpty(objectName) ? id : AkUtilities.ShortIDGenerator.Compute(objectName);
            AkSoundEngine.RememberName(v, objectName);
            return v;
        }
    }

    public virtual string DisplayName { get { return ObjectName; } }
}

/// <summary>A value (state, switch) that belongs to a group reference.</summary>
public abstract class WwiseGroupValueObjectReference : WwiseObjectReference
{
    [SerializeField] private WwiseObjectReference groupObjectReference;

    public WwiseObjectReference GroupObjectReference { get { return groupObjectReference; } set { groupObjectReference = value; } }

    public override string DisplayName
    {
        get { return groupObjectReference != null ? groupObjectReference.ObjectName + " / " + ObjectName : ObjectName; }
    }
}

public class WwiseEventReference : WwiseObjectReference { }
public class WwiseBankReference : WwiseObjectReference { }
public class WwiseAcousticTextureReference : WwiseObjectReference { }
public class WwiseAuxBusReference : WwiseObjectReference { }
public class WwiseRtpcReference : WwiseObjectReference { }
public class WwiseTriggerReference : WwiseObjectReference { }
public class WwiseStateGroupReference : WwiseObjectReference { }
public class WwiseSwitchGroupReference : WwiseObjectReference { }
public class WwiseStateReference : WwiseGroupValueObjectReference { }
public class WwiseSwitchReference : WwiseGroupValueObjectReference { }
