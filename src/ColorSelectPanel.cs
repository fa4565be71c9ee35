/*
 * Together with the RGBA value fields, the hue strip and the shading square form a color picker.
 * Dragging the strip picks a hue and passes it to the parent's SetMaxColor, which tints the square
 * and reads back the color under the square's marker. Dragging the square moves the marker and
 * calls the parent's OnPointColor. Either way the picked color goes to the preview image, the four
 * fields and the stored callback. Typing in a field rebuilds the hue from the RGB values and puts
 * the marker back at the top-right corner. SetData records the starting color, which Cancel sends
 * back.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Vertical hue strip: the pointer height, from 0 at the bottom to 1 at the top, picks a hue that
/// is sent to the parent.
/// </summary>
public class ColorBar : RTBase, IPointerDownHandler, IDragHandler
{
    public ColorSelectPanel m_parent;

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 local = RT.InverseTransformPoint(eventData.position);
        // Adding half the height and dividing by it gives 0 at the bottom edge and 1 at the top
        // only when the rect's pivot sits at its vertical center.
        local += new Vector2(0, RT.rect.height / 2);
        local /= RT.rect.height;
        UsePoint(local.y);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 local = RT.InverseTransformPoint(eventData.position);
        local += new Vector2(0, RT.rect.height / 2);
        local /= RT.rect.height;
        UsePoint(local.y);
    }

    /// <summary>
    /// Splits 0..1 into six equal parts and blends between neighbouring pure hues in each. For
    /// example, p = 0.25 falls in the second part at (0.25 - 1/6) / (1/6) = 0.5, so the result is
    /// halfway from yellow to green, (0.5, 1, 0, 1).
    /// </summary>
    void UsePoint(float p)
    {
        Color color = Color.white;
        // Clamping keeps a drag past either end of the strip on red instead of extrapolating.
        if (p < 0)
            p = 0;
        else if (p > 1)
            p = 1;

        Color c1 = new Color(1, 0, 0, 1);
        Color c2 = new Color(1, 1, 0, 1);
        Color c3 = new Color(0, 1, 0, 1);
        Color c4 = new Color(0, 1, 1, 1);
        Color c5 = new Color(0, 0, 1, 1);
        Color c6 = new Color(1, 0, 1, 1);
        Color c7 = new Color(1, 0, 0, 1);

        float len = 1f / 6;
        if (p < len)
        {
            color = c1 + (c2 - c1) * (p / len);
        }
        else if (p < len * 2)
        {
            color = c2 + (c3 - c2) * ((p - len) / len);
        }
        else if (p < len * 3)
        {
            color = c3 + (c4 - c3) * ((p - len * 2) / len);
        }
        else if (p < len * 4)
        {
            color = c4 + (c5 - c4) * ((p - len * 3) / len);
        }
        else if (p < len * 5)
        {
            color = c5 + (c6 - c5) * ((p - len * 4) / len);
        }
        else
        {
            // The last part runs up to and including p = 1, which is red again.
            color = c6 + (c7 - c6) * ((p - len * 5) / len);
        }

        if(m_parent != null)
            m_parent.SetMaxColor(color);
    }
}

public class ColorPanel : RTBase, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public ColorSelectPanel m_parent;
    public Image m_image;
    /// <summary>
    /// Marker image moved to show the picked spot.
    /// </summary>
    public RectTransform m_point;

    /// <summary>
    /// Marker position in 0..1 on both axes; (1, 1) is the top-right corner, where the square shows
    /// its pure hue.
    /// </summary>
    public Vector2 m_pointPos = Vector2.one;

    public void SetMaxColor(Color c)
    {
        m_image.color = c;
    }

    public void SetPointPos(Vector2 p)
    {
        // Clamping makes a pointer outside the square stick to its nearest edge.
        p.x = Mathf.Clamp(p.x, 0, 1);
        p.y = Mathf.Clamp(p.y, 0, 1);
        m_point.anchoredPosition = new Vector2(RT.rect.width * p.x, RT.rect.height * p.y);
        m_pointPos = p;
    }

    /// <summary>
    /// Blends two ways. Along y, the left column goes from black to white and the right column goes
    /// from black to the hue. Along x, the result goes from the left value to the right one. With a
    /// red hue, (1, 1) gives red, (0, 0.5) gives grey (0.5, 0.5, 0.5) and (0.5, 1) gives (1, 0.5,
    /// 0.5).
    /// </summary>
    public Color GetPointColor()
    {
        Color c1 = new Color(0, 0, 0, 1);
        Color c2 = new Color(1, 1, 1, 1);
        Color c3 = new Color(0, 0, 0, 1);

        Color c4 = m_image.color;

        Color c5 = c1 + (c2 - c1) * m_pointPos.y;
        Color c6 = c3 + (c4 - c3) * m_pointPos.y;

        Color result = c5 + (c6 - c5) * m_pointPos.x;
        return result;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 local = RT.InverseTransformPoint(eventData.position);
        // Same mapping as the strip but on both axes, so the bottom-left is (0, 0) and the
        // top-right is (1, 1) when the pivot is centered.
        local += new Vector2(RT.rect.width / 2, RT.rect.height / 2);

        local.x /= RT.rect.width;
        local.y /= RT.rect.height;

        SetPointPos(local);

        if(m_parent != null)
            m_parent.OnPointColor();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Vector2 local = RT.InverseTransformPoint(eventData.position);
        local += new Vector2(RT.rect.width / 2, RT.rect.height / 2);

        local.x /= RT.rect.width;
        local.y /= RT.rect.height;

        SetPointPos(local);

        if (m_parent != null)
            m_parent.OnPointColor();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Vector2 local = RT.InverseTransformPoint(eventData.position);
        local += new Vector2(RT.rect.width / 2, RT.rect.height / 2);

        local.x /= RT.rect.width;
        local.y /= RT.rect.height;

        SetPointPos(local);

        if (m_parent != null)
            m_parent.OnPointColor();
    }
}

/// <summary>
/// Ties the strip, the square, the value fields and the preview image together, and reports every
/// change to m_func.
/// </summary>
public class ColorSelectPanel : MonoBehaviour
{
    public ColorPanel m_colorPanel;
    public ColorBar m_colorBar;
    public ex_value_item v_r;
    public ex_value_item v_g;
    public ex_value_item v_b;
    public ex_value_item v_a;
    public Image m_showImage;
    /// <summary>
    /// Receives each picked color; SetData replaces it.
    /// </summary>
    Action<Color> m_func;

    /// <summary>
    /// Color given to the last SetData call; Cancel replays it through the callback.
    /// </summary>
    Color m_oldColor;

    void Awake()
    {
        // Shared handler for all four fields. It makes the typed RGB the square's hue and moves
        // the marker to (1, 1), so the square's color equals the typed color. The callback gets
        // the typed alpha too.
        Action ac = () =>
        {
            Color c = new Color(v_r.GetFlotData() / 255f, v_g.GetFlotData() / 255f, v_b.GetFlotData() / 255f, 1);
            m_colorPanel.SetMaxColor(c);
            m_colorPanel.SetPointPos(Vector2.one);
            m_showImage.color = c;
            if (m_func != null)
            {
                m_func(new Color(v_r.GetFlotData() / 255f, v_g.GetFlotData() / 255f, v_b.GetFlotData() / 255f, v_a.GetFlotData() / 255f));
            }
        };
        v_r.changed = ac;
        v_g.changed = ac;
        v_b.changed = ac;
        v_a.changed = ac;

        SetData(Color.red);
    }

    public void SetMaxColor(Color c)
    {
        m_colorPanel.SetMaxColor(c);
        Color cc = m_colorPanel.GetPointColor();
        m_showImage.color = cc;
        // Casting to int truncates, so 0.5 becomes 127.
        v_r.SetData((int)(cc.r * 255), false);
        v_g.SetData((int)(cc.g * 255), false);
        v_b.SetData((int)(cc.b * 255), false);
        v_a.SetData((int)(cc.a * 255), false);
        if (m_func != null)
        {
            m_func(cc);
        }
    }

    /// <summary>
    /// The old callback is dropped first and the new one stored only after SetMaxColor runs, so
    /// setting up the panel calls neither.
    /// </summary>
    public void SetData(Color c, Action<Color> func = null)
    {
        m_func = null;
        SetMaxColor(c);
        // SetMaxColor read the color under the marker's old position; the marker now returns to
        // the corner that shows the hue.
        m_colorPanel.SetPointPos(Vector2.one);
        m_func = func;

        // These writes replace the preview and field values that SetMaxColor took from the old
        // marker spot, so they show c itself.
        m_showImage.color = c;
        v_r.SetData((int)(c.r * 255), false);
        v_g.SetData((int)(c.g * 255), false);
        v_b.SetData((int)(c.b * 255), false);
        v_a.SetData((int)(c.a * 255), false);

        m_oldColor = c;
    }

    public void OnPointColor()
    {
        Color cc = m_colorPanel.GetPointColor();
        m_showImage.color = cc;
        v_r.SetData((int)(cc.r * 255), false);
        v_g.SetData((int)(cc.g * 255), false);
        v_b.SetData((int)(cc.b * 255), false);
        v_a.SetData((int)(cc.a * 255), false);

        if (m_func != null)
        {
            m_func(cc);
        }
    }

    public void OnOkClicked()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the color from SetData back through the callback so the caller can undo live changes;
    /// OK only hides the panel.
    /// </summary>
    public void OnCancelClicked()
    {
        if(m_func != null)
        {
            m_func(m_oldColor);
        }
        gameObject.SetActive(false);
    }
}
