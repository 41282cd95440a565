// Stand-in for UnityEngine.Playables (engine API): a plain in-memory graph of nodes with inputs, weights, times and play state; Evaluate advances times; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Only GameTime and Manual exist in this stub, with Unity's numeric values; Unity's
    /// DirectorUpdateMode also has DSPClock and UnscaledGameTime.
    /// </summary>
    public enum DirectorUpdateMode { GameTime = 1, Manual = 3 }
    public enum PlayState { Paused = 0, Playing = 1 }

    /// <summary>One node of a graph. The public structs only hold a reference to one.</summary>
    internal sealed class PlayableNode
    {
        internal sealed class Port
        {
            internal PlayableNode source;
            internal float weight;
            internal bool additive;      // layer mixers only
            internal AvatarMask mask;    // layer mixers only
        }

        internal GraphData graph;
        internal Type type;
        internal readonly List<Port> inputs = new List<Port>();
        internal PlayableNode output;    // the node this one feeds (one output port)
        internal double time, duration = double.MaxValue, delay, waited;
        internal PlayState state = PlayState.Playing;
        internal bool propagateSetTime;
        internal bool destroyed;
        internal AnimationClip clip;
        internal RuntimeAnimatorController controller;

        internal bool Alive { get { return !destroyed && graph != null && !graph.destroyed; } }

        internal PlayableNode(GraphData graph, Type type, int inputCount)
        {
            this.graph = graph; this.type = type;
            SetInputCount(inputCount);
            graph.nodes.Add(this);
        }

        internal void SetInputCount(int count)
        {
            while (inputs.Count < count) inputs.Add(new Port());
        }

        internal Port Input(int index)
        {
            if (index < 0 || index >= inputs.Count) throw new ArgumentOutOfRangeException("index", "Input index " + index + " is out of range (input count " + inputs.Count + ").");
            return inputs[index];
        }

        internal void SetTime(double value)
        {
            time = value;
            if (propagateSetTime) foreach (var p in inputs) if (p.source != null) p.source.SetTime(value);
        }

        /// <summary>Advances this node and, once each, the nodes that feed it.</summary>
        internal void Advance(double dt, HashSet<PlayableNode> seen)
        {
            if (!seen.Add(this)) return;
            if (state == PlayState.Playing)
            {
                double step = dt;
                if (waited < delay) { waited += dt; step = Math.Max(0.0, waited - delay); }
                time += step;
            }
            foreach (var p in inputs) if (p.source != null) p.source.Advance(dt, seen);
        }
    }

    internal sealed class GraphData
    {
        internal string name;
        internal bool destroyed, playing;
        internal DirectorUpdateMode updateMode = DirectorUpdateMode.GameTime;
        internal readonly List<PlayableNode> nodes = new List<PlayableNode>();
        internal readonly List<OutputData> outputs = new List<OutputData>();
    }

    internal sealed class OutputData
    {
        internal GraphData graph;
        internal string name;
        internal Type type;
        internal Object target;
        internal PlayableNode source;
    }

    public struct PlayableHandle : IEquatable<PlayableHandle>
    {
        internal PlayableNode m_Node;
        internal PlayableHandle(PlayableNode node) { m_Node = node; }

        public bool Equals(PlayableHandle other) { return ReferenceEquals(m_Node, other.m_Node); }
        public override bool Equals(object obj) { return obj is PlayableHandle && Equals((PlayableHandle)obj); }
        public override int GetHashCode() { return m_Node == null ? 0 : m_Node.GetHashCode(); }

        internal bool IsValid() { return m_Node != null && m_Node.Alive; }

        internal PlayableNode Node
        {
            get
            {
                if (!IsValid()) throw new InvalidOperationException("This Playable is invalid. It has either been destroyed or was never created.");
                return m_Node;
            }
        }
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct PlayableOutputHandle
    {
        internal OutputData m_Output;
        internal PlayableOutputHandle(OutputData output) { m_Output = output; }

        internal OutputData Output
        {
            get
            {
                if (m_Output == null || m_Output.graph.destroyed) throw new InvalidOperationException("This PlayableOutput is invalid.");
                return m_Output;
            }
        }
    }

    public interface IPlayableOutput
    {
        PlayableOutputHandle GetHandle();
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        readonly PlayableHandle m_Handle;
        internal Playable(PlayableHandle handle) { m_Handle = handle; }
        internal Playable(PlayableNode node) { m_Handle = new PlayableHandle(node); }

        public static Playable Null { get { return default(Playable); } }

        public PlayableHandle GetHandle() { return m_Handle; }

        /// <summary>True when the node was made by T.Create (a Playable of another kind, or Null, is not of type T).</summary>
        public bool IsPlayableOfType<T>() where T : struct, IPlayable
        {
            return m_Handle.IsValid() && m_Handle.m_Node.type == typeof(T);
        }

        public bool Equals(Playable other) { return m_Handle.Equals(other.m_Handle); }
        public override bool Equals(object obj) { return obj is Playable && Equals((Playable)obj); }
        public override int GetHashCode() { return m_Handle.GetHashCode(); }

        /// <summary>Checks that a handle is null or of kind T, for the typed structs' casts.</summary>
        internal static PlayableHandle Cast<T>(PlayableHandle handle)
        {
            if (handle.IsValid() && handle.m_Node.type != typeof(T))
                throw new InvalidCastException("Can't set handle: the playable is not an " + typeof(T).Name);
            return handle;
        }
    }

    public struct PlayableGraph
    {
        readonly GraphData m_Data;
        PlayableGraph(GraphData data) { m_Data = data; }

        internal GraphData Data
        {
            get
            {
                if (m_Data == null || m_Data.destroyed) throw new InvalidOperationException("This PlayableGraph is invalid. It has either been destroyed or was never created.");
                return m_Data;
            }
        }

        public static PlayableGraph Create() { return Create(null); }
        public static PlayableGraph Create(string name) { return new PlayableGraph(new GraphData { name = name }); }

        /// <summary>
        /// The mode is only stored here and nothing reads it, whereas in Unity it chooses the clock
        /// that drives a playing graph, and Manual leaves updates to Evaluate.
        /// </summary>
        public void SetTimeUpdateMode(DirectorUpdateMode value) { Data.updateMode = value; }

        public bool IsValid() { return m_Data != null && !m_Data.destroyed; }

        /// <summary>Only marks the graph playing: times move when Evaluate(deltaTime) is called.</summary>
        public void Play() { Data.playing = true; }

        public void Destroy()
        {
            foreach (var n in Data.nodes) n.destroyed = true;
            m_Data.destroyed = true;
            m_Data.playing = false;
        }

        public int GetPlayableCount() { return Data.nodes.Count; }

        /// <summary>Destroys the playable and everything that feeds it, and frees the input it fed.</summary>
        public void DestroySubgraph<U>(U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().Node;
            if (node.output != null) node.output.inputs.Find(p => p.source == node).source = null;
            node.output = null;
            DestroyNode(node);
        }

        static void DestroyNode(PlayableNode node)
        {
            node.destroyed = true;
            node.graph.nodes.Remove(node);
            foreach (var p in node.inputs) if (p.source != null) DestroyNode(p.source);
        }

        public void Evaluate() { Evaluate(0f); }

        /// <summary>Advances, once each, every playing node reachable from an output by deltaTime (after its delay).</summary>
        public void Evaluate(float deltaTime)
        {
            var seen = new HashSet<PlayableNode>();
            foreach (var o in Data.outputs)
                if (o.source != null && o.source.Alive) o.source.Advance(deltaTime, seen);
        }

        /// <summary>Connects source's output to destination's input port (added if needed). Fails when the port or the source's output is already in use. A Null source leaves the port empty.</summary>
        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            PlayableNode dst = destination.GetHandle().Node;
            if (dst.graph != Data) throw new ArgumentException("Cannot connect playables of another graph.");
            // Nodes here have one output, so sourceOutputPort is ignored, while Unity playables
            // can have several outputs (SetOutputCount) and the port picks one of them.
            return ConnectNodes(source.GetHandle(), dst, destinationInputPort);
        }

        internal static bool ConnectNodes(PlayableHandle source, PlayableNode dst, int destinationInputPort)
        {
            dst.SetInputCount(destinationInputPort + 1);
            var port = dst.inputs[destinationInputPort];
            if (port.source != null) return false;
            if (!source.IsValid()) return true;
            PlayableNode src = source.m_Node;
            if (src.graph != dst.graph) throw new ArgumentException("Cannot connect playables from different graphs.");
            if (src.output != null) return false;
            port.source = src;
            src.output = dst;
            return true;
        }
    }

    public static class PlayableExtensions
    {
        public static bool IsValid<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().IsValid(); }
        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().Node.inputs.Count; }

        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            return new Playable(playable.GetHandle().Node.Input(inputPort).source);
        }

        public static Playable GetOutput<U>(this U playable, int outputPort) where U : struct, IPlayable
        {
            PlayableNode n = playable.GetHandle().Node;
            // Any output port but 0 throws in this stub, since each node has one output; in Unity
            // the port can index any of a playable's several outputs.
            if (outputPort != 0) throw new ArgumentOutOfRangeException("outputPort");
            return new Playable(n.output);
        }

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable { return playable.GetHandle().Node.Input(inputIndex).weight; }
        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable { playable.GetHandle().Node.Input(inputIndex).weight = weight; }

        public static bool ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            // sourceOutputIndex is ignored here for the same single-output reason, unlike Unity.
            return PlayableGraph.ConnectNodes(sourcePlayable.GetHandle(), playable.GetHandle().Node, inputIndex);
        }

        /// <summary>Adds one input port, connects the source to it and weights it; returns the new port index.</summary>
        public static int AddInput<U, V>(this U playable, V sourcePlayable, int sourceOutputIndex, float weight)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            PlayableNode n = playable.GetHandle().Node;
            int index = n.inputs.Count;
            n.SetInputCount(index + 1);
            playable.ConnectInput(index, sourcePlayable, sourceOutputIndex);
            n.inputs[index].weight = weight;
            return index;
        }

        public static void DisconnectInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var port = playable.GetHandle().Node.Input(inputPort);
            if (port.source != null) port.source.output = null;
            port.source = null;
        }

        public static double GetTime<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().Node.time; }
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable { playable.GetHandle().Node.SetTime(value); }
        public static bool GetPropagateSetTime<U>(this U playable) where U : struct, IPlayable { return playable.GetHandle().Node.propagateSetTime; }
        public static void SetPropagateSetTime<U>(this U playable, bool value) where U : struct, IPlayable { playable.GetHandle().Node.propagateSetTime = value; }
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { playable.GetHandle().Node.duration = value; }

        /// <summary>The node stays at its time for this long (of evaluated time) before it advances.</summary>
        public static void SetDelay<U>(this U playable, double delay) where U : struct, IPlayable
        {
            PlayableNode n = playable.GetHandle().Node;
            n.delay = delay;
            n.waited = 0;
        }

        public static void Play<U>(this U playable) where U : struct, IPlayable { playable.GetHandle().Node.state = PlayState.Playing; }
    }

    public static class PlayableOutputExtensions
    {
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            PlayableHandle h = value.GetHandle();
            output.GetHandle().Output.source = h.IsValid() ? h.m_Node : null;
        }

        public static Playable GetSourcePlayable<U>(this U output) where U : struct, IPlayableOutput
        {
            return new Playable(output.GetHandle().Output.source);
        }
    }
}
