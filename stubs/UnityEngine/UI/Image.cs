// Part of the Unity engine stand-in: a uGUI image (its colour kept, not drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Image : UIBehaviour
	{
		[SerializeField]
		Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
