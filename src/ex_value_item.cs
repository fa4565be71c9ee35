/*
 * Keeps a slider and a text field showing the same number within [min, max], as integers or
 * decimals depending on isInt, and raises changed when the user edits either one. The counter
 * userSetSlider is raised around every write made by this code, so change handlers fired by those
 * writes return early instead of echoing values back and forth. SetData pushes a value in from
 * outside without raising changed, and GetIntData and GetFlotData read the value back from the
 * text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ex_value_item : MonoBehaviour
{
    public Slider m_slider;
    public InputField m_input;
    public bool isInt;

    public float min = 0;
    public float max = 100;

    public Action changed;

    /// <summary>
    /// Guard depth: a nonzero value means the current control change came from this code, not from
    /// the user.
    /// </summary>
    private int userSetSlider = 0;

    void Awake()
    {
        // Setup runs under the guard, and both controls start at min.
        ++userSetSlider;
        m_slider.maxValue = max;
        m_slider.minValue = min;
        m_slider.value = min;
        m_input.text = min.ToString();
        m_slider.wholeNumbers = isInt;
        m_input.contentType = isInt? InputField.ContentType.IntegerNumber : InputField.ContentType.DecimalNumber;
        --userSetSlider;
    }

    public void OnTextChanged()
    {
        if (userSetSlider != 0) return;
        ++userSetSlider;
        float val = 0;
        float.TryParse(m_input.text, out val);

        // Clamp example with min 0 and max 100: text "150" gives val 100, and the text is
        // rewritten to "100".
        if (val > max)
        {
            val = max;
            // The text is left alone when it is empty, a lone minus or ends in a dot, so a number
            // still being typed is not overwritten; only the slider takes the clamped value.
            if (!string.IsNullOrEmpty(m_input.text) && !m_input.text.Equals("-") && !m_input.text.EndsWith("."))
            {
                m_input.text = val.ToString();
            }
        }
        if (val < min)
        {
            val = min;
            if (!string.IsNullOrEmpty(m_input.text) && !m_input.text.Equals("-") && !m_input.text.EndsWith("."))
            {
                m_input.text = val.ToString();
            }
        }

        if (isInt)
        {
            // If OnSliderValueChanged runs during this assignment, it returns at once because the
            // counter is nonzero.
            m_slider.value = (int)val;
        }
        else
        {
            m_slider.value = val;
        }

        --userSetSlider;
        // changed fires only when this call is the outermost one.
        if (userSetSlider == 0 && changed != null)
        {
            changed();
        }
    }

    public void OnSliderValueChanged()
    {
        if (userSetSlider != 0) return;
        ++userSetSlider;
        m_input.text = m_slider.value.ToString();
        --userSetSlider;

        if (userSetSlider == 0 && changed != null)
        {
            changed();
        }
    }

    public void SetData(int n, bool init = false)
    {
        if(init)
        {
            // init forces the guard back to zero and skips the equality check below, so the
            // controls are always rewritten.
            userSetSlider = 0;
        }

        // Without init, an unchanged value is ignored; SetData never raises changed.
        if (!init && GetIntData() == n) return;

        ++userSetSlider;
        m_input.text = n.ToString();
        m_slider.value = n;
        --userSetSlider;
    }

    public void SetData(float n, bool init = false)
    {
        if (init)
        {
            userSetSlider = 0;
        }

        if (!init && GetFlotData().Equals(n)) return;
        ++userSetSlider;
        m_input.text = n.ToString();
        m_slider.value = n;
        --userSetSlider;
    }

    public int GetIntData()
    {
        float val = 0;
        float.TryParse(m_input.text, out val);
        // Text that does not parse reads as 0, and decimals are truncated toward zero, so "3.7"
        // gives 3.
        return (int)val;
    }

    public float GetFlotData()
    {
        float val = 0;
        float.TryParse(m_input.text, out val);
        return val;
    }
}
