// Part of the Unity engine stand-in: the uGUI grid its items are parented to (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class GridLayoutGroup : UIBehaviour
	{
	}
}
