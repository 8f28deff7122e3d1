/*
 * Text field widget built on a button. Incoming text is checked by VerifyText against the input
 * type and length limit. SetText then stores it, draws the label as plain, masked or faded
 * placeholder text, and raises TextChanged on a real change. A touch release or Return opens the
 * platform on-screen keyboard. A coroutine polls that keyboard every frame and either takes its
 * verified text or writes corrected text back into it. A static field records the single input
 * that owns the keyboard, and polling stops once another input claims it.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

[AddComponentMenu("Gui/Widget/GuiTextInput")]
public class GuiTextInput : GuiButton
{
	public const int MAX_LENGTH = 512;
	
	/// <summary>
	/// A delegate for handling on-screen keyboard opening.
	/// </summary>
	/// <param name="input">The input widget.</param>
	/// <param name="rect">The keyboard rect.</param>
	public delegate void KeyboardOpenedDelegate(GuiTextInput input, Rect rect);
	
	/// <summary>
	/// A delegate for handling on-screen keyboard closing.
	/// </summary>
	/// <param name="input">The input widget.</param>
	public delegate void KeyboardCloasedDelegate(GuiTextInput input);
	
	private const float CARET_BLINK_RATE = 0.33f;
	
	[SerializeField] private E_GuiTextInputType m_InputType;
	/// <summary>
	/// A value of 0 disables the length check in VerifyText; the MaxLength setter keeps the value
	/// in 0..MAX_LENGTH.
	/// </summary>
	[SerializeField] [Range(0, MAX_LENGTH)] private int m_MaxLength;
	[SerializeField] [LocalizedTextID] private int m_PlaceholderID;
	
	/// <summary>
	/// Used as the label's FadeAlpha only while the text is empty and a placeholder ID is set;
	/// SetText restores 1.0 once text exists.
	/// </summary>
	[SerializeField] [Range(0.0f, 1.0f)] private float m_PlaceholderAlpha = 0.25f;

	private string m_Text;
	private bool m_UseAsterisks;

	/// <summary>
	/// Shared by every instance; a polling loop keeps running only while this field still points at
	/// its own input.
	/// </summary>
	private static GuiTextInput m_ActiveTextInput;
	/// <summary>
	/// Assigned by the polling coroutine so that OnHidden and HideOnScreenKeyboard can deactivate
	/// the keyboard it opened.
	/// </summary>
	private TouchScreenKeyboard m_TouchscreenKeyboard;
	
	/// <summary>
	/// This event is invoked whenever the on-screen text changes.
	/// </summary>
	/// <returns>Nothing/void</returns>
	/// <param name="input">The clicked GuiTextInput</param>
	public Action<GuiTextInput> TextChanged;
	
	/// <summary>
	/// This event is invoked when the on-screen keyboard opens.
	/// </summary>
	/// <returns>Nothing/void</returns>
	/// <param name="input">The clicked GuiTextInput</param>
	/// <param name="keyboardRect">The TouchScreenKeyboard Rect.</param>
	public KeyboardOpenedDelegate OnScreenKeyboardOpened;
	
	/// <summary>
	/// This event is invoked when the on-screen keyboard closes.
	/// </summary>
	/// <returns>Nothing/void</returns>
	/// <param name="input">The clicked GuiTextInput</param>
	public KeyboardCloasedDelegate OnScreenKeyboardClosed;

	#region Accessors
	
	public string Text
	{
		get { return m_Text; }
		// A value rejected by VerifyText leaves the previous text in place. The getter returns the
		// stored text, never the masked label.
		set { this.SetText(VerifyText(value)); }
	}

	public Color Color
	{
		get { return GetLabel(LABEL).Color; }
		set { GetLabel(LABEL).Color = value; }
	}

	public E_GuiTextInputType InputType
	{
		get { return m_InputType; }
		set
		{
			m_InputType = value;
			// Redraws the current text so masking and placeholder match the new type; the text is
			// not verified again.
			this.SetText(m_Text);
		}
	}

	public int MaxLength
	{
		get { return m_MaxLength; }
		// For example, 600 becomes 512 and -5 becomes 0.
		set { m_MaxLength = Mathf.Clamp(value, 0, MAX_LENGTH); }
	}

	public bool UseAsterisks
	{
		get { return m_UseAsterisks; }
		set
		{
			m_UseAsterisks = value;
			this.SetText(m_Text);
		}
	}
	
	/// <summary>
	/// Set by VerifyText on every call that gets past the length check; the length-rejection path
	/// leaves it unchanged.
	/// </summary>
	public E_CredentialsFormatError LastError { get; private set; }
	
	#endregion
	
	#region GuiView override

	protected override void OnHandleEvent()
	{
		base.OnHandleEvent();
		
		// reopen the open text keyboard if already opened
		if (GuiEvent.Current.EventType == GuiEvent.Type.TouchEnd)
		{
			this.ShowOnScreenKeyboard();
			GuiEvent.Current.Used = true;
		}

		// reopen the open text keyboard if hitting enter
		if (GuiEvent.Current.EventType == GuiEvent.Type.KeyDown)
		{
			if (((KeyEvent)GuiEvent.Current.InputEvent).Code == E_KeyCode.Return)
			{
				this.ShowOnScreenKeyboard();
				GuiEvent.Current.Used = true;
			}
		}
	}
	
	internal override bool CanMoveFocus_Internal(E_GuiFocusDirection dir)
	{
		// anterim prevention
		return true;
	}
	
	#endregion

	#region GuiWidget implementation
	
	protected override void OnInitialize()
	{
		base.OnInitialize();

		// Passes the starting text through the setter so the label or placeholder is drawn once at
		// startup.
		this.Text = m_Text;
	}
	
	protected override void OnHidden()
	{
		// deactivate on-screen keyboard
		if (m_TouchscreenKeyboard != null)
		{
			m_TouchscreenKeyboard.active = false;
			m_TouchscreenKeyboard = null;
		}

		// Releases keyboard ownership only if this input still holds it, so another input's
		// session is not cut off.
		if (m_ActiveTextInput == this)
		{
			m_ActiveTextInput = null;
		}

		base.OnHidden();
	}

	#endregion
	
	#region Helpers
	
	/// <summary>
	/// Returns the text to store: the previous m_Text when the input is rejected, otherwise the
	/// input itself. For example, with MaxLength 8, a 9-character string returns the old text.
	/// </summary>
	private string VerifyText(string text)
	{
		// verify text length
		if (!string.IsNullOrEmpty(text) && text.Length > m_MaxLength && m_MaxLength > 0)
		{
			return m_Text;
		}
		
		LastError = E_CredentialsFormatError.Valid;
		switch (m_InputType)
		{
		case E_GuiTextInputType.Username:
			{
				LastError = UserUtility.HasUsernameValidFormat(text, E_UserAcctKind.Normal);
				break;
			}
		case E_GuiTextInputType.Password:
			{
				LastError = UserUtility.HasPasswordValidFormat(text);
				break;
			}
		case E_GuiTextInputType.Numeric:
			{
				LastError = ValidateNumber(text);
				break;
			}
		case E_GuiTextInputType.Email:
			{
				LastError = ValidateEmail(text);
				// Email input is kept even when invalid; the outcome is recorded only in
				// LastError.
				return text;
			}
		}
		
		// Only TooLong and InvalidCharacters reject the input. Other errors, such as TooShort,
		// keep the new text and leave the result in LastError.
		switch (LastError)
		{
		case E_CredentialsFormatError.TooLong:
			return m_Text;
		case E_CredentialsFormatError.InvalidCharacters:
			return m_Text;
		default:
			break;
		}
		
		return text;
	}
	
	private E_CredentialsFormatError ValidateNumber(string text)
	{
		// Empty input counts as valid, so a numeric field can be cleared.
		if (string.IsNullOrEmpty(text))
		{
			return E_CredentialsFormatError.Valid;
		}
		
		try
		{
			// Any conversion exception marks the text invalid; for example, "12.5" passes and
			// "12a" fails.
			Convert.ToDouble(text);
			return E_CredentialsFormatError.Valid;
		}
		catch
		{
			return E_CredentialsFormatError.InvalidCharacters;
		}
	}
	
	private E_CredentialsFormatError ValidateEmail(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return E_CredentialsFormatError.TooShort;
		}
		
		Match m = Regex.Match(text, @"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+"+ "@" + @"(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$");
		return m.Success ? E_CredentialsFormatError.Valid : E_CredentialsFormatError.InvalidCharacters;
	}
	
	private void SetText(string value)
	{
		value = value ?? string.Empty;

		// The comparison is made before the assignment, so redraws of unchanged text do not raise
		// TextChanged.
		bool changed = (m_Text != value);
		m_Text = value;

		if (!string.IsNullOrEmpty(m_Text))
		{
			if (this.UseAsterisks)
			{
				// UseAsterisks masks every input type, one '*' per character; for example, "abc"
				// is shown as "***".
				this.SetText(LABEL, new string('*', m_Text.Length));
			}
			else
			{
				switch (m_InputType)
				{
				case E_GuiTextInputType.Normal:
					{
						this.SetText(LABEL, m_Text);
						break;
					}
				case E_GuiTextInputType.AlphaNumeric:
					{
						this.SetText(LABEL, m_Text);
						break;
					}
				case E_GuiTextInputType.Numeric:
					{
						this.SetText(LABEL, m_Text);
						break;
					}
				case E_GuiTextInputType.Password:
					{
						this.SetText(LABEL, new string('*', m_Text.Length));
						break;
					}
				case E_GuiTextInputType.Email:
					{
						this.SetText(LABEL, m_Text);
						break;
					}
				case E_GuiTextInputType.Username:
					{
						this.SetText(LABEL, m_Text);
						break;
					}
				}
			}

			// Resets the fade, because an earlier placeholder may have dimmed the label.
			this.GetLabel(LABEL).FadeAlpha = 1.0f;
		}
		else if (m_PlaceholderID != 0)
		{
			this.SetTextID(LABEL, m_PlaceholderID);
			this.GetLabel(LABEL).FadeAlpha = m_PlaceholderAlpha;
		}
		else
		{
			this.SetText(LABEL, string.Empty);
		}

		if (changed && this.TextChanged != null)
		{
			this.TextChanged(this);
		}
	}
	
	/// <summary>
	/// Shows the on screen keyboard; this method is called internally when this widget is pressed; prevents the on-screen keyboard from closing while this widget has focus.
	/// </summary>
	public void ShowOnScreenKeyboard()
	{
		// set us as the one and only
		m_ActiveTextInput = this;
		
		TouchScreenKeyboardType keyType;
		switch (m_InputType)
		{
		case E_GuiTextInputType.Email:
			{
				keyType = TouchScreenKeyboardType.EmailAddress;
				break;
			}
		case E_GuiTextInputType.Numeric:
			{
				keyType = TouchScreenKeyboardType.NumberPad;
				break;
			}
		case E_GuiTextInputType.Username:
			{
				keyType = TouchScreenKeyboardType.ASCIICapable;
				break;
			}
		default:
			{
				keyType = TouchScreenKeyboardType.Default;
				break;
			}
		}
		
		// The arguments are: current text, keyboard type, no autocorrection, single line, secure
		// entry only for Password, no alert, and the localized placeholder when one is set.
		TouchScreenKeyboard iosKeyboard = TouchScreenKeyboard.Open(m_Text, keyType, false, false, m_InputType == E_GuiTextInputType.Password, false, m_PlaceholderID != 0 ? TextDatabase.Localize[m_PlaceholderID] : string.Empty);

		// Stops any earlier polling loop on this component first, so each input runs at most one
		// loop. The string form of these calls is what lets StopCoroutine find it by name.
		this.StopCoroutine("ProcessOnscreenKeyboardInput");
		this.StartCoroutine("ProcessOnscreenKeyboardInput", iosKeyboard);
	}
	
	public void HideOnScreenKeyboard()
	{
		// Stopping the loop skips its own close callback, so this method releases ownership and
		// raises OnScreenKeyboardClosed itself.
		this.StopCoroutine("ProcessOnscreenKeyboardInput");
		
		// deactivate on-screen keyboard
		if (m_TouchscreenKeyboard != null)
		{
			m_TouchscreenKeyboard.active = false;
		}
		
		if (m_ActiveTextInput == this)
		{
			m_ActiveTextInput = null;
		}
		
		if (OnScreenKeyboardClosed != null)
		{
			OnScreenKeyboardClosed(this);
		}
	}
	
	private System.Collections.IEnumerator ProcessOnscreenKeyboardInput(TouchScreenKeyboard keyboard)
	{
		m_TouchscreenKeyboard = keyboard;
		
		// The loop ends when the keyboard is done, is deactivated, or another input takes
		// ownership.
		while (keyboard != null && !keyboard.done && m_ActiveTextInput == this && keyboard.active)
		{
			if (keyboard.text != m_Text)
			{
				// Username text is lowercased before verification. A rejected or lowercased result
				// is written back into the keyboard instead of being stored. For example, typing
				// "ABC" becomes "abc" in the keyboard, and the next frame stores it through
				// SetText.
				var verifiedText = m_InputType == E_GuiTextInputType.Username ? VerifyText(keyboard.text.ToLower()) : VerifyText(keyboard.text);
				if (verifiedText != keyboard.text)
				{
					keyboard.text = verifiedText;
				} 
				else
				{
					this.SetText(verifiedText);
				}
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		// Ownership is cleared only if it was not taken by another input in the meantime.
		if (m_ActiveTextInput == this)
		{
			m_ActiveTextInput = null;
		}
		
		if (OnScreenKeyboardClosed != null)
		{
			OnScreenKeyboardClosed(this);
		}
	}

	#endregion
}
