/*
 * Switches the main-stage view stack in response to game events hooked at initialize. Game mode is
 * the base screen: the workbench, paint, sticker and photo studio views are pushed directly above
 * it after anything higher is popped. A model change clears the stack and then opens whichever
 * tool the tutorial step calls for. Closing the photo editor rebuilds game mode and reopens the
 * photo studio, and popping back to game mode saves the model thumbnail.
 */
using System;
using UnityEngine;


public sealed class GuiFrontendMain : GuiFrontendTelrotro
{
	#region Constants

	//Stage 1
	public const string viewName_ScreenBox = "Screen_Box";

	//Stage 2
	public const string viewName_ScreenWorkbench = "Screen_Workbench";
	public const string viewName_ScreenPaintShop = "Screen_PaintShop";
	public const string viewName_ScreenStickerStudio = "Screen_StickerShop";
	public const string viewName_ScreenPhotoStudio = "Screen_PhotoStudio";
	
	//Stage 3
	public const string viewName_ScreenGameMode = "Screen_GameMode";

	#endregion

	#region Overrides

	protected override void OnInitialize()
	{
		base.OnInitialize();

		Game.Instance.ModelPostChange += this.OnModelPostChange;
		Game.Instance.ModelShowBox += this.OnModelShowBox;

		Game.Instance.ShowWorkbench += this.OnShowWorkbench;
		Game.Instance.ShowPaintShop += this.OnShowPaintShop;
		Game.Instance.ShowStickerShop += this.OnShowStickerShop;
		Game.Instance.ShowPhotoStudio += this.OnShowPhotoStudio;		
		
		Game.Instance.ShowGameMode += this.OnShowGameMode;
	}

	protected override void OnDeinitialize()
	{
		if (Game.Instance != null)
		{
			Game.Instance.ModelPostChange -= this.OnModelPostChange;
			Game.Instance.ModelShowBox -= this.OnModelShowBox;

			Game.Instance.ShowWorkbench -= this.OnShowWorkbench;
			Game.Instance.ShowPaintShop -= this.OnShowPaintShop;
			Game.Instance.ShowStickerShop -= this.OnShowStickerShop;
			Game.Instance.ShowPhotoStudio -= this.OnShowPhotoStudio;

			Game.Instance.ShowGameMode -= this.OnShowGameMode;
		}

		base.OnDeinitialize();
	}

	protected override void OnViewPopped(GuiView view)
	{
		if (view.name == GuiMenuWorkbench.viewName_ScreenCelebrationModel 
			|| view.name == GuiMenuWorkbench.viewName_ScreenCelebrationModelExpert)
		{
			if (Game.Instance != null)
			{
				Game.Instance.OpenGameMode();
				TelrotroUtils.AskForReview();
			}
		}

		// Runs when game mode is on top after a pop, except after modals, jobs and loading views;
		// the assembly manual is hidden when the workbench was the one popped.
		if (TopView is GuiMenuGameMode && !(view is GuiViewModal) && !(view is GuiViewJobs) && !(view is GuiViewLoadingScreen) && Game.Instance != null)
		{
			if(view is GuiMenuWorkbench && Game.Instance.AssemblyManual != null)
			{
				Game.Instance.AssemblyManual.Show(false);
			}
			
			Game.Instance.SaveModelThumb();
		}

		base.OnViewPopped(view);
	}

	#endregion

	#region EventHandler

	private void OnModelPostChange(Model newModel)
	{
		if (TopView is GuiViewJobs || Game.Instance.CardboardManager.VRModeActive)
		{
			return;
		}

		// The stack is rebuilt from empty: tutorial first, then game mode, or VR mode instead when
		// TelrotroBase.VRMode is set.
		this.PopAllViews();
		this.PushTutorial();
		if (!TelrotroBase.VRMode)
		{
			this.PushView(viewName_ScreenGameMode);
		}
		else
		{
			Game.Instance.CardboardManager.VRModeActive = true;
		}

		Tutorial.E_Progress progress = SingletonMonoBehaviourPersistent<Tutorial>.Instance.progress;
		bool isTutorialCar = Game.Instance.Model != null && !Game.Instance.Model.completed;
		// Example: an uncompleted model with no tutorial running opens the workbench; during the
		// tutorial it does so only before ModelAssemblyExpert. A completed model falls through to
		// the step checks below.
		isTutorialCar &= !SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress || progress < Tutorial.E_Progress.ModelAssemblyExpert;
		isTutorialCar &= !TelrotroBase.VRMode;

		if (isTutorialCar)
		{
			Game.Instance.OpenWorkbench();
			return;
		}
		
		// Each check below applies only while the tutorial is unfinished, and at most one tool
		// opens because each branch returns.
		bool isPainting = !SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished && (progress == Tutorial.E_Progress.PaintFirstPart || progress == Tutorial.E_Progress.AfterPainted);
		if(isPainting)
		{
			Game.Instance.OpenPaintShop();
			return;
		}

		bool isStickering = !SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished && (progress == Tutorial.E_Progress.DragSticker || progress == Tutorial.E_Progress.ApplySticker || progress == Tutorial.E_Progress.AfterStickered);
		
		if(isStickering)
		{
			Game.Instance.OpenStickerShop();
			return;
		}

		bool isInPhotoStudio = !SingletonMonoBehaviourPersistent<Tutorial>.Instance.finished && progress == Tutorial.E_Progress.InPhotoStudio;
		if (isInPhotoStudio)
		{
			Game.Instance.OpenPhotoStudio();
			return;
		}
	}

	private void OnModelShowBox(Model newModel, bool reallyOpen)
	{
		if (reallyOpen)
		{
			this.PopAllViews();
			this.PushTutorial();
			this.PushView(viewName_ScreenBox);
		}
	}

	private void OnShowGameMode(bool show)
	{
		if (show)
		{
			this.PopViewsUntil(viewName_ScreenGameMode);
		}
	}

	private void OnShowWorkbench(bool show)
	{
		this.ShowFromGameMode(viewName_ScreenWorkbench, show);
	}

	private void OnShowPaintShop(bool show)
	{
		this.ShowFromGameMode(viewName_ScreenPaintShop, show);
	}

	private void OnShowStickerShop(bool show)
	{
		this.ShowFromGameMode(viewName_ScreenStickerStudio, show);
	}

	private void OnShowPhotoStudio(bool show)
	{
		this.ShowFromGameMode(viewName_ScreenPhotoStudio, show);
	}

	/// <summary>
	/// Shared by the four tool handlers; with show false the stack is left as it is.
	/// </summary>
	private void ShowFromGameMode(string viewName, bool show)
	{
		if (show)
		{
			//Close all menus above GameMode.
			this.PopViewsUntil(viewName_ScreenGameMode);
			//Open the requested menu
			this.PushView(viewName);
		}
	}

	protected override void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
	{
		this.PopAllViews();

		if (show)
		{
			this.PushView(GuiFrontendTelrotro.viewName_ScreenPhotoEditor);
		}
		else
		{
			// Invoking ShowPhotoStudio reaches OnShowPhotoStudio, which pushes the photo studio
			// above the game mode just pushed.
			this.PushView(viewName_ScreenGameMode);
			//Open PhotoMode again
			Game.Instance.ShowPhotoStudio.Invoke(true);
		}
	}

	protected override void PushTutorial()
	{
		// OnModelPostChange and OnModelShowBox both call this, and the Contains check keeps the
		// tutorial screen from being stacked twice.
		if (!SingletonMonoBehaviourPersistent<Tutorial>.Instance.inProgress || this.Contains(GuiFrontendTelrotro.viewName_ScreenTutorial))
		{
			return;
		}
		
		this.PushView(GuiFrontendTelrotro.viewName_ScreenTutorial);
	}

	protected override void OnAppFocus()
	{
	}

	protected override void OnAppPause()
	{
	}
	#endregion
}
