// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimatorControllerParameter (engine types): keeps parameter values and controller; plays no state machine, so there is no clip info.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; }
        public float weight { get; }
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
    }

    public class Animator : Behaviour
    {
        // Parameters appear when first set; values are bool (also triggers) or float.
        Dictionary<string, object> m_Params = new Dictionary<string, object>();

        /// <summary>A copy made by Instantiate starts with no parameter values.</summary>
        internal override void ResetForCopy(GameObject owner)
        {
            base.ResetForCopy(owner);
            m_Params = new Dictionary<string, object>();
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var name in m_Params.Keys) list.Add(new AnimatorControllerParameter { name = name });
                return list.ToArray();
            }
        }

        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
        public float GetFloat(string name) { object v; return m_Params.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

        /// <summary>A trigger stays set; no state machine consumes it here.</summary>
        public void SetTrigger(string name) { m_Params[name] = true; }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
    }
}
