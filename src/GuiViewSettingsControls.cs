/*
 * Settings screen that binds language, audio, camera and debug widgets to Options.Instance.
 * OnInitialize finds each child widget, copies the current option values into it and attaches
 * handlers that write every change straight back. Language, sound and music changes also broadcast
 * OptionsChanged. OnOpen takes a SavedSettings snapshot, and OnClosed saves Options and broadcasts
 * once more. Clearing the cache, clearing owned purchases and resetting the tutorial go through a
 * Yes/No popup and run only when it closes with yes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
// ReSharper disable UnusedParameter.Local
// ReSharper disable UnusedMember.Local

public class GuiViewSettingsControls : GuiViewScreen
{
	/// <summary>
	/// Copy of the option values taken when the screen opens.
	/// </summary>
	private class SavedSettings
	{
		public GameLanguage language;
		public bool toggleMusic;
		public bool toggleSound;
		public bool invertX;
		public bool invertY;
		public float sensitivityX;
		public float sensitivityY;
		
		public SavedSettings(Options options)
		{
			language = options.SelectedLanguage;
			toggleMusic = options.EnableMusic;
			toggleSound = options.EnableSound;
			invertX = options.CameraSettings.InvertAxisX;
			invertY = options.CameraSettings.InvertAxisY;
			sensitivityX = options.CameraSettings.SensitivityX;
			sensitivityY = options.CameraSettings.SensitivityY;
		}
	}
	
	private GuiSwitch					m_ChangeLanguage;
	private GuiToggle					m_ToggleMusic;
	private GuiToggle					m_ToggleSound;
	private GuiToggle					m_InvertX;
	private GuiToggle					m_InvertY;
	private GuiSlider					m_SensitivityX;
	private GuiSlider					m_SensitivityY;
	private GuiToggle					m_ShowDebug;
	private GuiGroup					m_GroupDebug;
	private GuiButton					m_ClearCache;
	private GuiButton					m_ClearOwned;
	private GuiButton					m_ResetTutorial;
	private GuiButton					m_RestoreIAPs;
	private GuiToggle					m_WhiteGhosts;
	private GuiToggle					m_RedGhosts;
	private GuiSlider					m_VolumeSound;
	private GuiSlider					m_VolumeMusic;
	private GuiText						m_BuildInfo;
	private GuiButton					m_ClearCloud;
	
	private SavedSettings				m_SavedSettings;

	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_ChangeLanguage = GetChild<GuiSwitch>("switch_ChangeLanguage");
		m_ToggleMusic = GetChild<GuiToggle>("toggle_Music");
		m_ToggleSound = GetChild<GuiToggle>("toggle_Sound");
		m_InvertX = GetChild<GuiToggle>("toggle_Invert_X");
		m_InvertY = GetChild<GuiToggle>("toggle_Invert_Y");
		m_SensitivityX = GetChild<GuiSlider>("slider_Sensitivity_X");
		m_SensitivityY = GetChild<GuiSlider>("slider_Sensitivity_Y");
		m_ShowDebug = GetChild<GuiToggle>("toggle_Debug");
		m_GroupDebug = GetChild<GuiGroup>("DEBUG");
		m_ClearCache = GetChild<GuiButton>("button_ClearCache");
		m_ClearOwned = GetChild<GuiButton>("button_ClearOwnedProducts");
		m_ResetTutorial = GetChild<GuiButton>("button_ResetTutorial");
		m_RestoreIAPs = GetChild<GuiButton>("button_RestoreIAPs");
		m_WhiteGhosts = GetChild<GuiToggle>("toggle_WhiteGhosts");
		m_RedGhosts = GetChild<GuiToggle>("toggle_RedGhosts");
		m_VolumeSound = GetChild<GuiSlider>("slider_Volume_Sound");
		m_VolumeMusic = GetChild<GuiSlider>("slider_Volume_Music");
		m_BuildInfo = GetChild<GuiText>("BuildInfo");
		m_ClearCloud = GetChild<GuiButton>("button_ClearCloud");
		
		m_ToggleMusic.Value = Options.Instance.EnableMusic;
		m_ToggleSound.Value = Options.Instance.EnableSound;
		m_InvertX.Value = Options.Instance.CameraSettings.InvertAxisX;
		m_InvertY.Value = Options.Instance.CameraSettings.InvertAxisY;
		// Sliders hold sensitivity minus 0.05 and the handlers add it back, so a sensitivity of
		// 0.55 shows as 0.5 and writes back as 0.55.
		m_SensitivityX.Value = Options.Instance.CameraSettings.SensitivityX - 0.05f;
		m_SensitivityY.Value = Options.Instance.CameraSettings.SensitivityY - 0.05f;
		
		m_ChangeLanguage.FillWithGameLanguages(99);
		// The selection is the current language's position in the list the switch was just filled
		// with.
		m_ChangeLanguage.Selection = TextDatabaseUtility.GetIndexOfLanguage(Options.Instance.SelectedLanguage, true);

		m_WhiteGhosts.Value = Options.Instance.ShowWhiteGhosts;
		m_RedGhosts.Value = Options.Instance.ShowRedGhosts;
		m_VolumeSound.Value = Options.Instance.m_VolumeSound;
		m_VolumeMusic.Value = Options.Instance.VolumeMusic;
		m_BuildInfo.Text = "Build " + BuildInfo.Version + Environment.NewLine + BuildInfo.Date.ToDateTime().ToString("dd MMM yyy HH:mm:ss UTCz");
		
		// The debug group follows the toggle's initial value, and the toggle itself is hidden.
		m_GroupDebug.IsVisible = m_ShowDebug.Value;
		m_ShowDebug.IsVisible = false;
		
		// Camera and ghost toggles only write Options and do not broadcast OptionsChanged.
		m_InvertX.ValueChanged = (toggle) =>
		{
			Options.Instance.CameraSettings.InvertAxisX = toggle.Value;
		};
		
		m_InvertY.ValueChanged = (toggle) =>
		{
			Options.Instance.CameraSettings.InvertAxisY = toggle.Value;
		};
		
		m_SensitivityX.ValueChanged = (widget, prevValue, currValue) =>
		{
			Options.Instance.CameraSettings.SensitivityX = 0.05f + currValue;
        };
		
		m_SensitivityY.ValueChanged = (widget, prevValue, currValue) =>
		{
			Options.Instance.CameraSettings.SensitivityY = 0.05f + currValue;
			
        };

		m_ChangeLanguage.SelectionChanged = (widget, prevValue, currValue) =>
		{
			// The selected index maps back to a language, which is stored in Options and applied
			// to TextDatabase at once, before listeners are told.
			GameLanguage language = TextDatabaseUtility.GetLanguageAtIndex(currValue);
			Options.Instance.SelectedLanguage = language;
			TextDatabase.Language = language;
			OnOptionsChanged();
		};
		
		m_ToggleSound.ValueChanged = (toggle) =>
		{
			Options.Instance.EnableSound = toggle.Value;
			// Both the player's audio source and the frontend take Options.VolumeSound, so
			// toggling sound changes live volume as well as the flag.
			Player.Instance.Audio.volume = Options.Instance.VolumeSound;
            Frontend.SetVolume(Options.Instance.VolumeSound);
			OnOptionsChanged();
		};
		
		m_ToggleMusic.ValueChanged = (toggle) =>
		{
			Options.Instance.EnableMusic = toggle.Value;
			OnOptionsChanged();
		};

		m_ShowDebug.ValueChanged = (toggle) =>
		{
			m_GroupDebug.IsVisible = toggle.Value;
		};
		
		m_ClearCache.Released = (button)=> 
		{	
			ShouldClearCache();
		};
		
		m_ClearOwned.Released = (button)=> 
		{	
			ShouldClearOwned();
		};
		
		m_ResetTutorial.Released = (button)=> 
		{
			ShouldResetTutorial();
		};
		
		m_RestoreIAPs.Released = (button)=> 
		{	
			ShouldRestoreIAPs();
		};
		
		m_WhiteGhosts.ValueChanged = (toggle)=> 
		{			
			Options.Instance.ShowWhiteGhosts = toggle.Value;
		};
		
		m_RedGhosts.ValueChanged = (toggle)=> 
		{			
			Options.Instance.ShowRedGhosts = toggle.Value;
		};
		
		m_ClearCloud.Released = (button)=> 
		{	
			ClearCloudSave();
		};
	
		m_VolumeSound.ValueChanged = (widget, prevValue, currValue) =>
		{
			Options.Instance.VolumeSound = currValue;
			Player.Instance.Audio.volume = Options.Instance.VolumeSound;
            Frontend.SetVolume(Options.Instance.VolumeSound);
			OnOptionsChanged();
		};
		
		m_VolumeMusic.ValueChanged = (widget, prevValue, currValue) =>
		{
			Options.Instance.VolumeMusic = currValue;
			OnOptionsChanged();
		};
	}

	protected override void OnOpen()
	{
		m_SavedSettings = new SavedSettings(Options.Instance);
	}

	protected override void OnActivated()
	{
	}
	
	protected override void OnClosed()
	{
		if (Options.Instance == null)
		{
			// Happens when using preview in editor
			return;
		}
		
		// Options are saved before listeners are notified, and base.OnClosed then pops the
		// settings view.
		Options.Instance.Save();
		OnOptionsChanged();
		
		base.OnClosed();
	}

	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}

	/// <summary>
	/// Invokes the OptionsChanged delegate with Options.Instance when one is attached.
	/// </summary>
	private void OnOptionsChanged()
	{
		if(Options.Instance.OptionsChanged != null)
		{
			Options.Instance.OptionsChanged(Options.Instance);
		}
	}
	
	private void ShouldClearCache()
	{
		// If the pushed popup is null, nothing is asked.
		var popup = Frontend.PushView<GuiViewPopupYesNo>();

		if(popup.FastIsNull())
		{
			return;
		}

        popup.Caption.TextID = 106;
        popup.Text.TextID = 1020;
		
		// On yes, Unity's Caching store is cleaned, the current model resets to the tutorial start
		// model, and new statuses and cached versions are cleared from GameSave.
		popup.HasClosed += (result) =>
		{
			if(result)
			{
				Caching.CleanCache();
                GameSave.CurrentModel = Tutorial.Instance.startModel;
				GameSave.ClearNewStatuses();
                GameSave.ClearCachedVersions();
			}
		};
	}

 

	private void ShouldResetTutorial()
	{
		var popup = Frontend.PushView<GuiViewPopupYesNo>();
		
		if(popup.FastIsNull())
		{
			return;
		}
		
        popup.Caption.TextID = 106;
        popup.Text.TextID = 1021;
		
		popup.HasClosed += (result) =>
		{
			if(result)
			{
                // After resetting the tutorial, a running game reloads the hub scene; otherwise an
                // existing Hub rebuilds the tutorial model.
                Tutorial.Instance.Restore(Tutorial.E_Progress.Start);
				
				if(Game.Instance != null)
				{
					Game.Instance.LoadScene("hub");
				}
				else if(Hub.Instance != null)
				{
                    Hub.Instance.TryToBuildModel(PersistentInfo.Instance.tutorialModelInfo.PackageName);
				}
			}
		};
	}
	
	private void ShouldClearOwned()
	{
		var popup = Frontend.PushView<GuiViewPopupYesNo>();
		
		if(popup.FastIsNull())
		{
			return;
		}
		
        popup.Caption.TextID = 106;
        popup.Text.TextID = 1026;
		
		popup.HasClosed += (result) =>
		{
			if(result)
			{
				// Owned purchases are cleared by storing an empty transaction array and a new
				// receipt, then writing the save.
				GameSave.IAPTransactions = (new List<IAP.Transaction>(1)).ToArray();
				GameSave.IAPReceipt = new IAPReceipt();
				GameSave.Write();
			}
		};
	}
	
	private void ShouldRestoreIAPs()
	{

    }

    private void ClearCloudSave()
    {
        if (PlayGameServices.isSignedIn())
        {
            // Removing each handler before adding it keeps repeated presses from subscribing
            // twice.
            GPGManager.deleteCloudDataForKeyFailedEvent -= DeleteCloudDataFailedEvent;
            GPGManager.deleteCloudDataForKeyFailedEvent += DeleteCloudDataFailedEvent;

            GPGManager.deleteCloudDataForKeySucceededEvent -= DeleteCloudDataSucceededEvent;
            GPGManager.deleteCloudDataForKeySucceededEvent += DeleteCloudDataSucceededEvent;

            PlayGameServices.deleteCloudDataForKey(1, true);
       }

        // Local progress is reset whether or not the cloud delete ran.
        GameSave.CompletedExperdModels = new string[0]; 
        GameSave.UnlockedModels = new string[0]; ;
        GameSave.AchievedStars = 0; 
        GameSave.TotalStars = 0; 
        // new DateTime() is DateTime.MinValue, so both timestamps become 000101010000000000.
        GameSave.CloudTimestamp = (new DateTime().ToString("yyyyMMddHHmmssffff"));
        GameSave.LocalTimestamp = (new DateTime().ToString("yyyyMMddHHmmssffff"));
    }

    private void DeleteCloudDataFailedEvent(string d)
    {
        // Both cloud delete results are only logged.
        Debug.LogError("DeleteCloudDataFailedEvent() -> [" + d + "] failed !!! ");
    }

    private void DeleteCloudDataSucceededEvent(string d)
    {
        Debug.LogError("DeleteCloudDataSucceededEvent() -> [" + d + "] done !!! ");
    }

    private void KeyValueStoreDidChangeEvent(List<object> v)
    {
        // Non-string entries are logged as empty text.
        foreach (var s in v)
        {
            Debug.LogError("KeyValueStoreDidChangeEvent() -> [" + (s is string ? s as string : string.Empty) + "] done !!! ");
        }
    }
}
