/*
 * Base for menu views: it blocks input to views below, wires an optional close button to Close,
 * and keeps an AdvanceTutorial subscription while the tutorial runs. An escape key-up, or a key-up
 * during the tutorial close check, opens a yes/no dialogue that quits the application when
 * answered yes.
 */
using System;
using UnityEngine;

public abstract class GuiMenu : GuiView
{
    public const string CLOSE_BTN = "CloseButton";
    #region Properties

    protected Tutorial tutorial
    {
        get
        {
            return SingletonMonoBehaviourPersistent<Tutorial>.Instance;
        }
    }

    #endregion

    protected GuiButton m_buttonBack;
    private float m_SpentTime;

    public GuiMenu()
    {
        this.InputOpacity = E_InputOpacity.Opaque;
    }

    #region Overrides

    protected override void OnInitialize()
    {
        base.OnInitialize();
        // The close button is optional; menus without a child of this name get no close handler.
        this.m_buttonBack = this.GetChild<GuiButton>(CLOSE_BTN, false);
        if (this.m_buttonBack)
        {
            this.m_buttonBack.Released = delegate (GuiButton button)
            {  
                this.Close();       
            };
        }
				
    }

    protected override void OnDeinitialize()
    {
        if (tutorial != null)
        {
            tutorial.AdvanceTutorial -= this.OnAdvanceTutorial;
        }
        base.OnDeinitialize();
		
    }

    protected override void OnVisible()
    {
        if (tutorial.inProgress)
        {
            // Removing before adding keeps repeated visibility from subscribing the handler twice;
            // OnDeinitialize removes it.
            tutorial.AdvanceTutorial -= this.OnAdvanceTutorial;
            tutorial.AdvanceTutorial += this.OnAdvanceTutorial;
        }

    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override bool OnEscape()
    {
        // Only a key-up consumes escape; other event types return false.
        if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
        {
            this.ShowQuitDialogue();
            return true;
        }
        return false;
    }

    protected override void OnActivated()
    {
        base.OnActivated();
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        this.m_SpentTime = Time.timeSinceLevelLoad;
    }

    protected override void OnClosed()
    {
        base.OnClosed();
    }

	#endregion

	#region Methods

	protected virtual void OnAdvanceTutorial(Tutorial.E_Progress progress, bool stepCompleted, bool advanceImmediately)
    {
    }

    /// <summary>
    /// Returns true while the tutorial is unfinished and either advancing or before step, and false
    /// once it is finished or has reached step; a key-up in the second case also opens the quit
    /// dialogue.
    /// </summary>
    protected bool CanBeClosedBasedUponTutorial(Tutorial.E_Progress step)
    {
        if (!this.tutorial.finished)
        {
            if (this.tutorial.advancing)
            {
                return true;
            }

            if (this.tutorial.progress < step)
            {
                if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
                {
                    this.ShowQuitDialogue();
                }
                return true;
            }
        }
        return false;
    }

    private void ShowQuitDialogue()
    {
        GuiViewPopupYesNo yesNo = (this.Frontend.PushView<GuiViewPopupYesNo>());
        // Nothing is set up when no yes/no view was pushed.
        if (yesNo.FastIsNull())
        {
            return;
        }
        yesNo.Caption.TextID = 108;
        yesNo.Text.TextID = 1025;
        yesNo.HasClosed += delegate(bool result)
        {
            if (result)
            {
                Application.Quit();
                return;
            }
        };
    }

	#endregion
}
