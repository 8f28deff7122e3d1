/*
 * Base class for widgets that take press input inside a screen rectangle from the player's GUI
 * input controller. Each widget registers on Start and unregisters on OnDestroy. A press-0 Down
 * inside m_Rect claims the gesture, drags are claimed while it lasts, and the matching Up ends it.
 * Each handler returns true only when this widget takes the event. Subclasses set m_Rect in GUI
 * coordinates.
 */
using UnityEngine;

public abstract class GuiWidgetBase : MonoBehaviour
{
    #region Properties ---------------------------------------

    protected Rect m_Rect;

    /// <summary>
    /// This flag ties drags and the release to a press that began on this widget. It is set on a
    /// Down inside m_Rect and cleared on the Up.
    /// </summary>
    protected bool m_Press0_Pressed = false;

    #endregion

    #region MonoBehaviour methods ----------------------------

    protected void Start()
    {
        Player.Instance.guiInputController.RegisterWidget(this);
    }

    protected void OnDestroy()
    {
        Player.Instance.guiInputController.UnregisterWidget(this);
    }

    #endregion

    #region Input management ---------------------------------

    public virtual bool OnPress(InputState state)
    {
        if (!enabled)
            return false;

        if (state.Press0_State == E_PressState.Down && ContainsScreenPoint(state.Press0_Position))
        {
            m_Press0_Pressed = true;
            return true;
        }
        else
            return false;
    }

    public virtual bool OnDrag(InputState state)
    {
        if (!enabled)
            return false;

        if (m_Press0_Pressed && state.Press0_State == E_PressState.Pressed)
        {
            return true;
        }
        else
            return false;
    }

    public virtual bool OnRelease(InputState state)
    {
        // Even while disabled, an Up clears the flag, so re-enabling the widget cannot resume a
        // press that has already ended.
        if (!enabled)
        {
            if (state.Press0_State == E_PressState.Up)
                m_Press0_Pressed = false;
            return false;
        }

        if (m_Press0_Pressed && state.Press0_State == E_PressState.Up)
        {
            m_Press0_Pressed = false;
            return true;
        }
        else
            return false;
    }

    public bool ContainsScreenPoint(Vector2 pos)
    {
        // Input positions have their origin at the bottom of the screen, while GUI rects have it
        // at the top. For example, with a screen height of 800, y = 100 becomes 700 before the
        // test.
        pos.y = Screen.height - pos.y;
        return m_Rect.Contains(pos);
    }

    #endregion
}
