// Stand-in of the game engine (UnityEngine) for running the scripts without the engine.
namespace UnityEngine
{
    /// <summary>Screen-space element placed by its transform's position (0..1 of the screen) plus pixel offsets.</summary>
    public class GUIElement : Behaviour
    {
        /// <summary>Rectangle on the screen in pixels, bottom-left origin.</summary>
        public virtual Rect GetScreenRect() => new Rect(0f, 0f, 0f, 0f);

        public bool HitTest(Vector3 screenPosition) => GetScreenRect().Contains(screenPosition);
    }

    public class GUITexture : GUIElement
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;

        /// <summary>x = position.x*Screen.width + pixelInset.x (same for y); size = localScale*screen + inset size.</summary>
        public override Rect GetScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y,
                s.x * Screen.width + pixelInset.width, s.y * Screen.height + pixelInset.height);
        }
    }

    public class GUIText : GUIElement
    {
        public string text = "";
        public Vector2 pixelOffset;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public int fontSize;
        public float lineSpacing = 1f;

        /// <summary>Estimated text box: each character fontSize*0.5 wide (a tab four), lines fontSize*1.2 high (fontSize 0 is 16).</summary>
        public override Rect GetScreenRect()
        {
            float fs = fontSize > 0 ? fontSize : 16f;
            int longest = 0, lines = 0;
            foreach (string line in (text ?? "").Split('\n'))
            {
                int n = 0;
                foreach (char c in line) n += c == '\t' ? 4 : 1;
                if (n > longest) longest = n;
                lines++;
            }
            float w = longest * fs * 0.5f, h = lines * fs * 1.2f * lineSpacing;
            Vector3 p = transform.position;
            float x = p.x * Screen.width + pixelOffset.x, y = p.y * Screen.height + pixelOffset.y;
            int col = (int)anchor % 3, row = (int)anchor / 3;   // row 0 upper, 1 middle, 2 lower
            float left = x - w * 0.5f * col;
            float bottom = row == 0 ? y - h : row == 1 ? y - h * 0.5f : y;
            return new Rect(left, bottom, w, h);
        }
    }
}
