/*
 * Serialized per-node data for a metamap design: the node's name, description, position, scene,
 * cutscenes and stat targets. It also lists the modifications a node offers, and links join nodes
 * by index. AvalibleModifications is built lazily from the owning design's defaults plus the
 * node's own additions. Because Design is not serialized, it must be assigned before that property
 * is first read.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

[Serializable]
public class NodeDesignData
{

    [NonSerialized][HideInInspector]
    public MetamapDesignData Design;
    
    public string NodeName;
    public LocalizedString NodeNameTerm;
    
    public string NodeDescription;
    public LocalizedString NodeDescTerm;
    
    public Vector2 NodePosition;
    public SceneField Level;
    public NodeAccessibility Accessibility;
    public List<NodeModification> AdditionalModifications;
    public bool UsesDefaultModifications = true;
    
    public SceneField OpeningCutscene;
    public SceneField ClosingCutscene;
    public VoiceoverLine OpeningVOLine;

    public bool AutomaticallyProceedOnCompletion;

    /// <summary>
    /// A cache built on the first read and never rebuilt, so later changes to the defaults or
    /// additions do not appear in it.
    /// </summary>
    [NonSerialized] private List<NodeModification> avalibleModifications;
    public List<NodeModification> AvalibleModifications
    {
        get
        {
            if (avalibleModifications == null)
            {
                avalibleModifications = new List<NodeModification>();
                // When UsesDefaultModifications is set, the list shares the design's default
                // objects. When it is clear, each default is copied with IsEnabled false. Example:
                // two defaults plus one addition give three entries, and when the flag is clear
                // the first two are disabled copies.
                if (UsesDefaultModifications)
                {
                    avalibleModifications.AddRange(Design.DefualtModifications);
                }
                else
                {
                    foreach (var def in Design.DefualtModifications)
                    {
                        avalibleModifications.Add(def.GetDisabledCopy());
                    }
                }
                avalibleModifications.AddRange(AdditionalModifications);
            }
            return avalibleModifications;
        }
    }
    
    public MetamapDesignData.LevelStatNodeTarget m_LevelStatTarget;

    public Sprite LineProgression;
}

[Serializable]
public class NodeLinkDesignData
{
    /// <summary>
    /// fromIndex and toIndex are positions in the design's Nodes list.
    /// </summary>
    public int fromIndex;
    public int toIndex;
}

[Serializable]
public class NodeModification
{
    /// <summary>
    /// Returns a new object with the same fields and IsEnabled false, leaving the source unchanged.
    /// </summary>
    public NodeModification GetDisabledCopy()
    {
        return new NodeModification
        {
            Name = Name,
            NameTerm = NameTerm,
            Cost = Cost,
            Value = Value,
            Type = Type,
            IsEnabled = false
        };
    }
    
    public string Name;
    public LocalizedString NameTerm;
    public int Cost;
    public int Value;
    public ModificationType Type;
    public bool IsEnabled = true;

    public enum ModificationType
    {
        Null,
        StashWeapon,
        StashHealth,
        Recon,
        ChangeMapVariable
    };
}
