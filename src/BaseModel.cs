using UnityEngine;

// A kit's own behaviour: it hears the player's drags and its kit's animation parameters while enabled.
public class BaseModel : MonoBehaviour
{
	private Model m_Model;

	protected virtual void OnEnable()
	{
		m_Model = GameObjectUtils.GetFirstComponentUpward<Model>(gameObject);
		if (m_Model != null)
		{
			m_Model.AnimParamChanged += AnimParamChanged;
		}
		if (Player.Instance != null)
		{
			Player.Instance.DragBegins += DragBegins;
		}
	}

	protected virtual void OnDisable()
	{
		if (m_Model != null)
		{
			m_Model.AnimParamChanged -= AnimParamChanged;
		}
		if (Player.Instance != null)
		{
			Player.Instance.DragBegins -= DragBegins;
		}
	}

	protected virtual void DragBegins(Group originalGroup, Group draggedGroup)
	{
	}

	public virtual void AnimParamChanged(AnimParam param, bool requiredStateChanged)
	{
	}
}
