/// <summary>
/// A popup offering three ways to start a new job: from scratch, paintjob only, or duplicate.
/// OnOpen resets the result to Cancel, so closing without pressing one of the three buttons reports
/// Cancel. Each button stores its result and closes. OnClosed passes the result to the HasClosed
/// callback, if one is set, and then clears it. The callback fires once per assignment, so callers
/// must assign it again before each open. The boolean properties each report whether m_Result
/// equals one value.
/// </summary>
public sealed class GuiViewPopupNewJob : GuiViewTextBox
{
	public enum E_Result
	{
		FromScratch,
		PaintjobOnly,
		Duplicate,
		
		Cancel,
	}
	
	public const string BUTTON_FROMSCRATCH = "button_FromScratch";
	public const string BUTTON_PAINTJOBONLY = "button_PaintjobOnly";
	public const string BUTTON_DUPLICATE = "button_Duplicate";
	
	public const string BUTTON_CLOSE = "button_Close";
	public const string BUTTON_LABEL = "Label";
	
	private E_Result m_Result;
	private GuiButton m_ButtonFromScratch;
	private GuiButton m_ButtonPaintjobOnly;
	private GuiButton m_ButtonDuplicate;
	
	public System.Action<E_Result> HasClosed;
	
	public bool FromScratch
	{
		get { return m_Result == E_Result.FromScratch; }
	}
	
	public bool PaintjobOnly
	{
		get { return m_Result == E_Result.PaintjobOnly; }
	}

	public bool Duplicate
	{
		get { return m_Result == E_Result.Duplicate; }
	}
	
	public bool Cancel
	{
		get { return m_Result == E_Result.Cancel; }
	}
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_ButtonFromScratch = GetChild<GuiButton>(BUTTON_FROMSCRATCH);
		m_ButtonPaintjobOnly = GetChild<GuiButton>(BUTTON_PAINTJOBONLY);
		m_ButtonDuplicate = GetChild<GuiButton>(BUTTON_DUPLICATE);
		
		m_ButtonFromScratch.Released += delegate(GuiButton btn) {
			OnButtonReleased(E_Result.FromScratch);
		};
		
		m_ButtonPaintjobOnly.Released += delegate(GuiButton btn)
		{
			OnButtonReleased(E_Result.PaintjobOnly);
		};
		
		m_ButtonDuplicate.Released += delegate(GuiButton btn)
		{
			OnButtonReleased(E_Result.Duplicate);
		};
	}
	
	protected override void OnDeinitialize()
	{
		base.OnDeinitialize();
	}
	
	protected override void OnOpen()
	{
		base.OnOpen();
		m_Result = E_Result.Cancel;
	}
	
	protected override void OnClosed()
	{
		if(HasClosed != null)
		{
			HasClosed(m_Result);
		}
		
		HasClosed = null; // We could open only once
		
		base.OnClosed();
	}
	
	private void OnButtonReleased(E_Result result)
	{
		m_Result = result;
		Close();
	}
}
