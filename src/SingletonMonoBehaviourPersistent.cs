/*
 * Keeps one persistent instance of T across scene loads. Instance finds an existing T or spawns a
 * new GameObject holding one, Awake adopts the first instance and destroys later duplicates, and
 * when the kept instance is destroyed a flag makes Instance return null rather than spawn again.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviourPersistent<T> : MonoBehaviour where T : MonoBehaviour {

	private static T m_instance;
	private static bool m_notAvailable = false;
	protected abstract void BaseAwake();
	protected abstract void BaseDestroy();
	
	public static T Instance {
		get {
			if( m_instance == null ) {
				if( m_notAvailable ) {
					return null;
				}
				
				m_instance = (T)FindObjectOfType( typeof( T ) );
				
				if( m_instance == null ) {
					GameObject spawn = new GameObject( typeof( T ).Name );
					m_instance = spawn.AddComponent<T>();
				}
				DontDestroyOnLoad( m_instance.gameObject );
			}
			
			return m_instance;
		}
	}
	
	//--Inherited Methods--
	private void Awake() {
		if( m_instance == null ) {
			m_instance = ((object)this) as T;
			DontDestroyOnLoad( gameObject );
		} else if( this != m_instance ) {
			Destroy( gameObject ); //destroy if there is a 2nd persistent object
		}
		
		BaseAwake();
	}
	private void OnDestroy() {
		BaseDestroy();
		if( m_instance == this ) {
			// Without this flag, any later read of Instance would create a fresh object.
			m_notAvailable = true;
			m_instance = null;
		}
	}
}
