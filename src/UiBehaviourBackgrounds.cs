/*
 * Builds a VR panel of background thumbnails and a cross-section toggle for the current Model.
 * While the panel is enabled it listens for model changes, and each change tears down and rebuilds
 * the thumbnail grid from the PhotoStudio background list. Clicking a flat background hides any
 * skydome and sets the camera's background texture. Clicking a model-category entry shows or
 * cycles a skydome through DomeLoader and stretches the camera's far clip plane to fit it. m_Items
 * and the button names share one index, so the list order decides which background each button
 * selects.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public sealed class UiBehaviourBackgrounds : UiBehaviourBase
{
	/// <summary>
	/// Depth in local units by which a hovered thumbnail is pulled toward the viewer; the default
	/// is 50 within a 0 to 200 range.
	/// </summary>
	[Range(0f, 20f*10f)]
	[SerializeField]
	private float m_ItemHighlightZAmount = 5.0f * 10f;

	private const string BUTTON_ITEM = "ButtonItem";

	private Text m_TextTitle;
	private GridLayoutGroup m_Grid;
	private Button m_ButtonItem;
	private Image m_PanelCrossSection;
	private Toggle m_ToggleCrossSection;
    private Button m_ButtonExhibitMode;

	/// <summary>
	/// Backgrounds shown in the grid, sorted by id; position i here is the background chosen by the
	/// button named ButtonItem followed by i.
	/// </summary>
	private List<BackgroundBase> m_Items;

	/// <summary>
	/// Non-null only while a skydome is shown; ShowDome, SwitchDome and HideDome decide what to do
	/// from it.
	/// </summary>
	private GameObject m_CurrentSkydome;

	private Model Model
	{
		get
		{
			return Game.Instance.Model;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		m_TextTitle = GetChild<Text>("TextTitle");
		m_TextTitle.text = TextDatabase.Localize[1481];

		m_Grid = GetChild<GridLayoutGroup>("Grid");

		m_ButtonItem = GetChild<Button>(BUTTON_ITEM);
		// The template stays hidden and is only cloned; DestroyItems skips it when clearing the
		// grid.
		m_ButtonItem.gameObject.SetActive(false);

		m_PanelCrossSection = GetChild<Image>("CrossSection");

		m_ToggleCrossSection = GetChild<Toggle>("ToggleCrossSection");
		m_ToggleCrossSection.GetComponentInChildren<Text>().text = TextDatabase.Localize[1004];
		m_ToggleCrossSection.onValueChanged.AddListener(OnToggleCrossSectionValueChanged);

        m_ButtonExhibitMode = GetChild<Button>("ButtonExhibitMode");
        m_ButtonExhibitMode.GetComponentInChildren<Text>().text = TextDatabase.Localize[1483];
        m_ButtonExhibitMode.onClick.AddListener(() =>
        {
            Game.Instance.CardboardManager.ExhibitMode= true;
        });

	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Subscribing here and unsubscribing in OnDisable keeps the ModelPostChange handler
		// attached only while the panel is enabled.
		OnVRModeEntered();
	}

	protected override void OnDisable()
	{
		OnVRModeLeft();

		base.OnDisable();
	}

	private void OnVRModeEntered()
	{
		Game.Instance.ModelPostChange += OnModelPostChange;

		CreateItems();
		UpdateToggleCrossSection();
	}

	private void OnVRModeLeft()
	{
		// Drops a pending delayed UpdateToggleCrossSection left by an earlier model change.
		CancelInvoke();

		HideDome();

		DestroyItems();

		Game.Instance.ModelPostChange -= OnModelPostChange;
	}

	private void OnModelPostChange(Model newModel)
	{
		OnVRModeLeft();
		OnVRModeEntered();
		// A second refresh half a second later reads the cross-section state again after the model
		// change; OnVRModeLeft cancels it if the panel is disabled first.
		Invoke("UpdateToggleCrossSection", 0.5f);
	}

	private void CreateItems()
	{
		// Without a PhotoStudio no buttons are built and m_Items is left as it was.
		if (PhotoStudio.Instance == null)
		{
			return;
		}

		m_Items = new List<BackgroundBase>();

		bool domeAvailable = IsDomeAvailable();


		for (int i = 0; i < PhotoStudio.Instance.backgroundManager.backgrounds.Count; i++)
		{
			var background = PhotoStudio.Instance.backgroundManager.backgrounds[i];
			// && binds tighter than ||, so flat-plane backgrounds are always listed and model
			// backgrounds only when the dome package for the current model is fully downloaded.
			if (background.category == BackgroundBase.E_Category.E_CPlane ||
			    background.category == BackgroundBase.E_Category.E_CModel && domeAvailable)
			{
				m_Items.Add(background);
			}
		}

		// Sorting by id fixes the button order regardless of the manager's list order.
		m_Items.Sort((b1, b2) => (b1.id.CompareTo(b2.id)));

		for (int i = 0; i < m_Items.Count; i++)
		{
			var itemTexture2D = m_Items[i].textureGui;

			var item = GameObject.Instantiate(m_ButtonItem.gameObject);
			item.name = BUTTON_ITEM + i;
			item.GetComponent<RectTransform>().SetParent(m_Grid.gameObject.transform, false);

			var itemRawImage = item.GetComponentInChildren<RawImage>(true);
			itemRawImage.texture = itemTexture2D;

			var itemButton = item.GetComponent<Button>();
			// A per-iteration copy, so each lambda captures its own index rather than the final
			// loop value.
			var itemIndex = i;
			itemButton.onClick.AddListener(() => OnBackgroundButtonClick(itemIndex));
			// Relies on the template's EventTrigger already holding PointerEnter and PointerExit
			// entries, which become the hover handlers.
			itemButton.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerEnter).callback.AddListener(evtData => OnBackgroundButtonPointerEnter(itemIndex));
			itemButton.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerExit).callback.AddListener(evtData => OnBackgroundButtonPointerExit(itemIndex));

			item.SetActive(true);
		}
	}

	private void DestroyItems()
	{
		foreach (var item in m_Grid.GetComponentsInChildren<Button>(true))
		{
			if (item != m_ButtonItem)
			{
				// Unity's Destroy takes effect at the end of the frame, not at once.
				Destroy(item.gameObject);
			}
		}

		if (m_Items != null)
		{
			m_Items.Clear();
		}
	}

	private void OnBackgroundButtonClick(int index)
	{
		ChangeBackground(index);
	}

	private void OnBackgroundButtonPointerEnter(int index)
	{
		// Finds the clone by the name given in CreateItems; GetChild returns the first match.
		var button = m_Grid.GetChild<Button>(BUTTON_ITEM + index);
		var itemRawImageTransform = button.GetComponentInChildren<RawImage>().GetComponent<RectTransform>();
		// A negative local z moves the thumbnail toward the viewer; the PointerExit handler puts
		// it back at 0.
		itemRawImageTransform.localPosition = new Vector3(itemRawImageTransform.localPosition.x, itemRawImageTransform.localPosition.y, -m_ItemHighlightZAmount);
	}

	private void OnBackgroundButtonPointerExit(int index)
	{
		var button = m_Grid.GetChild<Button>(BUTTON_ITEM + index);
		var itemRawImageTransform = button.GetComponentInChildren<RawImage>().GetComponent<RectTransform>();
		itemRawImageTransform.localPosition = new Vector3(itemRawImageTransform.localPosition.x, itemRawImageTransform.localPosition.y, 0);
	}

	private void OnToggleCrossSectionValueChanged(bool value)
	{
		if (this.Model && this.Model.CrossSectionMgr && this.Model.CrossSectionMgr.isAvailable)
		{
			this.Model.CrossSectionMgr.ShowCrossSection(value);
		}
	}
	private void UpdateToggleCrossSection()
	{
		// With no Model the work group counts as empty and the cross-section as unavailable, so
		// the toggle is hidden.
		bool isEmpty = this.Model ? this.Model.WorkGroup == null || this.Model.WorkGroup.empty : true;
		bool isShown = this.Model ? this.Model.CrossSectionMgr && this.Model.CrossSectionMgr.isAvailable : false;
		bool isAvailable = !isEmpty && isShown;

		m_PanelCrossSection.gameObject.SetActive(true);
		m_ToggleCrossSection.gameObject.SetActive(isAvailable);
		// Example: a model with a non-empty work group and an available manager shows the toggle,
		// checked only if the cross-section is already displayed. Setting isOn to a new value
		// fires onValueChanged, which calls ShowCrossSection with that same value.
		m_ToggleCrossSection.isOn = isShown && this.Model.CrossSectionMgr.isShown;
	}

	private void ChangeBackground(int index)
	{
		// Ignores clicks whose index no longer fits m_Items.
		if (index < 0 || index >= m_Items.Count)
		{
			return;
		}

		var item = m_Items[index];

		switch (item.category)
		{
		case BackgroundBase.E_Category.E_CPlane:
			ShowBackground(item);
			break;
		case BackgroundBase.E_Category.E_CModel:
			// ShowDome returns false when a dome is already shown, so a repeated click switches to
			// another dome instead.
			if (!ShowDome())
			{
				SwitchDome();
			}
			break;
		}
	}

	private void ShowBackground(BackgroundBase background)
	{
		HideDome();

		// Full reflection lightness for flat backgrounds; ShowDome sets it to 0.
		ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 1f;
        GameCamera.Instance.Background.BackgroundTextureName = background.textureFullName;
	}

	private bool IsDomeAvailable()
	{
		return this.Model != null && DomeLoader.Instance.HasAllDownloaded(this.Model.AssetBundleInfo.PackageName);
	}

	private bool ShowDome()
	{
		if (m_CurrentSkydome == null)
		{
			ReflectionPlaneManager.m_GlobalReflectionLightnessCoeff = 0f;

			// PrepareDome writes the new dome into m_CurrentSkydome; its placement and clip range
			// are applied only on success.
			if (DomeLoader.Instance.PrepareDome(this.Model.AssetBundleInfo.PackageName, out m_CurrentSkydome))
			{
				AssignSkydomeData();

				return true;
			}
		}

		return false;
	}

	private bool SwitchDome()
	{
		if (m_CurrentSkydome != null && DomeLoader.Instance.SwitchDome(out m_CurrentSkydome))
		{
			AssignSkydomeData();

			return true;
		}

		return false;
	}

	private bool HideDome()
	{
		if (m_CurrentSkydome != null)
		{
			m_CurrentSkydome = null;
			DomeLoader.Instance.ReleaseDome();

			// Restores the orbit camera's normal far clip range, which AssignSkydomeData may have
			// enlarged.
			GameCamera.Instance.CurrentCamera.farClipPlane = Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange;

			return true;
		}

		return false;
	}

	private void AssignSkydomeData()
	{
		// Places the dome 0.015 units below the model's origin, scaled by the model's own skydome
		// factor.
		m_CurrentSkydome.transform.position = this.Model.transform.position + 0.015f * Vector3.down;
		m_CurrentSkydome.transform.localScale = Vector3.one * this.Model.BackgroundSkydomeScale;

		// Fallback multiplier when the dome has no renderer to measure.
		var scaleMultiplier = 2f;

		var domeRenderer = m_CurrentSkydome.GetComponentInChildren<Renderer>();
		if (domeRenderer != null)
		{
			var domeSize = domeRenderer.bounds.size.magnitude;
			// The bounds diagonal over the normal range. Example: range 100 and diagonal 350 give
			// 3.5, so the far plane becomes 350, while diagonal 60 gives 0.6, clamped to 1,
			// keeping 100.
			scaleMultiplier = domeSize / Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange;
			scaleMultiplier = Mathf.Max(1, scaleMultiplier);
		}
		
		GameCamera.Instance.CurrentCamera.farClipPlane = Player.Instance.BlackBoard.Desire.OrbitCamera.FarClipRange * scaleMultiplier;
	}

}
