// Stand-in for UnityEngine.RenderTexture, RenderTextureDescriptor and RenderTextureFormat (engine types): keep size, format, the active target and a pool of temporaries; pixels only when something copies them in.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat { Default = 7, DefaultHDR = 9, RFloat = 14, R8 = 16, RGB111110Float = 22, RG16 = 25 }

    public struct RenderTextureDescriptor
    {
        public int width;
        public int height;
        public RenderTextureFormat colorFormat;
        public int depthBufferBits;

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat)
        {
            this.width = width; this.height = height; this.colorFormat = colorFormat; depthBufferBits = 0;
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_FreeTemporaries = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }

        public bool Create() { return true; }

        /// <summary>Frees the contents: pixels are gone until something writes them again.</summary>
        public void Release() { m_Pixels = null; }

        /// <summary>Reuses a released temporary of the same size, depth and format (old contents and all), else makes a new one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            foreach (var rt in s_FreeTemporaries)
            {
                if (rt != null && rt.width == width && rt.height == height && rt.depth == depthBuffer && rt.format == format)
                {
                    s_FreeTemporaries.Remove(rt);
                    return rt;
                }
            }
            var t = new RenderTexture(width, height, depthBuffer, format);
            t.Create();
            return t;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_FreeTemporaries.Contains(temp)) s_FreeTemporaries.Add(temp);
        }
    }
}
