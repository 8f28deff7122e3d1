using UnityEngine;

// The paint stage of the kit scene: the paints that the scene's paint objects register, the paint the
// player has picked, and, while the stage is shown, the input that paints a tapped part with it.
public class PaintShop : MonoBehaviour
{
	private PaintsInputController m_InputController;

	public static PaintShop Instance { get; private set; }

	public PaintManager paintManager { get; private set; }

	public ItemPaint selectedPaint { get; set; }

	// Set up before the paints wake, as they register here.
	private void Awake()
	{
		Instance = this;
		paintManager = new PaintManager();
		m_InputController = new PaintsInputController();
	}

	private void OnDestroy()
	{
		m_InputController.Deinitialize();
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Show(bool show)
	{
		if (show)
		{
			m_InputController.Initialize();
		}
		else
		{
			m_InputController.Deinitialize();
		}
	}
}
