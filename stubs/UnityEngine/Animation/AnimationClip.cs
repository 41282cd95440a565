// Stand-in for UnityEngine.AnimationClip, AvatarMask, RuntimeAnimatorController and AnimatorOverrideController (engine assets): keep lengths and flags; an override controller overrides no clip; sample nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Settable here (read from the curves in the engine) so placeholder and test clips can have a length.</summary>
        public float length { get; set; }
        public bool hasMotionCurves { get; set; }
        public bool hasMotionFloatCurves { get; set; }
        public bool hasRootCurves { get; set; }
    }

    public sealed class AvatarMask : Object { }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public int overridesCount { get { return 0; } }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
        }
    }
}
