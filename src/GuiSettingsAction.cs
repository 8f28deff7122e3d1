/*
 * Empty component that only requires a GuiButton on its object.
 */
using UnityEngine;
[RequireComponent(typeof(GuiButton))]
public class GuiSettingsAction : MonoBehaviour
{
}
