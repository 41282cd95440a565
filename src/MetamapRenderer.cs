/*
 * Builds the metamap UI from the manager's current design. It creates one node control per design
 * node as a child of this transform, then applies runtime node state by index. BuildMetaMap must
 * run before ApplyState or ApplyNodeStateData, because those index into MapNodes, which is filled
 * in design order. HideNodes, OnClickBackground and SuitItemClicked share SelectedNode to track
 * the node whose context menu is open. ShowTutorialScreen shows each of the two tutorials at most
 * once, as recorded by the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MetamapRenderer : MonoBehaviour
{
    public MetamapDesignData currentMetamapDesign;

    public Image MapBackgound;
    public Image ProgressionLineImage;
    public MetamapNodeControl MapNodePrefab;
    public MetamapLinkControl MapLinkPrefab;
    public GameObject BackgroundClickCapture;
    public GameObject MapTutorial;
    public GameObject PlanningTutorial;
    public static string MapTutString = "tutorialmap";
    public static string PlanningTutString = "tutorialplanning";

    public MetagameManager Manager { get; set; }
    private MetamapNodeControl SelectedNode;

    private List<MetamapNodeControl> MapNodes;
    private List<MetamapLinkControl> MapLinks;

    /// <summary>
    /// Destroys every child of this transform, not only node controls. Unity defers Destroy to the
    /// end of the frame, so childCount stays valid while the loop runs.
    /// </summary>
    public void ClearMap()
    {
        for (int i = 0, end = transform.childCount; i < end; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        MapNodes?.Clear();
        MapLinks?.Clear();
    }

    /// <summary>
    /// Nodes are created in the design's order, and index i is passed to each one. MapNodes[i]
    /// therefore matches design node i and GameData.Nodes[i].
    /// </summary>
    public void BuildMetaMap(MetagameManager manager)
    {
        Manager = manager;
        currentMetamapDesign = manager.currentMetamapDesign;

        ClearMap();

        if (MapNodes == null)
        {
            MapNodes = new List<MetamapNodeControl>();
        }

        if (MapLinks == null)
        {
            MapLinks = new List<MetamapLinkControl>();
        }

        MapBackgound.sprite = currentMetamapDesign.MapImage;

        for (int i = 0; i < currentMetamapDesign.Nodes.Count; i++)
        {
            NodeDesignData dependency = currentMetamapDesign.Nodes[i];
            MetamapNodeControl node = Instantiate(MapNodePrefab, transform, false);

            MapNodes.Add(node);
            
            node.GetComponent<RectTransform>().anchoredPosition = dependency.NodePosition;
            node.Manager = manager;
            node.ApplyDesign(dependency, i);

        }

        // The progression line takes its sprite from the first possible next node. The bounds
        // check skips this step when that index is past the last design node.
        if (manager.GameData.PossibleNextNodes[0] < currentMetamapDesign.Nodes.Count)
        {
            ProgressionLineImage.sprite = currentMetamapDesign.Nodes[manager.GameData.PossibleNextNodes[0]].LineProgression;
        }
    }

    /// <summary>
    /// Assumes GameData.Nodes has at least as many entries as the design has nodes.
    /// </summary>
    public void ApplyState()
    {
        for (int i = 0; i < currentMetamapDesign.Nodes.Count; i++)
        {
            ApplyNodeStateData(i, Manager.GameData.Nodes[i]);
        }
    }

    public void ApplyNodeStateData(int nodeIndex, NodeData data)
    {
        MapNodes[nodeIndex].ApplyRuntimeData(data, Manager.GameData);
    }

    /// <summary>
    /// Returns the horizontal span of the node positions. Example: x values -100, 50 and 300 give
    /// (400, 0).
    /// </summary>
    private Vector2 MeasureMap(MetamapDesignData design)
    {
        float floatMin = float.MaxValue;
        float floatMax = float.MinValue;
        
        foreach (NodeDesignData data in design.Nodes)
        {
            floatMin = Mathf.Min(floatMin, data.NodePosition.x);
            floatMax = Mathf.Max(floatMax, data.NodePosition.x);
        }

        return new Vector2(floatMax - floatMin, 0);
    }

    public void HideMetamap()
    {
        gameObject.SetActive(false);
    }
    
    public void ShowMetamap()
    {
        gameObject.SetActive(true);
    }

    public void ShowNodes()
    {
        foreach (MetamapNodeControl node in MapNodes)
        {
            node.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the background click catcher and hides every node except the selected one. A
    /// background click undoes this.
    /// </summary>
    public void HideNodes(MetamapNodeControl exclusion)
    {
        SelectedNode = exclusion;
        BackgroundClickCapture.SetActive(true);
        
        foreach (MetamapNodeControl node in MapNodes)
        {
            if (node == exclusion) continue;
            node.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Expects SelectedNode to be set by HideNodes beforehand. It closes that node's menu and
    /// tooltip, then shows all nodes again.
    /// </summary>
    public void OnClickBackground()
    {
        BackgroundClickCapture.SetActive(false);
        SelectedNode.HideContextMenu();
        SelectedNode.HideTooltip();
        SelectedNode = null;
        ShowNodes();
    }

    public void SuitItemClicked()
    {
        if (SelectedNode)
        {
            OnClickBackground();
        }
    }
    
    public void OnClickTutorialContinue()
    {
        MapTutorial.SetActive(false);
        PlanningTutorial.SetActive(false);
    }

    /// <summary>
    /// A keyword that matches neither tutorial is ignored and not marked as seen. A matching one is
    /// marked seen even when its screen object is not assigned.
    /// </summary>
    public void ShowTutorialScreen(string keyword)
    {
        Debug.Log(keyword);
        
        // don't show the same tutorial twice
        if (Manager.IsTutorialSeen(keyword))
        {
            return;
        }
        
        if (keyword == MapTutString)
        {
            if (MapTutorial)
            {
                MapTutorial.SetActive(true);
            }

            Manager.SetTutorialSeen(keyword);
        }
        else if (keyword == PlanningTutString)
        {
            if (PlanningTutorial)
            {
                PlanningTutorial.SetActive(true);
            }

            Manager.SetTutorialSeen(keyword);
        }
    }
}
