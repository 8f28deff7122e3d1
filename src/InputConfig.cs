using System.Collections.Generic;
using LitJson;

public class InputConfig {
	private static InputConfig m_Instance;
	
	private GamepadDefaultMappings m_DefaulMappings = new GamepadDefaultMappings();
	/// <summary>
	/// Indexed by (int)E_GamepadAction; Init fills exactly 28 entries, so every action value must
	/// stay below 28.
	/// </summary>
	private FastList<JoyInput> m_InputK = new FastList<JoyInput>(); // [E_GamepadAction]
	private string m_GamepadName = "Default";
	
	/// <summary>
	/// Initializes a new instance of the <see cref="InputConfig"/> class.
	/// </summary>
	public InputConfig() {
		// All 28 slots must exist before SetConfig or any Get/SetActionButton call indexes into
		// the list.
		this.Init();
	}
	
	/// <summary>
	/// Saves this input configuration settings.
	/// </summary>
	public void Save() {
		InputConfig.Saver saver = new InputConfig.Saver();
		saver.Save(this, this.m_GamepadName);
	}
	
	/// <summary>
	/// Gets the the current button assigned to a particular gamepad action.
	/// </summary>
	/// <param name="inpAction">Input action.</param>
	public JoyInput GetActionButton(E_GamepadAction inpAction) {
		// The action's int value is used directly as the list index, with no range check here.
		return this.m_InputK[(int) inpAction];
	}
	
	/// <summary>
	/// Sets the the current button assigned to a particular gamepad action.
	/// </summary>
	/// <param name="inpAction">Input action.</param>
	/// <param name="btn">New button value.</param>
	public void SetActionButton(E_GamepadAction inpAction, JoyInput btn) {
		this.m_InputK[(int) inpAction] = btn;
	}
	
	/// <summary>
	/// Sets the configuration using a specific gamepad name.
	/// </summary>
	/// <param name="gpadName">Gamepad's name.</param>
	public void SetConfig(string gpadName) {
		// The name is stored first so that Save and ResetToDefault target this gamepad, even when
		// defaults are applied.
		this.m_GamepadName = gpadName;
		InputConfig.Saver saver = new InputConfig.Saver();
		if (saver.HasSavedConfig(gpadName)) {
			// Saved entries take priority; actions missing from the saved data get this gamepad's
			// defaults.
			saver.Load(this, gpadName, this.m_DefaulMappings);
		} else {
			this.SetDefaultConfig(gpadName);
		}
	}
	
	/// <summary>
	/// Resets the config for the current gamepad to its defaults.
	/// </summary>
	public void ResetToDefault() {
		this.SetDefaultConfig(this.m_GamepadName);
	}
	
	/// <summary>
	/// Determines whether a gamepad with the specified gamepad name was never used before.
	/// </summary>
	/// <param name="gpadName">Gamepad's name.</param>
	public bool IsNewGamepad(string gpadName) {
		// A gamepad with built-in default mappings never counts as new, even if it was never
		// saved.
		if (this.m_DefaulMappings.HasConfig(gpadName)) {
			return false;
		}
		
		InputConfig.Saver saver = new InputConfig.Saver();
		return !saver.HasSavedConfig(gpadName);
	}
	
	/// <summary>
	/// Init this instance.
	/// </summary>
	private void Init() {
		this.m_InputK.Clear();
		// The action count of 28 is also hard-coded in SetDefaultConfig and in Saver; all of them
		// must agree.
		for (var i = 0; i < 28; i++) {
			this.m_InputK.Add(new JoyInput{
				key = E_KeyCode.None,
				joyAxis = E_Axis.NONE
			});
		}
	}
	
	/// <summary>
	/// Sets the default config for a particular gamepad name.
	/// </summary>
	/// <param name="gpadName">Gamepad's name.</param>
	private void SetDefaultConfig(string gpadName) {
		// The default array is read by action number, so it must hold at least 28 entries.
		var config = this.m_DefaulMappings.GetConfig(gpadName);
		for (var i = 0; i < 28; i++) {
			var input = (E_GamepadAction)i;
			this.SetActionButton(input, config[i]);
		}
	}
	
	/// <summary>
	/// This is the inner class to handle the config settings saving/loading.
	/// </summary>
	private class Saver {
		/// <summary>
		/// One settings file holds every gamepad; each one is stored under its own
		/// "gpad-&lt;name&gt;" key.
		/// </summary>
		private const string FILENAME = "gamepads";
		
		private IDictionary<string, JoyInput> m_Config;
		private UserSettings m_Settings;
		
		/// <summary>
		/// Get the save name.
		/// </summary>
		/// <param name="gpadName">Gamepad's name.</param>
		private static string SaveName(string gpadName) {
			// For example, "Default" becomes "gpad-Default".
			return "gpad-" + gpadName;
		}
		
		/// <summary>
		/// Determines if there is a saved config for a given gamepad name.
		/// </summary>
		/// <param name="gpadName">Gamepad's name.</param>
		public bool HasSavedConfig(string gpadName) {
			// Settings load on first use by this Saver; InputConfig creates a new Saver for each
			// call, so every call reloads them.
			if (m_Settings == null) {
				m_Settings = UserSettings.Load(CloudUser.Username, FILENAME);
			}
			return m_Settings.HasKey(SaveName(gpadName));
		}
		
		/// <summary>
		/// Saves a given input configuration to the user settings.
		/// </summary>
		/// <param name="inputConfig">Input configuration class.</param>
		/// <param name="gpadName">Gamepad's name.</param>
		public void Save(InputConfig inputConfig, string gpadName) {
			if (m_Settings == null) {
				m_Settings = UserSettings.Load(CloudUser.Username, FILENAME);
			}
			
			this.ConvertToDictionary(inputConfig);
			// This produces a JSON object keyed by action name. If an enum member is renamed, its
			// saved entry is ignored and that action falls back to its default.
			var saveText = JsonMapper.ToJson(this.m_Config);
			m_Settings.SetString(SaveName(gpadName), saveText);
			m_Settings.Save();
		}
		
		/// <summary>
		/// Loads the config for a given gamepad.
		/// </summary>
		/// <param name="inputConfig">Input configuration class.</param>
		/// <param name="gpadName">Gamepad's name.</param>
		/// <param name="defMappings">Gamepad's default mappings.</param>
		public void Load(InputConfig inputConfig, string gpadName, GamepadDefaultMappings defMappings) {
			if (m_Settings == null) {
				m_Settings = UserSettings.Load(CloudUser.Username, FILENAME);
			}
			
			// A missing key yields "{}", which parses to an empty map, so every action takes its
			// default.
			var saveText = m_Settings.GetString(SaveName(gpadName), "{}");
			this.m_Config = JsonMapper.ToObject<Dictionary<string, JoyInput>>(saveText);
			var defaults = defMappings.GetConfig(gpadName);
			this.ApplyToInput(inputConfig, defaults);
		}
		
		/// <summary>
		/// Converts the input configuration class to a dictionary, so that it can
		/// be easily serialized with JSON.
		/// </summary>
		/// <param name="inputConfig">Input configuration class.</param>
		private void ConvertToDictionary(InputConfig inputConfig) {
			this.m_Config = new Dictionary<string, JoyInput>();
			for (var i = 0; i < 28; i++) {
				var input = (E_GamepadAction)i;
				var btn   = inputConfig.GetActionButton(input);
				// Keys are action names, not numbers, so reordering the enum does not move saved
				// bindings to other actions.
				this.m_Config[input.ToString()] = btn;
			}
		}
		
		/// <summary>
		/// Aplies the current configuration to a given input configuration class.
		/// </summary>
		/// <param name="inputConfig">Input configuration class.</param>
		/// <param name="defaults">User's default mappings.</param>
		private void ApplyToInput(InputConfig inputConfig, JoyInput[] defaults) {
			for (var i = 0; i < 28; i++) {
				var input = (E_GamepadAction)i;
				
				if (this.m_Config.ContainsKey(input.ToString())) {
					var btn = this.m_Config[input.ToString()];
					inputConfig.SetActionButton(input, btn);
				}
				else {
					inputConfig.SetActionButton(input, defaults[i]);
				}
			}
		}
		
		private class CloudUser {
			public static string Username { 
				// Always "default", so all saves share one settings file regardless of the user.
				get { return "default"; }
			}
		}
	}
}
