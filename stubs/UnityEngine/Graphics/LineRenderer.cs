// Stand-in for UnityEngine.LineRenderer (engine component): keeps its world-space positions and colours; draws nothing.
namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set
            {
                var a = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(m_Positions, a, Mathf.Min(a.Length, m_Positions.Length));
                m_Positions = a;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            var a = (Vector3[])m_Positions.Clone();
            a[index] = position;
            m_Positions = a;
        }

        /// <summary>Sets the first positionCount entries (the count does not change).</summary>
        public void SetPositions(Vector3[] positions)
        {
            var a = (Vector3[])m_Positions.Clone();
            System.Array.Copy(positions, a, Mathf.Min(a.Length, positions.Length));
            m_Positions = a;
        }

        /// <summary>Positions are in world space, so the box is taken straight from them.</summary>
        internal override bool TryGetWorldBounds(out Bounds b)
        {
            b = m_Positions.Length > 0 ? Enclose(m_Positions) : default(Bounds);
            return m_Positions.Length > 0;
        }
    }
}
