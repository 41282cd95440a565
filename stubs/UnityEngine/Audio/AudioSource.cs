// Stand-in for UnityEngine.AudioSource and AudioClip (engine types): keep every clip played; mix no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Stand-in only: every clip started by PlayOneShot, in order.</summary>
        public List<AudioClip> playedClips { get; private set; } = new List<AudioClip>();

        /// <summary>A copy made by Instantiate has played nothing.</summary>
        internal override void ResetForCopy(GameObject owner)
        {
            base.ResetForCopy(owner);
            playedClips = new List<AudioClip>();
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            playedClips.Add(clip);
        }
    }
}
