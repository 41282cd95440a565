// Stand-in for UnityEngine.Rendering (engine types): CommandBuffer keeps the commands recorded into it; enums and RenderTargetIdentifier as the game uses them; nothing runs on a GPU.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, ShadowsOnly = 3 }
    public enum CameraEvent { AfterLighting = 7, AfterForwardOpaque = 11 }
    public enum BuiltinRenderTextureType { None = 0, PrepassLight = 8 }

    public struct RenderTargetIdentifier
    {
        readonly BuiltinRenderTextureType m_Type;
        readonly int m_NameID;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; m_NameID = -1; }
        public RenderTargetIdentifier(int nameID) { m_Type = BuiltinRenderTextureType.None; m_NameID = nameID; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) { return new RenderTargetIdentifier(type); }
        public static implicit operator RenderTargetIdentifier(int nameID) { return new RenderTargetIdentifier(nameID); }
    }

    public class CommandBuffer
    {
        /// <summary>Stand-in only: one recorded command, its method name and arguments.</summary>
        public struct Command
        {
            public string name;
            public object[] args;
            public Command(string name, params object[] args) { this.name = name; this.args = args; }
        }

        /// <summary>Stand-in only: the commands recorded since the last Clear, in order.</summary>
        public readonly List<Command> commands = new List<Command>();

        public string name { get; set; }

        public void Clear() { commands.Clear(); }

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format)
        {
            commands.Add(new Command("GetTemporaryRT", nameID, width, height, depthBuffer, filter, format));
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest)
        {
            commands.Add(new Command("Blit", source, dest));
        }

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass)
        {
            commands.Add(new Command("Blit", source, dest, mat, pass));
        }
    }
}
