// Stand-in for Rewired's ReInput and Player (Rewired input package): actions are pressed only when a test or the host says so
// (Player.SetButton / SetAxis); a press or release counts as "down"/"up" until the end of the next frame. Map enabling is kept, not applied.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> m_Players = new Dictionary<int, Player>();

            /// <summary>Any id gives a player; the same id always gives the same player.</summary>
            public Player GetPlayer(int playerId)
            {
                if (!m_Players.TryGetValue(playerId, out Player player)) m_Players[playerId] = player = new Player(playerId);
                return player;
            }

            internal void Clear() { m_Players.Clear(); }
        }

        private static readonly PlayerHelper s_Players = new PlayerHelper();

        public static PlayerHelper players { get { return s_Players; } }

        /// <summary>Stand-in only: forgets every player, with its pressed actions, axes, controllers and maps.</summary>
        public static void Reset() { s_Players.Clear(); }
    }

    public class Player
    {
        private sealed class ActionState
        {
            public bool pressed;
            public int changeFrame = -1;
            public float axis;
        }

        public sealed class ControllerHelper
        {
            public sealed class MapHelper
            {
                private readonly Dictionary<int, bool> m_Categories = new Dictionary<int, bool>();
                private bool m_AllEnabled = true;

                public void SetMapsEnabled(bool state, int categoryId) { m_Categories[categoryId] = state; }

                public void SetAllMapsEnabled(bool state)
                {
                    m_Categories.Clear();
                    m_AllEnabled = state;
                }
            }

            private readonly MapHelper m_Maps = new MapHelper();
            private readonly Mouse m_Mouse = new Mouse();
            private readonly Keyboard m_Keyboard = new Keyboard();
            private readonly List<Joystick> m_Joysticks = new List<Joystick>();

            public MapHelper maps { get { return m_Maps; } }
            public Mouse Mouse { get { return m_Mouse; } }
            public Keyboard Keyboard { get { return m_Keyboard; } }
            /// <summary>Empty unless a test adds a Joystick to it.</summary>
            public IList<Joystick> Joysticks { get { return m_Joysticks; } }
        }

        private readonly Dictionary<string, ActionState> m_Actions = new Dictionary<string, ActionState>();
        private readonly ControllerHelper m_Controllers = new ControllerHelper();

        internal Player(int id) { this.id = id; }

        public int id { get; }

        public ControllerHelper controllers { get { return m_Controllers; } }

        private ActionState Find(string actionName)
        {
            m_Actions.TryGetValue(actionName ?? string.Empty, out ActionState state);
            return state;
        }

        /// <summary>A change counts from the moment it is made until the end of the next frame (EngineLoop.Step).</summary>
        private static bool ThisFrame(ActionState s) { return Time.frameCount == s.changeFrame || Time.frameCount == s.changeFrame + 1; }

        public bool GetButton(string actionName) { ActionState s = Find(actionName); return s != null && s.pressed; }
        public bool GetButtonDown(string actionName) { ActionState s = Find(actionName); return s != null && s.pressed && ThisFrame(s); }
        public float GetAxis(string actionName) { ActionState s = Find(actionName); return s != null ? s.axis : 0f; }

        public bool GetAnyButtonDown()
        {
            foreach (ActionState s in m_Actions.Values)
                if (s.pressed && ThisFrame(s)) return true;
            return false;
        }

        /// <summary>Stand-in only: presses or releases an action; the change shows as down/up at once and through the next frame.</summary>
        public void SetButton(string actionName, bool pressed)
        {
            if (!m_Actions.TryGetValue(actionName, out ActionState s)) m_Actions[actionName] = s = new ActionState();
            if (s.pressed == pressed) return;
            s.pressed = pressed;
            s.changeFrame = Time.frameCount;
        }

        /// <summary>Stand-in only: sets an axis action's value (0 when never set).</summary>
        public void SetAxis(string actionName, float value)
        {
            if (!m_Actions.TryGetValue(actionName, out ActionState s)) m_Actions[actionName] = s = new ActionState();
            s.axis = value;
        }
    }
}
