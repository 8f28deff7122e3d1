/// <summary>
/// Input configs manager singleton.
/// </summary>
public class InputConfigsMgr {
	/// <summary>
	/// Created on first access to Instance.
	/// </summary>
	private static InputConfigsMgr m_Instance;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="InputConfigsMgr"/> class.
	/// </summary>
	private InputConfigsMgr() {
		// Each config loads its saved mappings, or defaults when none are saved; the keyboard uses
		// the "KeyboardPC" mapping set.
		this.Gamepad = new InputConfig();
		this.Gamepad.SetConfig("Default");
		this.Keyboard = new InputConfig();
		this.Keyboard.SetConfig("KeyboardPC");
	}
	
	/// <summary>
	/// Gets or sets the gamepad input configuration.
	/// </summary>
	/// <value>The gamepad.</value>
	public InputConfig Gamepad { get; private set; }
	
	/// <summary>
	/// Gets or sets the keyboard input configuration.
	/// </summary>
	/// <value>The keyboard.</value>
	public InputConfig Keyboard { get; private set; }
	
	/// <summary>
	/// Gets the singleton instance.
	/// </summary>
	/// <value>The instance.</value>
	public static InputConfigsMgr Instance {
		get {
			if (m_Instance == null) {
				m_Instance = new InputConfigsMgr();
			}
			return m_Instance;
		}
	}
}
