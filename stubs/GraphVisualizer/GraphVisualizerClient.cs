// Stand-in for GraphVisualizerClient of the PlayableGraph Visualizer package: remembers the graphs it is shown; opens no window.
using System.Collections.Generic;
using UnityEngine.Playables;

public class GraphVisualizerClient
{
    static readonly List<PlayableGraph> s_Graphs = new List<PlayableGraph>();

    public static void Show(PlayableGraph graph)
    {
        if (!s_Graphs.Contains(graph)) s_Graphs.Add(graph);
    }
}
