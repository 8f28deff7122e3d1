/*
 * Base for menus that show an animate-actions button and a cross-section toggle; OnUpdate derives
 * their visibility each frame from the current Model's work group, animation readiness and
 * cross-section manager. Releasing the button runs a coroutine that highlights animated parts
 * twice, while holding it highlights them on every repeat. A hint image on the button appears once
 * the model is complete and idle, until the player uses the button. That dismissal is static,
 * shared by all instances, and cleared by OnModelPreChange only when a new model's package name
 * differs from the last one seen.
 */
using System.Collections;
using UnityEngine;

public abstract class GuiMenuCommon : GuiMenu
{
	#region constants
	public const string BUTTON_ANIM_ACTIONS				= "button_AnimActions";
	public const string TOGGLE_CROSS_SECTION			= "toggle_CrossSection";
	
	protected const string ICON_NAME					= "Icon";
	protected const string IMG_HINT						= "Hint";
	#endregion
	
	#region static fields & properties
	/// <summary>
	/// Static, so a dismissed hint stays dismissed across every subclass instance until the package
	/// name changes.
	/// </summary>
	private static bool 	m_DoNotShowHint				= false;
	private static string	m_LastPackageName			= string.Empty;
	#endregion
	
	#region fields
	protected GuiToggle 		m_ToggleCrossSection;
	protected GuiButton 		m_ButtonAnimActions;
	
	/// <summary>
	/// True while HightLightRepeated runs, so releases during a run do not stack further runs.
	/// </summary>
	private bool				m_HightLightingActive;
	
	private GuiImage 			m_AnimateHint;
	#endregion
	
	#region properties
	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}
	#endregion
	
	#region methods
	protected GuiMenuCommon ()
	{
	}
	#endregion
	
	#region method overrides
	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_ButtonAnimActions = GetChild<GuiButton>(BUTTON_ANIM_ACTIONS);
        m_ToggleCrossSection = GetChild<GuiToggle>(TOGGLE_CROSS_SECTION);
		
		m_ButtonAnimActions.Released = delegate(GuiButton button) 
		{
			// A release during a run skips the highlight but still dismisses the hint.
			if (!m_HightLightingActive)
			{
				StartCoroutine(HightLightRepeated());
			}
			m_DoNotShowHint = true;
		};
		
		m_ButtonAnimActions.Repeated = delegate(GuiButton button)
		{
			HighlightAnimatedPartsRepeated();
			m_DoNotShowHint = true;
		};
		
		m_HightLightingActive = false;
		
		m_ToggleCrossSection.ValueChanged = delegate(GuiToggle toggle)
		{
			if (model && model.CrossSectionMgr && model.CrossSectionMgr.isAvailable)
			{
				model.CrossSectionMgr.ShowCrossSection(toggle.Value);
			}
		};
		
		m_AnimateHint = m_ButtonAnimActions.GetChild<GuiImage>(IMG_HINT);
		m_AnimateHint.IsVisible = false;
		
		// Unsubscribed in OnDeinitialize, which first checks that Game.Instance still exists.
		Game.Instance.ModelPreChange += new Game.ModelPreChangeDelegate(OnModelPreChange);
	}
	
	protected override void OnDeinitialize()
	{
		if (Game.Instance != null)
		{
			Game.Instance.ModelPreChange -= new Game.ModelPreChangeDelegate(OnModelPreChange);
		}
		
		base.OnDeinitialize();
	}
	
	protected override void OnVisible()
	{
		base.OnVisible();
		
		m_ToggleCrossSection.IsVisible = false;
		m_ButtonAnimActions.IsVisible = false;
	}
	
	protected override void OnHidden()
	{
		// Stopping coroutines here can cut a highlight run short, so m_HightLightingActive is
		// cleared with it to let later releases start a new run.
		StopAllCoroutines();
		m_HightLightingActive = false;
		base.OnHidden();
	}
	
	protected override void OnUpdate()
	{
		if (Game.LoadingScreenActive || Game.LoadInProgress)
		{
			return;
		}

		base.OnUpdate();
		
		// Without a model, the work group counts as empty, so both controls are hidden.
		bool isWorkGroupEmpty 	= model ? model.WorkGroup == null || model.WorkGroup.empty : true;
		bool isCrossSectionReady= model ? model.CrossSectionMgr && model.CrossSectionMgr.isAvailable : false;
		bool isAnimActionsReady	= model ? model.IsAnimationReady() : false;
		
		bool showAnimActions 	= !isWorkGroupEmpty &&  isAnimActionsReady;
		bool showCrossSection 	= !isWorkGroupEmpty &&  isCrossSectionReady;
        		
		m_ButtonAnimActions.IsVisible = showAnimActions;
        m_ToggleCrossSection.IsVisible = showCrossSection;
		// The toggle mirrors the manager's isShown every frame rather than keeping its own state.
		m_ToggleCrossSection.Value = isCrossSectionReady && model.CrossSectionMgr.isShown; 
		
		// When neither branch matches, the hint keeps its previous visibility.
		if (m_DoNotShowHint || GuiInspiration.HintIsVisible)
		{
			m_AnimateHint.IsVisible = false;
		}
		else if (showAnimActions && model.completed && !model.celebrationShouldBeOpened && !model.celebrationOpen && tutorial.finished )
		{
			m_AnimateHint.IsVisible = true;
		}
	}
	#endregion
	
	#region helper methods
	void HighlightAnimatedPartsRepeated()
	{
		for (int i = 0; i < model.AnimParams.Count; i++)
		{
			model.AnimParams[i].Highlight();
		}
	}
	
	void HighlightAnimatedParts()
	{
		for (int i = 0; i < model.AnimParams.Count; i++)
		{
			model.AnimParams[i].Highlight();
		}
		
		// Only this variant shows hint 5006; the repeat handler highlights parts without it.
		if (model.AnimParams.Count > 0)
		{
            StaticHint.Instance.ShowHint(5006, true, StaticHint.E_HintPriority.Medium);
		}
	}
	
	IEnumerator HightLightRepeated()
	{
		m_HightLightingActive = true;
		
		// Two passes: 2 → highlight, wait 0.5s; 1 → highlight, wait 0.5s; 0 → exit, so the flag
		// clears about a second after the release.
		int highlightRepeat = 2;
		
		while (highlightRepeat > 0)
		{
			highlightRepeat--;
			HighlightAnimatedParts();
			yield return new WaitForSeconds(0.5f);
		}
		
		m_HightLightingActive = false;
	}
	
	void OnModelPreChange (Model oldM, Model newM)
	{
		if (newM != null)
		{
			// The hint comes back only for a different package; reloading the same package keeps
			// it dismissed.
			if (m_LastPackageName != newM.ProductInfo.PackageName)
			{
				m_DoNotShowHint = false;
				m_LastPackageName = newM.ProductInfo.PackageName;
			}
		}
	}
	#endregion
}
