/*
 * Shows one hint at a time through the ShowStaticHint and HideStaticHint delegates, which other
 * code assigns. ShowHint starts a hint when none is shown, or replaces the shown one when the ID
 * differs and the priority is at least the last one. A coroutine hides the hint after HintTime
 * seconds and resets the stored ID and priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class StaticHint : SingletonMonoBehaviourPersistent<StaticHint> {
	public delegate void ShowStaticHintDelegate( int textID, bool force );
	public delegate void HideStaticHintDelegate();
	
	public ShowStaticHintDelegate ShowStaticHint;
	public HideStaticHintDelegate HideStaticHint;
	
	public enum E_HintPriority {
		Insignificant = -2,
		Low = -1,
		Medium = 0,
		High = 1,
		Immediate = 2
	}
	
	[SerializeField]
	private float HintTime = 6.5f;
	
	private bool m_CoroStarted;
	private int m_LastIndexUsed;
	private E_HintPriority m_LastPrioritySet;
	private bool m_IsEnabled = true; 
	
	public bool isShown {
		get {
			return m_CoroStarted;
		}
	}
	
	public bool isEnabled {
		get {
			return m_IsEnabled;
		}
		set {
			SetIsEnabled( value );
		}
	}
	
	public void ShowHint( int textID, bool force = false, E_HintPriority priority = E_HintPriority.Low ) { //Low by default
		if( ! m_IsEnabled ) {
			return;
		}
		if( ! m_CoroStarted ) {
			StartNewHint( textID, force );
			m_LastIndexUsed = textID;
			m_LastPrioritySet = priority;
		} else if( ! Equals( m_LastIndexUsed, textID ) && priority >= m_LastPrioritySet ) {
			StopLastHint();
			StartNewHint( textID, force );
			m_LastIndexUsed = textID;
			m_LastPrioritySet = priority;
		}
	}
	
	public void Reset() {
		StopLastHint();
		m_LastIndexUsed = -1;
		m_LastPrioritySet = E_HintPriority.Low; //The lowest priority
	}
	
	//--Inherited Methods--
	protected override void BaseAwake() {
		m_CoroStarted = false;
		m_LastIndexUsed = -1;
		m_LastPrioritySet = E_HintPriority.Low; //The lowest priority
	}
	protected override void BaseDestroy() { //Inherited
		StopLastHint();
	}
	//--Local Methods--
	private void StartNewHint( int textID, bool force ) {
		// With no show handler assigned, m_CoroStarted stays false, so the next ShowHint takes the
		// first branch again.
		if( ShowStaticHint != null ) {
			if (ShowStaticHint != null) {
				ShowStaticHint.Invoke(textID, force);
			}
			m_CoroStarted = true;
			StartCoroutine( _showHintForAWhile() );
		}
	}
	private void StopLastHint() {
		// Besides stopping the hide timer, this stops every other coroutine running on this
		// component.
		StopAllCoroutines();
		m_CoroStarted = false;
		if( HideStaticHint != null ) {
			HideStaticHint.Invoke();
		}
	}
	//--Corroutines-
	private IEnumerator _showHintForAWhile() {
		yield return new WaitForSeconds( HintTime );
		// For one frame the hint stays shown with Low stored, so any different ID at Low or above
		// replaces it.
		m_LastIndexUsed = -1;
		m_LastPrioritySet = E_HintPriority.Low; //The lowest priority
		yield return null;
		m_CoroStarted = false;
		if( HideStaticHint != null ) {
			HideStaticHint.Invoke();
		}
	}
	
	private void SetIsEnabled( bool enabled ) {
		// Only a true-to-false change calls Reset, so disabling twice hides the hint once.
		if( ! enabled && m_IsEnabled ) {
			Reset();
		}
		m_IsEnabled = enabled;
	}
}
