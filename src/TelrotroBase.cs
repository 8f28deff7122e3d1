/*
 * Unity base component whose Awake enables three log groups and, on a device whose model and GPU
 * names match a SHIELD Tablet with Tegra, switches to the quality level named for it.
 */
using UnityEngine;

public class TelrotroBase : MonoBehaviour
{
    public TelrotroBase ()
    {

    }
    public static bool VRMode = false;
	
	protected void Awake() {
		if (!Log.IsGroupEnabled(LogGroup.Telrotro)) Log.EnableGroup(LogGroup.Telrotro);
        if (!Log.IsGroupEnabled(LogGroup.TextDatabase)) Log.EnableGroup(LogGroup.TextDatabase);
        if (!Log.IsGroupEnabled(LogGroup.AnimEvents)) Log.EnableGroup(LogGroup.AnimEvents);

        bool shield_tablet = 
            SystemInfo.deviceModel.Contains("SHIELD Tablet")
            && SystemInfo.graphicsDeviceName.Contains("Tegra")
            ;
        if (shield_tablet) {
            string[] q_names = QualitySettings.names;
            int level = QualitySettings.GetQualityLevel();
            // Counts down from the last index, so the highest matching level wins; with no match,
            // level keeps the current value.
            for (int i=q_names.Length; i-->0;) {
                if (q_names[i].Contains("Telrotro Shield Tablet")) {
                    level = i;
                    break;
                }
            }
            if (level != QualitySettings.GetQualityLevel()) {
                // Passing false leaves Unity's expensive changes, such as anti-aliasing,
                // unapplied.
                QualitySettings.SetQualityLevel(level, false);
            }
        }

	}
}
