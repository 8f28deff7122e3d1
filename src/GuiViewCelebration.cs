/*
 * Shows a celebration screen with the current model's or bag's name, plays a randomly picked
 * completion sound and marks the celebration as open on the game model. Presses on the close
 * button are ignored for the first 0.4 seconds after the view becomes visible. Hiding the view
 * clears both celebration flags and stops the workbench's manual-check animation if that menu
 * exists.
 */
using UnityEngine;

public class GuiViewCelebration : GuiView
{
	public AudioClip[] m_CompletedSound;

	private const string MODEL_NAME = "text_ModelName";

	private const string BAG_NAME = "text_BagName";

	private const string CLOSEBUTTON_NAME = "CloseButton";

	private GuiButton m_CloseButton;

	private GuiText m_ModelName;

	private GuiText m_BagName;

	private bool m_CanBeClosed;

	private AudioClip CompletedSound
	{
		get
		{
			return m_CompletedSound.GetRandomItem<AudioClip>();
		}
	}

	public GuiViewCelebration()
	{
		base.InputOpacity = E_InputOpacity.Opaque;
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_ModelName = this.GetChild<GuiText>("text_ModelName");
		m_BagName = this.GetChild<GuiText>("text_BagName");
		m_CloseButton = this.GetChild<GuiButton>("CloseButton");
		m_CloseButton.Released = delegate
		{
			if (m_CanBeClosed)
			{
				Close();
			}
		};
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		// Only one name is written: the bag name is set only when the view has no model-name text.
		if ((bool)m_ModelName)
		{
			m_ModelName.TextID = Game.Instance.Model.AssetBundleInfo.DisplayNameId;
		}
		else if ((bool)m_BagName)
		{
			m_BagName.Text = TextDatabase.Localize[(int)Game.Instance.Model.Box.currentBag.m_BagNameTextID];
		}
		m_CanBeClosed = false;
		// AllowClose is invoked by name after 0.4 s, so renaming that method means the close
		// button never becomes usable.
		Invoke("AllowClose", 0.4f);
		Player.Instance.PlaySound(CompletedSound, false);
		Game.Instance.Model.celebrationOpen = true;
	}

	protected override void OnHidden()
	{
		if (Game.Instance != null && Game.Instance.Model != null)
		{
			Game.Instance.Model.celebrationOpen = false;
			Game.Instance.Model.celebrationShouldBeOpened = false;
		}
		GuiMenuWorkbench view = Frontend.GetView<GuiMenuWorkbench>();
		if (!view.FastIsNull())
		{
			view.GetChild("image_ManualCheck").GetComponent<GuiManualCheckAnim>()
				.StopAnimation();
		}
	}

	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}

	private void AllowClose()
	{
		m_CanBeClosed = true;
	}
}
