/*
 * Yes/No popup whose close button just closes it and whose group can be placed near a screen
 * position, snapped horizontally to one of two columns and kept inside the screen vertically.
 */
using UnityEngine;

public sealed class GuiViewPopupYesNoGoToTheShop : GuiViewPopupYesNo
{
	private const string GROUP_CHILD_NAME = "Group";

	private GuiGroup m_Group;

	[Range(0.0f, 0.5f)]
	[SerializeField]
	private float HorizontalShift = 0.25f;

	public Vector2 initPosition
	{
        set { SetInitPosition(value); }
	}
 
    protected override void OnInitialize()
	{
		base.OnInitialize();
		m_Group = GetChild<GuiGroup>(GROUP_CHILD_NAME);
		CloseButton.Released = (button)=> { Close(); };
	}

    protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}

	private void SetInitPosition(Vector2 pos)
	{
        if (m_Group == null)
        {
            return;
        }
		Vector2 screenSize = Frontend.Canvas.ScreenSize;
		// Example with width 1000 and shift 0.25: x 300 becomes 250 and x 700 becomes 750. With
		// height 600 and a 200-high group, y 550 overflows and becomes (600 - 100) * 0.99 = 495.
		if(pos.x <= screenSize.x*0.5f)
		{
            pos.x = screenSize.x * HorizontalShift;
		}
		else
		{
            pos.x = screenSize.x * (HorizontalShift + 0.5f);
		}

		Rect r = m_Group.GuiTransform.LocalPosition;
		if(pos.y+r.height*0.5f > screenSize.y)
		{
			pos.y = (screenSize.y-r.height*0.5f)*0.99f;
		}
		else if(pos.y-r.height*0.5f < 0f)
		{
			pos.y = r.height*0.5f*1.01f;
		}
		
		r.center = pos;
		
		m_Group.GuiTransform.LocalPosition = r;
	}
}
