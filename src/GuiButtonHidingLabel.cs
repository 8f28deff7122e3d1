/*
 * Shows a button label and fades it out after the label appears or its text changes. Setting Text,
 * TextID or the two-argument setters writes the label through the base button, then starts a
 * HOTween sequence. That sequence holds the label at full alpha for the delay, fades it to zero
 * over the duration and then hides it. One sequence field is shared by every label, so each new
 * fade kills whichever fade was running.
 */
using System;

using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class GuiButtonHidingLabel : GuiButton
{
	/// <summary>
	/// Property: Text
	/// </summary>
	public string Text
	{
		get { return GetText(LABEL); }
		set { SetText(LABEL, value); }
	}
	
	/// <summary>
	/// Property: TextID
	/// </summary>
	public int TextID
	{
		get { return GetTextID(LABEL); }
		set{ SetTextID(LABEL, value); }
	}
	
	[SerializeField]
	[Range(0f, 5f)]
	private float m_FadeoutDelay = 1f;
	
	[Range(0.1f, 5f)]
	[SerializeField]
	private float m_FadeoutDuration = 1f;
	
	[SerializeField]
	private bool m_FadeOnlyOnChange = true;
	
	/// <summary>
	/// Property: FadeOnlyOnChange
	/// </summary>
	public bool FadeOnlyOnChange
	{
		get {return m_FadeOnlyOnChange;}
		set {m_FadeOnlyOnChange = value;}
	}
	
	[SerializeField]
	private bool m_FadeOnVisible = true;
	
	private Sequence m_TweenSequence;
	
	/// <summary>
	/// Function: OnVisible
	/// </summary>
	protected override void OnVisible()
	{
		if(m_FadeOnVisible)
			StartHideLabel(LABEL);
	}
	
	/// <summary>
	/// Function: SetText
	/// </summary>
	public void SetText(string labelName, string text)
	{
		// With FadeOnlyOnChange on, writing the same value the Text property already returns stops
		// here, so the label is not rewritten and no fade restarts.
		if(m_FadeOnlyOnChange && text == Text) { return; }
		
		base.SetText(labelName, text);
		
		StartHideLabel(labelName);
	}
	
	/// <summary>
	/// Function: SetTextID
	/// </summary>
	public void SetTextID(string labelName, int textID)
	{
		if(m_FadeOnlyOnChange && textID == TextID) { return; }
		
		base.SetTextID(labelName, textID);
		
		StartHideLabel(labelName);
	}
	
	/// <summary>
	/// Example with delay 1 and duration 1: alpha stays at 1 for one second, falls to 0 over the
	/// next second, and the label is hidden at two seconds.
	/// </summary>
	private void StartHideLabel(string labelName)
	{
		if(m_TweenSequence != null)
		{
			m_TweenSequence.Kill ();
		}
		
		var label = GetLabel(labelName);
		if(label != null)
		{
			label.IsVisible = true;
			label.FadeAlpha = 1f;
			m_TweenSequence = new Sequence();
			m_TweenSequence.autoKillOnComplete = true; 
			
			if(m_FadeoutDelay>0f)
			{
				// Tweening alpha from 1 to 1 for the delay makes the pause before the fade.
				Tweener tween = HOTween.To(label, m_FadeoutDelay, "FadeAlpha", 1f);
				m_TweenSequence.Append(tween);
			}
			
			if(m_FadeoutDuration > 0f)
			{
				Tweener tween = HOTween.To(label, m_FadeoutDuration, "FadeAlpha", 0f);
				m_TweenSequence.Append(tween);
			}
			
			m_TweenSequence.ApplyCallback(CallbackType.OnComplete, ()=>{label.IsVisible=false;});
			
			m_TweenSequence.Play();
		}
	}
}
