// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Keeps its points, widths and colours; draws nothing.</summary>
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        /// <summary>Number of points (layouts may set it; the engine's default is 2).</summary>
        public int vertexCount { get { return m_Positions.Length; } set { SetVertexCount(value); } }

        public void SetVertexCount(int count)
        {
            var n = new Vector3[System.Math.Max(0, count)];
            System.Array.Copy(m_Positions, n, System.Math.Min(n.Length, m_Positions.Length));
            m_Positions = n;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            var n = (Vector3[])m_Positions.Clone();   // copies share the array after Instantiate
            n[index] = position;
            m_Positions = n;
        }

        public Vector3 GetPosition(int index) => m_Positions[index];
    }
}
