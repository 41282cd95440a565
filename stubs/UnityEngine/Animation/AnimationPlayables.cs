// Stand-in for UnityEngine.Animations playables (engine API): clip, mixer, layer mixer and controller nodes of the plain playable graph, plus the animation output; poses nothing.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        AnimationClipPlayable(PlayableHandle handle) { m_Handle = Playable.Cast<AnimationClipPlayable>(handle); }

        /// <summary>A clip node whose duration is the clip's length.</summary>
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
        {
            var node = new PlayableNode(graph.Data, typeof(AnimationClipPlayable), 0) { clip = clip };
            if (clip != null) node.duration = clip.length;
            return new AnimationClipPlayable(new PlayableHandle(node));
        }

        public PlayableHandle GetHandle() { return m_Handle; }
        public AnimationClip GetAnimationClip() { return m_Handle.Node.clip; }

        public static implicit operator Playable(AnimationClipPlayable playable) { return new Playable(playable.m_Handle); }
        public static explicit operator AnimationClipPlayable(Playable playable) { return new AnimationClipPlayable(playable.GetHandle()); }
    }

    public struct AnimationMixerPlayable : IPlayable, IEquatable<AnimationMixerPlayable>
    {
        readonly PlayableHandle m_Handle;
        AnimationMixerPlayable(PlayableHandle handle) { m_Handle = Playable.Cast<AnimationMixerPlayable>(handle); }

        public static AnimationMixerPlayable Null { get { return default(AnimationMixerPlayable); } }

        /// <summary>normalizeWeights is accepted and ignored: weights are kept as set.</summary>
        public static AnimationMixerPlayable Create(PlayableGraph graph, int inputCount, bool normalizeWeights)
        {
            return new AnimationMixerPlayable(new PlayableHandle(new PlayableNode(graph.Data, typeof(AnimationMixerPlayable), inputCount)));
        }

        public PlayableHandle GetHandle() { return m_Handle; }

        public static implicit operator Playable(AnimationMixerPlayable playable) { return new Playable(playable.m_Handle); }
        public static explicit operator AnimationMixerPlayable(Playable playable) { return new AnimationMixerPlayable(playable.GetHandle()); }

        public bool Equals(AnimationMixerPlayable other) { return m_Handle.Equals(other.m_Handle); }
        public override bool Equals(object obj) { return obj is AnimationMixerPlayable && Equals((AnimationMixerPlayable)obj); }
        public override int GetHashCode() { return m_Handle.GetHashCode(); }
    }

    public struct AnimationLayerMixerPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        AnimationLayerMixerPlayable(PlayableHandle handle) { m_Handle = Playable.Cast<AnimationLayerMixerPlayable>(handle); }

        public static AnimationLayerMixerPlayable Create(PlayableGraph graph, int inputCount)
        {
            return new AnimationLayerMixerPlayable(new PlayableHandle(new PlayableNode(graph.Data, typeof(AnimationLayerMixerPlayable), inputCount)));
        }

        public PlayableHandle GetHandle() { return m_Handle; }

        public bool IsLayerAdditive(uint layerIndex) { return Layer(layerIndex).additive; }
        public void SetLayerAdditive(uint layerIndex, bool value) { Layer(layerIndex).additive = value; }
        public void SetLayerMaskFromAvatarMask(uint layerIndex, AvatarMask mask)
        {
            if (mask == null) throw new ArgumentNullException("mask");
            Layer(layerIndex).mask = mask;
        }

        PlayableNode.Port Layer(uint layerIndex)
        {
            PlayableNode n = m_Handle.Node;
            if (layerIndex >= n.inputs.Count) throw new ArgumentOutOfRangeException("layerIndex", "layerIndex " + layerIndex + " must be smaller than the input count " + n.inputs.Count + ".");
            return n.inputs[(int)layerIndex];
        }

        public static implicit operator Playable(AnimationLayerMixerPlayable playable) { return new Playable(playable.m_Handle); }
        public static explicit operator AnimationLayerMixerPlayable(Playable playable) { return new AnimationLayerMixerPlayable(playable.GetHandle()); }
    }

    public struct AnimatorControllerPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        AnimatorControllerPlayable(PlayableHandle handle) { m_Handle = Playable.Cast<AnimatorControllerPlayable>(handle); }

        public static AnimatorControllerPlayable Create(PlayableGraph graph, RuntimeAnimatorController controller)
        {
            var node = new PlayableNode(graph.Data, typeof(AnimatorControllerPlayable), 0) { controller = controller };
            return new AnimatorControllerPlayable(new PlayableHandle(node));
        }

        public PlayableHandle GetHandle() { return m_Handle; }
    }

    public struct AnimationPlayableOutput : IPlayableOutput
    {
        readonly PlayableOutputHandle m_Handle;
        AnimationPlayableOutput(PlayableOutputHandle handle) { m_Handle = handle; }

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            var data = new OutputData { graph = graph.Data, name = name, type = typeof(AnimationPlayableOutput), target = target };
            graph.Data.outputs.Add(data);
            return new AnimationPlayableOutput(new PlayableOutputHandle(data));
        }

        public PlayableOutputHandle GetHandle() { return m_Handle; }
    }
}
