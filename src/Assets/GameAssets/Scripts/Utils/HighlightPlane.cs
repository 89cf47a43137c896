/*
 * Shows or hides a plane's renderer in a colour. setEnabled and setDisabled set the resting
 * visibility in visible. A click or an error shows green or red for half a second, and blink
 * flickers the plane for two seconds. Update then restores the normal colour with the resting
 * visibility.
 */
using System;
using UnityEngine;

[Serializable]
public class HighlightPlane : MonoBehaviour
{
    public Color color_normal = Color.white;
    public Color color_click = Color.green;
    public Color color_error = Color.red;
    private bool visible = true;
    private float time_flash;
    private float time_blink;

    public virtual void setEnabled()
    {
        visible = true;
        show(color_normal, true);
    }

    public virtual void setDisabled()
    {
        visible = false;
        show(color_normal, false);
    }

    public virtual void setClick()
    {
        time_flash = 0.5f;
        show(color_click, true);
    }

    public virtual void setError()
    {
        time_flash = 0.5f;
        show(color_error, true);
    }

    public virtual void blink()
    {
        time_blink = 2f;
    }

    public virtual void Update()
    {
        // A flash comes first, so a blink started during a flash runs only after the flash ends.
        if (time_flash > 0f)
        {
            time_flash -= Time.deltaTime;
            if (time_flash <= 0f)
            {
                show(color_normal, visible);
            }
        }
        else if (time_blink > 0f)
        {
            time_blink -= Time.deltaTime;
            // The plane toggles every 0.2 s: at 1.9 s left, int(9.5) = 9 is odd, so it is hidden;
            // at 1.7 s, 8 is even, so it is shown.
            show(color_normal, time_blink <= 0f ? visible : (int) (time_blink * 5f) % 2 == 0);
        }
    }

    private void show(Color color, bool on)
    {
        renderer.material.color = color;
        renderer.enabled = on;
    }
}
