/*
 * A blank view that closes itself as soon as it is activated.
 */
using UnityEngine;

public sealed class GuiViewBlack : GuiView
{
	protected override void OnActivated()
	{
		base.OnActivated();
		Close();
	}
}
