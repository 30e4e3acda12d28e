/*
 * Base for one board on a sliding menu: it places itself in the menu's vertical stack, derives its
 * height from its scales and board mesh, and fills an optional icon and translated text.
 * Initialize must run first, since it caches the transform and parent menu that the other methods
 * use; the touch methods here decline every touch.
 */
using UnityEngine;

public class MenuBoard : MonoBehaviour
{
    private GameObject text;
    protected GameObject icon;

    protected GameObject boardGO;
    protected Menu parentMenu;
    private Transform transform;

    /// <summary>
    /// Centres the board half its height below y, then advances y by that height; z matches the
    /// left pole.
    /// </summary>
    public virtual void DoLayout(int index, ref float y)
    {
        Vector3 localPosition = transform.localPosition;
        float height = GetHeight();
        transform.localPosition = new Vector3(
               localPosition.x,
               -(y + 0.5f * height),
               parentMenu.leftPoleTransform.localPosition.z);
        y += height;
    }

    /// <summary>
    /// Example: an own Y scale of 1, a board Y scale of 0.5 and a mesh height of 2 give 1.0.
    /// </summary>
    public virtual float GetHeight()
    {
        var scale = transform.localScale;
        var boardScale = boardGO.transform.localScale;
        var boardSize = boardGO.GetComponent<MeshFilter>().sharedMesh.bounds.size;

        return scale.y * boardScale.y * boardSize.y;
    }

    public virtual void Initialize(Menu parentMenu, GameObject iconPrefab, string textId)
    {
        this.parentMenu = parentMenu;
        transform = base.transform;

        if (iconPrefab)
        {
            icon = Instantiate(iconPrefab, transform.position, transform.rotation) as GameObject;
            icon.transform.parent = transform;
            // Without an icon, the text is moved to x = 0.
            icon.transform.localPosition = new Vector3(0.4750319f, 0f, 0.02090986f);
        }


        if (textId != null)
        {
            Transform textTransform = transform.Find("Text");

            if (iconPrefab == null)
            {
                textTransform.localPosition = new Vector3(0, textTransform.localPosition.y, textTransform.localPosition.z);
            }

            string text = TranslationManager.Instance.GetText(textId);
            textTransform.GetComponent<TextMesh>().text = text;
            // Four or more lines get the smallest scale, two or three the middle one, and a single
            // line keeps the prefab's scale; German shrinks the result by a further 10%.
            int lineCount = text.Split(new char[] { '\n' }).Length;
            float scale = textTransform.localScale.x;
            if (lineCount >= 4)
            {
                scale = 0.01636021f;
            }
            else if (lineCount > 1)
            {
                scale = 0.01936021f;
            }
            if (Application.systemLanguage == SystemLanguage.German)
            {
                scale *= 0.9f;
            }
            textTransform.localScale = scale * Vector3.one;
        }
    }

    public virtual bool ProcessTouchBegan(int fingerId, Vector3 hitPosition, GameObject touchedObject)
    {
        return false;
    }

    public virtual void ProcessTouchEnded(int fingerId)
    {
    }

    public virtual bool ProcessTouchMoved(int fingerId, Vector3 hitPosition, GameObject touchedObject)
    {
        return false;
    }

    /// <summary>
    /// Shows the text as given, without translation; only multi-line text is rescaled, so a single
    /// line keeps its current scale.
    /// </summary>
    public void SetText(string text)
    {
        Transform textTransform = transform.Find("Text");
        textTransform.GetComponent<TextMesh>().text = text;
        if (text.IndexOf("\n") != -1)
        {
            textTransform.localScale = 0.01936021f * Vector3.one;
        }
    }
}
