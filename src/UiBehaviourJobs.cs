/*
 * Shows a grid of the active model's saved jobs and lets the user switch between them. When
 * enabled, it reads the save count and current save from GameSave, keyed by the package name or
 * else the model's object name. With fewer than two saves it hides its canvas; otherwise it clones
 * a hidden template per save, showing the saved thumbnail or a cropped placeholder, and marks the
 * current save after a short delay. A model change to a different model tears the grid down and
 * builds it again. Buttons are named "ButtonItem" plus the save index, and the handlers find them
 * by that name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public sealed class UiBehaviourJobs : UiBehaviourBase
{
	const int MAX_JOBS = 5;
	const string BUTTON_ITEM = "ButtonItem";
	const string IMAGE_SELECTION = "ImageSelection";
	const string IMAGE_SHADOW = "Shadow";

	[SerializeField]
	Texture2D m_ThumbnailPlaceholder;
	
	[Range(0, 200)]
	[SerializeField]
	float m_ItemHighlightZAmount = 75;

    [SerializeField]
	Color m_ItemShadowColorSelected = new Color32(165, 165, 165, 255);	

	Text m_TextTitle;
    GridLayoutGroup m_Grid;
	Button m_ButtonItem;
	Color m_ItemShadowColor;
	Canvas m_Canvas;
	
	Model m_Model;
	string m_ModelName;

	/// <summary>
	/// Index of the active save, read from GameSave and updated by _ChangeJob.
	/// </summary>
	int m_CurrentJob;
	int m_JobsCount;
	

	
	protected override void Awake()
	{
		base.Awake();
	
		m_TextTitle = GetChild<Text>("TextTitle");
		m_TextTitle.text = TextDatabase.Localize[6001];

		m_Grid = GetChild<GridLayoutGroup>("Grid");
		
		m_ButtonItem = GetChild<Button>(BUTTON_ITEM);
		m_ButtonItem.gameObject.SetActive(false);
		m_ItemShadowColor = m_ButtonItem.GetChild<Image>(IMAGE_SHADOW).color;

		m_Canvas = GetComponent<Canvas>();
	}
	
	
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	

	
	protected override void OnEnable()
	{
		base.OnEnable();
		OnVRModeEntered();
	}
	
	
	
	protected override void OnDisable()
	{
		OnVRModeLeft();
		base.OnDisable();
	}
	
	
	
	void OnVRModeEntered()
	{
		Game.Instance.ModelPostChange += OnModelPostChange;

		m_Model = Game.Instance.Model;
		// Falls back to the GameObject name when the package name is null or empty.
		m_ModelName = !string.IsNullOrEmpty(m_Model.AssetBundleInfo.PackageName) ? m_Model.AssetBundleInfo.PackageName : m_Model.name;
		GameSave.GetModelSavesInfo(m_ModelName, out m_CurrentJob, out m_JobsCount);

		// With 0 or 1 saves there is nothing to switch, so the canvas is hidden and no items are
		// built.
		if (m_JobsCount <= 1)
		{
			m_Canvas.enabled = false;
			return;
		}
		else
		{
			m_Canvas.enabled = true;
		}
	
		CreateItems();

		// UpdateSelection runs 0.1 s later; CancelInvoke in OnVRModeLeft drops it if the panel
		// closes first.
		Invoke("UpdateSelection", 0.1f); // lags a bit
	}	

	
		
	void OnVRModeLeft()
	{
		CancelInvoke();
		
		DestroyItems();

		Game.Instance.ModelPostChange -= OnModelPostChange;
	}
	
	
	
	void OnModelPostChange(Model newModel)
	{
		// A reference comparison, so only a different model object triggers a rebuild.
		if (newModel != m_Model)
		{
			OnVRModeLeft();
			OnVRModeEntered();
		}
	}



	void CreateItems()
	{
		for (int i = 0; i < m_JobsCount; ++i)
		{
			GameObject go = GameObject.Instantiate(m_ButtonItem.gameObject) as GameObject;
			go.name = BUTTON_ITEM + i;
			go.GetComponent<RectTransform>().SetParent(m_Grid.gameObject.transform, false);
	
			Button button = go.GetComponent<Button>();
			RawImage image = go.GetComponentInChildren<RawImage>(true);
			Text text = go.GetComponentInChildren<Text>(true);
			Image selection = button.GetChild<Image>(IMAGE_SELECTION);
			
			Texture2D thumb = GameSave.LoadModelThumb(m_ModelName, i);
			if (thumb == null)
			{
				thumb = m_ThumbnailPlaceholder;
				// The placeholder is cropped to a sub-rectangle starting at 27.5% and 21.5%,
				// spanning 42% by 55% of the texture.
				image.uvRect = new Rect(0.275f, 0.215f, 0.42f, 0.55f);
			}
			else
			{
				image.uvRect = new Rect(0, 0, 1, 1);
			}
			
			image.texture = thumb;
			selection.enabled = false;
			text.enabled = (thumb == null);
			if (thumb == null)
			{
				text.text = "Thumbnail Not Available";
			}
			
			// Copied into a local so each closure captures its own index rather than the shared
			// loop variable.
			int index = i;
			button.onClick.AddListener(
				() => 
				{
					OnJobButtonClick(index);
				}
			);
	
			button.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerEnter).callback.AddListener(
				(BaseEventData evtData) => 
				{
					OnJobButtonPointerEnter(index);
				}
			);
	
			button.GetComponent<EventTrigger>().triggers.Find(e => e.eventID == EventTriggerType.PointerExit).callback.AddListener(
				(BaseEventData evtData) => 
				{
					OnJobButtonPointerExit(index);
				}
			);
	
			go.SetActive(true);
		}
	}
	
	
	
	void DestroyItems()
	{
		Button[] buttons = m_Grid.GetComponentsInChildren<Button>(true);
		for (int i = 0; i < buttons.Length; i++)
        {
        	Button button = buttons[i];
			if (button == m_ButtonItem)
			{
				continue;
			}
			
			Texture texture = button.gameObject.GetComponentInChildren<RawImage>(true).texture;
			// The placeholder is a shared asset and is kept; only loaded thumbnails are destroyed.
			if (texture != null && texture != m_ThumbnailPlaceholder)
			{
				Destroy(texture);
			}	

			Destroy(button.gameObject);
		}
	}
	
	
		
	void OnJobButtonClick(int jobId)
	{
		// Ignores out-of-range indices and the save that is already active.
		if (jobId >= m_JobsCount || jobId == m_CurrentJob)
		{
			return;
		}
			
		StartCoroutine(_ChangeJob(jobId));
	}
	
	
	
	void OnJobButtonPointerEnter(int index)
	{
    	Button button = m_Grid.GetChild<Button>(BUTTON_ITEM + index);
		RectTransform rectTransform = button.GetComponentInChildren<RawImage>().GetComponent<RectTransform>();
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, -m_ItemHighlightZAmount);
	}
	
	
	
	void OnJobButtonPointerExit(int index)
	{
    	Button button = m_Grid.GetChild<Button>(BUTTON_ITEM + index);
		RectTransform rectTransform = button.GetComponentInChildren<RawImage>().GetComponent<RectTransform>();
		rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0);
	}
	
	
	
	void UpdateSelection()
	{
    	Button button = m_Grid.GetChild<Button>(BUTTON_ITEM + m_CurrentJob);
		Image selection = button.GetChild<Image>(IMAGE_SELECTION);
		Image shadow = button.GetChild<Image>(IMAGE_SHADOW);

		button.enabled = false;
		selection.enabled = true;
		shadow.color = m_ItemShadowColorSelected;
	}
	
	
	
	/// <summary>
	/// Restores the old button's look, stores the new save as current, then reloads the model with
	/// it hidden. It shows it again, refreshes part visibility and marks the new button.
	/// m_CurrentJob changes before the reload, so clicks on the new save are ignored while it
	/// loads.
	/// </summary>
	IEnumerator _ChangeJob(int index)
	{
    	Button btnCurrent = m_Grid.GetChild<Button>(BUTTON_ITEM + m_CurrentJob);
    	Image selCurrent = btnCurrent.GetChild<Image>(IMAGE_SELECTION);
    	Image shadowCurrent = btnCurrent.GetChild<Image>(IMAGE_SHADOW);
		btnCurrent.enabled = true;
		selCurrent.enabled = false;
		shadowCurrent.color = m_ItemShadowColor;
		
		m_CurrentJob = index;
		GameSave.SetCurrentModelSave(m_ModelName, m_CurrentJob);
		
		Player.Instance.BlackBoard.Desire.OrbitCamera.HideModel = true;
		Game.Instance.Model.ResetToDefaultState();
		// Resumes only once the reload started by ReloadModel finishes.
		yield return Game.Instance.ReloadModel();
		if (Game.Instance.AssemblyManual != null)
		{
			Game.Instance.AssemblyManual.Show(false, false);
		}
		Player.Instance.BlackBoard.Desire.OrbitCamera.HideModel = false;
		Game.Instance.ModelPartSelector.PrepareTelrotroModelCurrentVisibility(null);
		
		UpdateSelection();
	}
}
