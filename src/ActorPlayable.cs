/*
 * Drives one actor's animation through a manually evaluated PlayableGraph whose root two-input
 * mixer cross-fades from a previous subtree on input 0 to a current subtree on input 1. The public
 * Update and override methods each build a new subtree: a clip, a clip with an extra layer, or a
 * pose with aim and hand layers. They pass it to AdvanceMainPlayables, which destroys the old
 * previous subtree, shifts current to previous, restarts the blend and records the new subtree for
 * replay. UpdateTime must be called every frame to advance the clock, ramp the blend, evaluate the
 * graph, signal clip completion and ease the aim weights. The save and load methods turn the live
 * playable tree into SavePlayable records and rebuild it, and both replay and state restore go
 * through them.
 */
using System;
using UnityEngine.Playables;
using UnityEngine.Animations;
using UnityEngine;

[Serializable]
    public class ActorPlayable
    {
        #region Members 

        private Animator m_Animator;
        private string m_ActorName;
        private Actor m_Actor;

        /// <summary>
        /// Clip whose length UpdateTime tests to fire CurrentClipPlayedOnce; set by the Update
        /// methods, but not by the replay or load paths.
        /// </summary>
        private AnimationClip m_CurrentClip;
        /// <summary>
        /// Subtree feeding main mixer input 0, the side being faded out; it is destroyed on the
        /// next advance.
        /// </summary>
        private Playable m_PreviousPlayable;
        /// <summary>
        /// Subtree feeding main mixer input 1, the side being faded in.
        /// </summary>
        private Playable m_CurrentPlayable;

        private PlayableGraph m_PlayableGraph;
        private AnimationPlayableOutput m_PlayableOutput;
        /// <summary>
        /// Root mixer feeding the animation output; LoadGraph replaces it with the rebuilt root.
        /// </summary>
        private AnimationMixerPlayable m_MainMixer;
        /// <summary>
        /// Null unless a shoot pose set or a loaded tree flagged as the aim mixer is active; its
        /// validity gates aim easing in UpdateTime and SetAimBlend.
        /// </summary>
        private AnimationMixerPlayable m_GunAimMixer;

        /// <summary>
        /// Seconds accumulated from UpdateTime deltas, kept separately from the graph's own time;
        /// Initialize resets it to zero.
        /// </summary>
        private double m_Time;

        /// <summary>
        /// Blend toward main mixer input 1, kept in 0..1 by UpdateTime.
        /// </summary>
        private float m_Weight;
        /// <summary>
        /// Value of m_Time when the current subtree was connected; UpdateTime measures elapsed clip
        /// time from it.
        /// </summary>
        private double m_TimeAtClipStart;
        /// <summary>
        /// Seconds over which the weight ramps from 0 to 1.
        /// </summary>
        private float m_TransitionDuration;

        public delegate void PlayableVoidDelegate();
        /// <summary>
        /// UpdateTime invokes this without a null check, so it must be assigned before any clip can
        /// reach its end.
        /// </summary>
        public PlayableVoidDelegate CurrentClipPlayedOnce;

        private RigType m_Rigtype;
        private AnimationRetargetingRuntime m_Retargeter;

        /// <summary>
        /// Eased aim blend; x selects the left aim clip and z the right one.
        /// </summary>
        private Vector3 aimCurr;
        /// <summary>
        /// Target that aimCurr is eased toward in UpdateTime.
        /// </summary>
        private Vector3 aimDest;

        #endregion

        #region Constructor and Destructor
        /// <summary>
        /// Builds the graph, its output to the given Animator and a two-input root mixer. The graph
        /// starts playing but only advances when Evaluate is called. The retargeter is stored only
        /// if the Unity object test on it passes.
        /// </summary>
        public ActorPlayable(Animator animator, string actor_name, RigType rig_type, AnimationRetargetingRuntime retarget)
        {
            m_Animator = animator;
            m_PlayableGraph = PlayableGraph.Create(actor_name);
            // Manual mode means only the Evaluate calls in Initialize and UpdateTime move the
            // graph.
            m_PlayableGraph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
            m_ActorName = actor_name;
            m_Rigtype = rig_type;

            //Set up retargeting
            if(retarget)
            {
                m_Retargeter = retarget;
            }

            //Create base playable graph, which has three playables - Current, Previous, and Mixer.    
            m_PlayableOutput = AnimationPlayableOutput.Create(m_PlayableGraph, actor_name + " Animation", m_Animator);
            // Weights are not normalized by the mixer; UpdateWeight always sets 1 - w and w, so
            // they sum to 1 anyway.
            m_MainMixer = AnimationMixerPlayable.Create(m_PlayableGraph, 2, false);
            m_PlayableOutput.SetSourcePlayable(m_MainMixer);
            m_PlayableGraph.Play();

            //Nab Actor for state info
            m_Actor = m_Animator.GetComponent<Actor>();

            GraphVisualizerClient.Show(m_PlayableGraph);
        }

        /// <summary>
        /// Resets the clock, evaluates once so the Animator receives a pose, and clears all aim
        /// state.
        /// </summary>
        public void Initialize()
        {
            m_Time = 0.0;
            m_PlayableGraph.Evaluate();
            aimCurr = Vector3.zero;
            aimDest = Vector3.zero;
            m_GunAimMixer = AnimationMixerPlayable.Null;
        }
        #endregion

        #region Animation Playback Control

        public void UpdateWithSingleClip(string new_clip_name, float transition_duration, string additive_clip = null)
        {
            // A null name or "None" leaves everything unchanged, including the transition
            // duration.
            if (new_clip_name == null || new_clip_name == "None")
            {
                return;
            }

            m_TransitionDuration = transition_duration;

            //Create Clip to replace Current
            bool is_override;
            // The override flag from the data lookup is forwarded to the retargeter, if one
            // exists, before the playable is built.
            AnimationClip new_clip = GetClipFromName(new_clip_name, out is_override);
            if (m_Retargeter)
            {
                m_Retargeter.SetOverride(is_override);
            }
            m_CurrentClip = new_clip;

            //Initial connection only, so previous is current and current is a playable from the new clip
            if (!m_CurrentPlayable.IsValid())
            {
                // On the first call no current exists, so a second playable of the same clip is
                // made. AdvanceMainPlayables then moves it to input 0, and the first fade blends
                // the clip with itself instead of with an empty input.
                m_CurrentPlayable = AnimationClipPlayable.Create(m_PlayableGraph, new_clip);
            }

            AnimationClipPlayable clip_playable = AnimationClipPlayable.Create(m_PlayableGraph, new_clip);
            // The duration is the clip length, and the same length is passed as the replay
            // duration.
            clip_playable.SetDuration(new_clip.length);
            if (string.IsNullOrEmpty(additive_clip) || additive_clip == "None")
            {
                AdvanceMainPlayables(clip_playable, new_clip.length);
            }
            else
            {

                // The cache for the extra clip supplies its avatar mask and whether it overrides
                // instead of adding.
                AnimationCache gun_anim_cache = GetCacheFromName(additive_clip);
                AnimationClipPlayable gun_clip_playable = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(additive_clip));
                // The extra clip's duration is tied to the main clip's length, not its own.
                gun_clip_playable.SetDuration(new_clip.length);
                AnimationLayerMixerPlayable gun_mixer = AnimationLayerMixerPlayable.Create(m_PlayableGraph, 2);

                gun_mixer.ConnectInput(0, clip_playable, 0);
                gun_mixer.ConnectInput(1, gun_clip_playable, 0);
                // Layer 1 is additive unless the cache marks it as an override layer.
                gun_mixer.SetLayerAdditive(1, !gun_anim_cache.m_LayerOverride);
                gun_mixer.SetInputWeight(0, 1.0f);
                gun_mixer.SetInputWeight(1, 1.0f);
                // With propagation off, setting time on this mixer does not push that time into
                // its two clips.
                gun_mixer.SetPropagateSetTime(false);

                // The extra layer starts 1.0 seconds into its clip rather than at 0.
                gun_clip_playable.SetTime(1.0);

                // Without a mask, the extra layer affects the whole body.
                if (gun_anim_cache.m_Mask != null)
                {
                    gun_mixer.SetLayerMaskFromAvatarMask(1, gun_anim_cache.m_Mask);
                }

                AdvanceMainPlayables(gun_mixer, new_clip.length);
            }
            m_Weight = 0.0f;
            UpdateWeight();
            m_TimeAtClipStart = m_Time;
        }

        /// <summary>
        /// Same flow as UpdateWithSingleClip, except no initial current playable is created. On the
        /// very first call, input 0 stays empty during the first fade.
        /// </summary>
        public void UpdateWithLocomotionSet(string clip_name, float transition_duration, string additive_clip)
        {
            if (clip_name == null || clip_name == "None")
            {
                return;
            }

            m_TransitionDuration = transition_duration;

            //Create Clip to replace Current
            bool is_override;
            AnimationClip new_clip = GetClipFromName(clip_name, out is_override);
            if (m_Retargeter)
            {
                m_Retargeter.SetOverride(is_override);
            }
            m_CurrentClip = new_clip;

            //The new current should be connected to the mixer
            AnimationClipPlayable clip_playable = AnimationClipPlayable.Create(m_PlayableGraph, new_clip);
            clip_playable.SetDuration(new_clip.length);
            // A null, empty or "None" additive name plays the clip alone.
            if (string.IsNullOrEmpty(additive_clip) || additive_clip == "None")//No additive
            {
                AdvanceMainPlayables(clip_playable, new_clip.length);
            }
            else
            {
                AnimationCache gun_anim_cache = GetCacheFromName(additive_clip);
                AnimationClipPlayable gun_clip_playable = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(additive_clip));
                gun_clip_playable.SetDuration(new_clip.length);

                AnimationLayerMixerPlayable gun_mixer = AnimationLayerMixerPlayable.Create(m_PlayableGraph, 2);
                gun_mixer.ConnectInput(0, clip_playable, 0);
                gun_mixer.ConnectInput(1, gun_clip_playable, 0);
                gun_mixer.SetLayerAdditive(1, !gun_anim_cache.m_LayerOverride);
                gun_mixer.SetInputWeight(0, 1.0f);
                gun_mixer.SetInputWeight(1, 1.0f);
                gun_mixer.SetPropagateSetTime(false);

                gun_clip_playable.SetTime(1.0);

                if (gun_anim_cache.m_Mask != null)
                {
                    gun_mixer.SetLayerMaskFromAvatarMask(1, gun_anim_cache.m_Mask);
                }

                AdvanceMainPlayables(gun_mixer, new_clip.length);
            }
            
            m_Weight = 0.0f;
            UpdateWeight();
            m_TimeAtClipStart = m_Time;
        }        

        /// <summary>
        /// Builds a layer mixer: layer 0 is the main pose, layer 1 is an additive mixer choosing
        /// the left or right aim clip, and an optional layer 2 is an additive hand pose. The main
        /// pose name is not checked for "None" here.
        /// </summary>
        public void UpdateWithShootAnimSet(string main_pose_name, float transition_duration,
            string aim_add_left, string aim_add_right, Vector3 start_blend, float aim_add_delay, string hand_pos_name)
        {
            m_TransitionDuration = transition_duration;

            //Main Pose
            AnimationClipPlayable pose_playable = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(main_pose_name));
            bool is_override;
            // The pose is looked up again to get the override flag; m_CurrentClip then drives the
            // clip-end test.
            m_CurrentClip = GetClipFromName(main_pose_name, out is_override);
            if (m_Retargeter)
            {
                m_Retargeter.SetOverride(is_override);
            }

            //Aiming
            AnimationClipPlayable add_aim_left = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(aim_add_left));
            AnimationClipPlayable add_aim_right = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(aim_add_right));
            m_GunAimMixer = AnimationMixerPlayable.Create(m_PlayableGraph, 2, false);
            m_GunAimMixer.ConnectInput(0, add_aim_left, 0);
            m_GunAimMixer.ConnectInput(1, add_aim_right, 0);
            m_GunAimMixer.SetPropagateSetTime(false);
            // Both aim clips start 1.0 seconds in, and the mixer's own time is not propagated to
            // them.
            add_aim_left.SetTime(1.0f);//Chill on the clip evaluation
            add_aim_right.SetTime(1.0f);
            // Ceil turns any positive component into full weight; for example, a start_blend of
            // (0.3, 0, 0) gives the left input 1 and the right input 0.
            m_GunAimMixer.SetInputWeight(0, Mathf.Ceil(start_blend.x));
            m_GunAimMixer.SetInputWeight(1, Mathf.Ceil(start_blend.z));
            // Delays the start of the aim mixer by aim_add_delay seconds.
            m_GunAimMixer.SetDelay(aim_add_delay);


            //Gun Output, Additive, great for adding hand positioning mixer node later
            AnimationLayerMixerPlayable main_and_aim_mixer = AnimationLayerMixerPlayable.Create(m_PlayableGraph, 2);
            main_and_aim_mixer.ConnectInput(0, pose_playable, 0);
            main_and_aim_mixer.ConnectInput(1, m_GunAimMixer, 0);
            main_and_aim_mixer.SetLayerAdditive(0u, false);
            main_and_aim_mixer.SetLayerAdditive(1u, true);
            main_and_aim_mixer.SetInputWeight(0, 1);
            // The aim layer strength is the larger component; in the example above it is 0.3, so
            // the aim clip is applied at 30 percent.
            main_and_aim_mixer.SetInputWeight(1, Mathf.Max(start_blend.x, start_blend.z));

            if (!string.IsNullOrEmpty(hand_pos_name) && hand_pos_name != "None")
            {
                AnimationClipPlayable add_hand = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(hand_pos_name));

                //Hand positioning for weapon, added as an additive layer
                main_and_aim_mixer.AddInput(add_hand, 0, 1.0f);
                // AddInput appended the hand clip as input 2, so layer index 2 is the one made
                // additive.
                main_and_aim_mixer.SetLayerAdditive(2u, true);
            }

            // The replay duration is the main pose length; aim state in aimCurr and aimDest is
            // kept from before.
            AdvanceMainPlayables(main_and_aim_mixer, GetClipFromName(main_pose_name).length);
            
        }

        /// <summary>
        /// Ignored when no aim mixer exists; otherwise it sets the target that UpdateTime eases
        /// aimCurr toward.
        /// </summary>
        public void SetAimBlend(Vector3 value)
        {
            if (m_GunAimMixer.IsValid())
            {
                aimDest = value;
            }
        }

        /// <summary>
        /// Skips easing so the next UpdateTime applies the target at once.
        /// </summary>
        public void SnapAimBlend()
        {
            aimCurr = aimDest;
        }

        /// <summary>
        /// Layers a clip over whatever is playing now. A copy of the current subtree is rebuilt
        /// through save and load, restored to the current time, placed on layer 0 with the new clip
        /// on layer 1, and cross-faded in. No additive flag is set, so layer 1 overrides within its
        /// mask.
        /// </summary>
        public void AddMidstreamOverride(string clip)
        {
            if (clip == null || clip == "None")
            {
                return;
            }

            AnimationCache mask_and_layers = GetCacheFromName(clip);
            bool is_override;
            AnimationClip clip_cast = GetClipFromName(clip, out is_override);

            // Time is read before the copy is built, because the rebuilt nodes start from their
            // saved times.
            double current_time = m_CurrentPlayable.GetTime();

            //Replace Current connection at Time
            Playable new_current_copy = LoadPlayable(GetSavePlayable(m_CurrentPlayable), Playable.Null);
            new_current_copy.SetPropagateSetTime(true);
            new_current_copy.SetTime(current_time);
            new_current_copy.SetPropagateSetTime(false);

            //Handle AnimClips for now
            AnimationClipPlayable augment_playable = AnimationClipPlayable.Create(m_PlayableGraph, GetClipFromName(clip));

            //I know this has a lot of recreation, can't copy time when copying nodes, is there a simple fix?
            AnimationLayerMixerPlayable augment_mixer = AnimationLayerMixerPlayable.Create(m_PlayableGraph, 2);
            augment_mixer.ConnectInput(0, new_current_copy, 0);
            augment_mixer.ConnectInput(1, augment_playable, 0);
            augment_mixer.SetInputWeight(0, 1.0f);
            augment_mixer.SetInputWeight(1, 1.0f);
            if(mask_and_layers.m_Mask != null)
            {
                augment_mixer.SetLayerMaskFromAvatarMask(1, mask_and_layers.m_Mask);
            }

            // A replay duration of 0.0 is recorded for overrides.
            AdvanceMainPlayables(augment_mixer, 0.0f);
        }

        /// <summary>
        /// Sets the fade length first, because the single-argument overload keeps whatever duration
        /// was last set.
        /// </summary>
        public void AddMidstreamOverride(string clip, float transition)
        {
            m_TransitionDuration = transition;
            AddMidstreamOverride(clip);
        }

        #endregion

        #region Replay Animation

        /// <summary>
        /// Plays a recorded subtree. The transition argument is ignored and the duration is forced
        /// to 0, so the first positive time step gives full weight. The aim mixer is cleared first
        /// so that LoadMixerPlayable can re-point it if the record holds a flagged aim mixer.
        /// Replay recording is disabled so playback does not record itself.
        /// </summary>
        public void UpdateWithReplayAnimation(SavePlayable sub_graph, float transition)
        {
            m_TransitionDuration = 0.0f;
            m_GunAimMixer = AnimationMixerPlayable.Null;

            AdvanceMainPlayables(LoadPlayable(sub_graph, Playable.Null), 0.0f, false);

            //Next traversal, set GunPose mixer up to poll for values
            if (m_GunAimMixer.IsValid())
            {
                // Propagation is turned on so that setting 1.0 reaches both aim clips.
                m_GunAimMixer.SetPropagateSetTime(true);
                m_GunAimMixer.SetTime(1.0);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// The mixer always holds the old playable on input 0 and the new one on input 1, and
        /// weight is reset to 0, so each call starts a fresh cross-fade from old to new. Any
        /// playable that was on input 0 before is destroyed with its inputs, so the graph does not
        /// grow with each transition.
        /// </summary>
        private void AdvanceMainPlayables(Playable new_current, float replay_duration, bool add_replay = true)
        {
            if (m_PreviousPlayable.IsValid())
            {
                // Frees the subtree that has already been faded out, together with all its inputs.
                m_PlayableGraph.DestroySubgraph(m_PreviousPlayable);
            }

            //Record new previous, then swap in new Playable for prompted animation
            if (m_CurrentPlayable.IsValid())
            {
                m_PreviousPlayable = m_CurrentPlayable;
            }
            else
            {
                // On the first advance there is no current, so input 0 receives a null playable.
                m_PreviousPlayable = Playable.Null;
            }
            
            m_CurrentPlayable = new_current;
            
            // Both inputs are disconnected before reconnecting, because Connect requires a free
            // input port.
            m_MainMixer.DisconnectInput(0);
            m_MainMixer.DisconnectInput(1);

            m_PlayableGraph.Connect(m_PreviousPlayable, 0, m_MainMixer, 0);
            m_PlayableGraph.Connect(m_CurrentPlayable, 0, m_MainMixer, 1);

            //New Previous and New Current need to be Play()'d
            if (m_PreviousPlayable.IsValid())
            {
                m_PreviousPlayable.Play();
            }
            m_CurrentPlayable.Play();

            // Restarting at weight 0 means the new subtree is silent until UpdateTime ramps it up.
            m_Weight = 0.0f;
            UpdateWeight();
            m_TimeAtClipStart = m_Time;

            //Add Animation to Replay
            if(add_replay)
            {
                // Stores a saved copy of the new subtree under the actor's name, so the replay can
                // rebuild it later.
                ReplayAnimation.AddReplayAnimation(m_ActorName, replay_duration, GetSavePlayable(m_CurrentPlayable));
            }            
        }

        /// <summary>
        /// Weight is elapsed clip time over the transition duration, clamped to 0..1; for example,
        /// a 0.25 s transition at 0.1 s elapsed gives 0.4. The graph is then evaluated with the
        /// same delta.
        /// </summary>
        public void UpdateTime(float delta_time)
        {
            //Update Playables
            m_Time += delta_time;
            double clip_time = m_Time - m_TimeAtClipStart;
            m_Weight = (float)(clip_time / m_TransitionDuration);
            m_Weight = Mathf.Clamp01(m_Weight);
            UpdateWeight();
            m_PlayableGraph.Evaluate(delta_time);

            //Test for clip end
            if(clip_time >= m_CurrentClip.length && clip_time - delta_time < m_CurrentClip.length)
            {
                CurrentClipPlayedOnce();
            }

            //Update gun aiming, test for null Playable, reset buttons
            if (m_GunAimMixer.IsValid())
            {
                // The lerp factor is 15 times delta; at 60 fps that is 0.25, closing a quarter of
                // the gap each frame, and at 1/15 s or more it snaps.
                aimCurr = Vector3.Lerp(aimCurr, aimDest, 15.0f * delta_time);
                // Exactly one aim clip gets weight 1; on a tie the right (z) clip wins.
                m_GunAimMixer.SetInputWeight(0, aimCurr.x > aimCurr.z ? 1.0f : 0.0f);
                m_GunAimMixer.SetInputWeight(1, aimCurr.z >= aimCurr.x ? 1.0f : 0.0f);

                // Output 0 of the aim mixer is the layer mixer it feeds, and its aim layer weight
                // tracks the larger component.
                m_GunAimMixer.GetOutput(0).SetInputWeight(1, Mathf.Max(aimCurr.x, aimCurr.z));
            }
        }

        /// <summary>
        /// Drops only the reference and aim values; the aim nodes stay in the graph until their
        /// subtree is destroyed.
        /// </summary>
        public void ResetGunMixer()
        {
            m_GunAimMixer = AnimationMixerPlayable.Null;
            aimCurr = Vector3.zero;
            aimDest = Vector3.zero;
        }

        public bool GunMixerValid()
        {
            return m_GunAimMixer.IsValid();
        }

        private void UpdateWeight()
        {
            // Input 0 fades out while input 1 fades in, so the two weights always sum to 1.
            m_MainMixer.SetInputWeight(0, 1.0f - m_Weight);
            m_MainMixer.SetInputWeight(1, m_Weight);
        }
        #endregion

        #region Clean Up

        /// <summary>
        /// Destroys the graph and every playable in it; no other method may be called afterwards.
        /// </summary>
        public void DeInitialize()
        {
            m_PlayableGraph.Destroy();
        }
        #endregion

        #region Helpers
        private AnimationClip GetClipFromName(string name)
        {
            // Clip lookups go through the shared animation data, keyed by name and this actor's
            // rig type.
            return DataLoader.m_AnimationData.GetClipByName(name, m_Rigtype);
        }

        private AnimationClip GetClipFromName(string name, out bool is_override)
        {
            return DataLoader.m_AnimationData.GetClipByName(name, m_Rigtype, out is_override);
        }

        private AnimationCache GetCacheFromName(string name)
        {
            // Cache lookups, which hold the mask and override flag, are keyed by name only.
            return DataLoader.m_AnimationData.GetCacheByName(name);
        }
        #endregion

        #region Save/Load and Retargeting for Playables.
        
        /// <summary>
        /// Snapshots the timing fields and the whole playable tree from the root mixer down.
        /// </summary>
        public SaveActorPlayable GetSaveActorPlayable()
        {
            SaveActorPlayable save_state = new SaveActorPlayable();
            save_state.m_Time = m_Time;
            save_state.m_Weight = m_Weight;
            save_state.m_TimeAtClipStart = m_TimeAtClipStart;
            save_state.m_TransitionDuration = m_TransitionDuration;

            save_state.m_NodeTree = GetSaveMixerPlayable(m_MainMixer);

            return save_state;
        }

        /// <summary>
        /// Timing is restored before the graph, so the UpdateTime(0) call inside LoadGraph computes
        /// the weight from the restored values.
        /// </summary>
        public void LoadSaveActorPlayable(SaveActorPlayable sap)
        {
            m_Time = sap.m_Time;
            m_Weight = sap.m_Weight;
            m_TimeAtClipStart = sap.m_TimeAtClipStart;
            m_TransitionDuration = sap.m_TransitionDuration;

            LoadGraph(sap.m_NodeTree);
            UpdateWeight();
            UpdateTime(0.0f);
        }

        private void LoadGraph(SavePlayable root)
        {
            // The root record must rebuild to an AnimationMixerPlayable, or the cast that follows
            // throws.
            Playable prev = LoadPlayable(root, Playable.Null);
            // The loaded tree replaces the output source and becomes the main mixer; its current
            // input is the clip the next one cross-fades from.
            m_MainMixer = (AnimationMixerPlayable)prev;
            m_CurrentPlayable = prev.GetInput(1);
            m_PlayableOutput.SetSourcePlayable(prev);
            UpdateWeight();
            UpdateTime(0.0f);
        }

        /// <summary>
        /// Dispatches on the exact record type, so a plain SavePlayable or any other type yields
        /// Playable.Null.
        /// </summary>
        public Playable LoadPlayable(SavePlayable input, Playable parent)
        {
            if(input.GetType() == typeof(SaveAnimClipPlayable))
            {
                return LoadAnimClipPlayable(input as SaveAnimClipPlayable);
            }
            else if(input.GetType() == typeof(SaveMixerPlayable))
            {
                return LoadMixerPlayable(input as SaveMixerPlayable);
            }
            else if(input.GetType() == typeof(SaveLayerMixerPlayable))
            {
                return LoadLayerMixerPlayable(input as SaveLayerMixerPlayable);
            }

            return Playable.Null;
        }

        /// <summary>
        /// Only clip records return a mask, read from the cache by clip name; every other record
        /// returns null.
        /// </summary>
        public Playable LoadPlayable(SavePlayable input, Playable parent, out AvatarMask mask)
        {
            if (input.GetType() == typeof(SaveAnimClipPlayable))
            {
                return LoadAnimClipPlayable(input as SaveAnimClipPlayable, out mask);
            }

            mask = null;
            return LoadPlayable(input, parent);
        }

        /// <summary>
        /// Pushes the record's override flag to the retargeter and restores the clip's saved local
        /// time.
        /// </summary>
        public AnimationClipPlayable LoadAnimClipPlayable(SaveAnimClipPlayable input)
        {
            AnimationClip clip = GetClipFromName(input.m_ClipName);
            AnimationClipPlayable acp = AnimationClipPlayable.Create(m_PlayableGraph, clip);
            if (m_Retargeter)
            {
                m_Retargeter.SetOverride(input.m_IsOverride);
            }
            acp.SetTime(input.m_Time);
            return acp;
        }

        /// <summary>
        /// Unlike the other overload, this one does not touch the retargeter.
        /// </summary>
        public AnimationClipPlayable LoadAnimClipPlayable(SaveAnimClipPlayable input, out AvatarMask mask)
        {
            AnimationClip clip = GetClipFromName(input.m_ClipName);
            AnimationClipPlayable acp = AnimationClipPlayable.Create(m_PlayableGraph, clip);
            acp.SetTime(input.m_Time);
            mask = GetCacheFromName(input.m_ClipName).m_Mask;
            return acp;
        }

        /// <summary>
        /// Rebuilds a mixer with the saved input count, loading children depth-first. Each child's
        /// saved m_OutputWeight becomes that input's weight. A record flagged as the aim mixer
        /// re-points m_GunAimMixer to the new node.
        /// </summary>
        public AnimationMixerPlayable LoadMixerPlayable(SaveMixerPlayable input)
        {            
            AnimationMixerPlayable amp = AnimationMixerPlayable.Create(m_PlayableGraph, input.m_Connections.Length, false);
            amp.SetPropagateSetTime(input.m_PropogateTime);
            amp.SetTime(input.m_Time);

            //Create Input Playables, Connect them, set Input Weights
            for(int i = 0; i < input.m_Connections.Length; i++)
            {
                SavePlayable input_prototype = input.m_Connections[i];
                Playable pl = LoadPlayable(input_prototype, amp);
                amp.ConnectInput(i, pl, 0);
                amp.SetInputWeight(i, input_prototype.m_OutputWeight);
            }

            if (input.GunAimMixer)
            {
                m_GunAimMixer = amp;
            }

            return amp;
        }

        /// <summary>
        /// Like LoadMixerPlayable, but it also restores each layer's additive flag. Masks are only
        /// applied to layers whose child is a clip, looked up again by clip name.
        /// </summary>
        public AnimationLayerMixerPlayable LoadLayerMixerPlayable(SaveLayerMixerPlayable input)
        {
            AnimationLayerMixerPlayable almp = AnimationLayerMixerPlayable.Create(m_PlayableGraph, input.m_Connections.Length);
            almp.SetPropagateSetTime(input.m_PropogateTime);
            almp.SetTime(input.m_Time);

            //Create Input Playables, Connect them, set Input Weights
            for (int i = 0; i < input.m_Connections.Length; i++)
            {
                SavePlayable input_prototype = input.m_Connections[i];
                AvatarMask mask = null;
                Playable pl = LoadPlayable(input_prototype, almp, out mask);
                almp.ConnectInput(i, pl, 0);
                almp.SetInputWeight(i, input_prototype.m_OutputWeight);
                almp.SetLayerAdditive((uint)i, input.m_LayerAdditive[i]);
                if (mask != null)
                {
                    almp.SetLayerMaskFromAvatarMask((uint)i, mask);
                }
            }

            return almp;
        }

        /// <summary>
        /// Playables of any other type produce a bare SavePlayable, which LoadPlayable rebuilds as
        /// Playable.Null.
        /// </summary>
        public SavePlayable GetSavePlayable(Playable to_save)
        {
            SavePlayable sp = new SavePlayable();
            if(to_save.IsPlayableOfType<AnimationClipPlayable>())
            {
                return GetSaveAnimClipPlayable((AnimationClipPlayable)to_save);
            }
            else if(to_save.IsPlayableOfType<AnimationMixerPlayable>())
            {
                return GetSaveMixerPlayable((AnimationMixerPlayable)to_save);
            }
            else if (to_save.IsPlayableOfType<AnimationLayerMixerPlayable>())
            {
                return GetSaveLayerMixerPlayable((AnimationLayerMixerPlayable)to_save);
            }
            return sp;
        }

        public SaveAnimClipPlayable GetSaveAnimClipPlayable(AnimationClipPlayable acp)
        {
            SaveAnimClipPlayable sacp = new SaveAnimClipPlayable();
            bool is_override;
            // The clip is stored by reverse name lookup, so only clips known to the animation data
            // round-trip.
            sacp.m_ClipName = DataLoader.m_AnimationData.GetNameByClip(acp.GetAnimationClip(), out is_override);
            sacp.m_IsOverride = is_override;
            sacp.m_Time = acp.GetTime();
            return sacp;
        }

        public SaveMixerPlayable GetSaveMixerPlayable(AnimationMixerPlayable input_mixer)
        {
            SaveMixerPlayable smp = new SaveMixerPlayable();
            smp.m_Connections = new SavePlayable[input_mixer.GetInputCount()];
            smp.m_PropogateTime = input_mixer.GetPropagateSetTime();
            smp.m_Time = input_mixer.GetTime();

            // Handle equality marks the live aim mixer, so loading the record restores
            // m_GunAimMixer.
            if(m_GunAimMixer.Equals(input_mixer))
            {
                smp.GunAimMixer = true;
            }

            //For each input:
            for (int i = 0; i < input_mixer.GetInputCount(); i++)
            {

                Playable in_play = input_mixer.GetInput(i);
                SavePlayable curr_play_node = GetSavePlayable(in_play);
                // Each input's weight is stored on the child record, which is where the load
                // methods read it back.
                curr_play_node.m_OutputWeight = input_mixer.GetInputWeight(i);
                smp.m_Connections[i] = curr_play_node;
            }

            return smp;
        }
                
        /// <summary>
        /// Saves the same data as GetSaveMixerPlayable plus per-layer additive flags. Masks are not
        /// saved; they are reloaded from the cache by clip name.
        /// </summary>
        public SaveLayerMixerPlayable GetSaveLayerMixerPlayable(AnimationLayerMixerPlayable input_mixer)
        {
            SaveLayerMixerPlayable smp = new SaveLayerMixerPlayable();
            smp.m_Connections = new SavePlayable[input_mixer.GetInputCount()];
            smp.m_LayerAdditive = new bool[input_mixer.GetInputCount()];
            smp.m_PropogateTime = input_mixer.GetPropagateSetTime();
            smp.m_Time = input_mixer.GetTime();

            //For each input:
            for (int i = 0; i < input_mixer.GetInputCount(); i++)
            {

                Playable in_play = input_mixer.GetInput(i);
                SavePlayable curr_play_node = GetSavePlayable(in_play);
                curr_play_node.m_OutputWeight = input_mixer.GetInputWeight(i);
                smp.m_Connections[i] = curr_play_node;
                smp.m_LayerAdditive[i] = input_mixer.IsLayerAdditive((uint)i);
            }

            return smp;
        }
        #endregion
    }
