// Unity engine stand-in: UnityEngine.Behaviour (a component that can be enabled and disabled).
namespace UnityEngine {

	public class Behaviour : Component {
		internal bool m_Enabled = true;

		internal override bool IsEnabled { get { return m_Enabled; } }

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (m_GameObject == null || m_GameObject.m_Dormant || !m_Awoken || !m_GameObject.activeInHierarchy)
					return;
				if (value)
					Engine.Wake(this);
				else
					Engine.Disable(this);
			}
		}
	}
}
