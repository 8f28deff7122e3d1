// A receiver of input events. InputManager hands each event to the registered controllers that capture
// input, lowest Priority first; OnProcess returns true when the controller used the event, and Opacity
// says whether the controllers after it still get it.
public abstract class InputController
{
	private bool m_CaptureInput;
	private bool m_Registered;
	private bool m_Active;

	public int Priority { get; protected set; }

	public E_InputOpacity Opacity { get; protected set; }

	// Only a registered controller that captures input is active: it gets OnActivate when it becomes so,
	// OnDeactivate when it stops.
	public bool CaptureInput
	{
		get { return m_CaptureInput; }
		set
		{
			m_CaptureInput = value;
			UpdateActive();
		}
	}

	internal void SetRegistered(bool registered)
	{
		m_Registered = registered;
		UpdateActive();
	}

	internal bool Active
	{
		get { return m_Active; }
	}

	internal bool Process(ref IInputEvent evt)
	{
		return OnProcess(ref evt);
	}

	protected abstract void OnActivate();

	protected abstract void OnDeactivate();

	protected abstract bool OnProcess(ref IInputEvent evt);

	private void UpdateActive()
	{
		bool active = m_Registered && m_CaptureInput;
		if (active == m_Active)
		{
			return;
		}

		m_Active = active;
		if (active)
		{
			OnActivate();
		}
		else
		{
			OnDeactivate();
		}
	}
}
