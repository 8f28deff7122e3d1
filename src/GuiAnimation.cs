using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

/// <summary>
/// Базовый класс аниматора
/// </summary>
public abstract class GuiAnimation : MonoBehaviour
{
    /// <summary>
    /// Тип ожидающего для запуска аниматора
    /// </summary>
    [Flags]
    public enum WaitForType
    {
        /// <summary>
        /// Values are matched exactly by the switch in CollectPausers, so ForegoingAnimation (0x03)
        /// is its own case and not read as Parent plus ForegoingSibling.
        /// </summary>
        None = 0x00,
        Parent = 0x01,
        ForegoingSibling = 0x02,
        ForegoingAnimation = 0x03
    }

    /// <summary>
    /// Условие для запуска аниматора
    /// </summary>
    [SerializeField] private WaitForType m_WaitFor = WaitForType.None;

    /// <summary>
    /// Прогресс для запуска
    /// </summary>
    [SerializeField] [Range(0, 1)] private float m_WaitUntilProgress = 1;

    /// <summary>
    /// Вид зацикливания
    /// </summary>
    [SerializeField] private LoopType m_LoopType = LoopType.Restart;

    /// <summary>
    /// Количество зацикливаний
    /// </summary>
    [SerializeField] private int m_Loops = 1;

    /// <summary>
    /// Тип анимации
    /// </summary>
    [SerializeField] private EaseType m_Easing = EaseType.EaseOutQuad;

    /// <summary>
    /// Связанный игровой объект
    /// </summary>
    private GameObject m_GameObject;

    /// <summary>
    /// Аниматоры, от которых зависит данный аниматор
    /// </summary>
    private FastList<GuiAnimation> m_Pausers = new FastList<GuiAnimation>();

    /// <summary>
    /// GUI-поведение
    /// </summary>
    private GuiBehaviour m_Behaviour;

    /// <summary>
    /// Анимация
    /// </summary>
    private Tweener m_Tweener;

    /// <summary>
    /// Отложено ли воспроизведение
    /// </summary>
    private bool m_DelayedPlay;

    /// <summary>
    /// Был ли вызван Initialize?
    /// </summary>
    private bool m_IsInitialized;

    /// <summary>
    /// GUI-поведение
    /// </summary>
    public GuiBehaviour Behaviour
    {
        // Lazily cached and cleared in OnEnable, so a re-enabled animator fetches the GuiBehaviour
        // again.
        get
        {
            if (object.Equals(m_Behaviour, null))
            {
                m_Behaviour = GetComponent<GuiBehaviour>();
            }
            
            return m_Behaviour;
        }
    }
    
    /// <summary>
    /// Условие для запуска аниматора
    /// </summary>
    public WaitForType WaitFor
    {
        get { return m_WaitFor; }
        set { m_WaitFor = value; }
    }
    
    /// <summary>
    /// Количество зацикливаний
    /// </summary>
    public int Loops
    {
        get { return m_Loops; }
        set { m_Loops = value; }
    }
    
    /// <summary>
    /// Вид зацикливания
    /// </summary>
    public LoopType LoopType
    {
        get { return m_LoopType; }
        set { m_LoopType = value; }
    }
    
    /// <summary>
    /// Тип анимации
    /// </summary>
    public EaseType Easing
    {
        get { return m_Easing; }
        set { m_Easing = value; }
    }

    /// <summary>
    /// Воспроизводится ли в данный момент
    /// </summary>
    public bool IsPlaying
    {
        // No tweener counts as not playing; OnTweenComplete clears the tweener when it finishes.
        get { return (m_Tweener != null) ? !m_Tweener.isComplete : false; }
    }

    /// <summary>
    /// Находится ли анимация на паузе
    /// </summary>
    public bool IsPaused
    {
        get
        {
            const bool b = true;
            return (m_Tweener != null) ? m_Tweener.isPaused == b : false;
        }
    }

    /// <summary>
    /// Закончилась ли анимация?
    /// </summary>
    public bool IsComplete
    {
        get
        {
            const bool b = true;
            // No tweener counts as complete, so an animator that never started or already finished
            // never blocks its dependants.
            return (m_Tweener != null) ? m_Tweener.isComplete == b : true;
        }
    }

    /// <summary>
    /// Позиция
    /// </summary>
    public float Position
    {
        get
        {
            // Fraction of the full duration across all loops; for example 3 loops of 1 s with 1.5
            // s elapsed gives 0.5. A zero duration gives 0.
            return (m_Tweener != null && m_Tweener.fullDuration > 0) ? 
                m_Tweener.fullElapsed / m_Tweener.fullDuration : 0;
        }
    }

    /// <summary>
    /// При обновлении анимации
    /// </summary>
    protected virtual void OnUpdate(){}

    /// <summary>
    /// При завершении анимации
    /// </summary>
    protected virtual void OnComplete(){}
    
    /// <summary>
    /// При сбросе анимации (деактивация)
    /// </summary>
    protected virtual void OnReset(){}
    
    /// <summary>
    /// Активация анимирования
    /// </summary>
    public void Play()
    {
        // Already running; Restart is the way to start it over.
        if (base.enabled) return;
        Initialize();

        // An inactive object gets no OnEnable, so the start is remembered and replayed later
        // through DelayedPlay_Internal.
        if (!gameObject.activeInHierarchy)
        {
            m_DelayedPlay = true;
            base.enabled = false;
        }
        else
        {
            m_DelayedPlay = false;
            base.enabled = true;
        }
    }

    /// <summary>
    /// Повторный запуск анимирования
    /// </summary>
    public void Restart()
    {
        Initialize();
        if (!gameObject.activeInHierarchy)
        {
            m_DelayedPlay = true;
            base.enabled = false;
        }
        else
        {
            m_DelayedPlay = false;
            // Disabling first runs OnDisable, which completes and resets the current tween;
            // enabling then runs OnEnable, which starts a new one.
            base.enabled = false;
            base.enabled = true;
        }
    }

    /// <summary>
    /// Быстрое окончательное завершение анимация
    /// </summary>
    public void Complete()
    {
        if (m_Tweener == null) return;
        if (IsComplete) return;
        // A paused tween is resumed before it is forced to its end.
        if (IsPaused) m_Tweener.Play();
        CompleteAnimation();
    }

    /// <summary>
    /// Остановка анимирования
    /// </summary>
    public void Stop()
    {
        m_DelayedPlay = false;
        base.enabled = false;
    }

    /// <summary>
    /// Внутренний метод отложенного запуска
    /// </summary>
    internal void DelayedPlay_Internal()
    {
        if (m_DelayedPlay) Play();
    }

	/// <summary>
	/// Hides enabled behind a compile error so callers go through Play, Restart, Complete and Stop;
	/// the class itself uses base.enabled.
	/// </summary>
	[Obsolete("Use public interface (Play(), Restart(), Complete(), Stop()) instead", true)]
    new public bool enabled
    {
        get { return base.enabled; }
        set { base.enabled = value; }
    }

    /// <summary>
    /// Игровой объект, к которому прикреплён данный Behaviour
    /// </summary>
    new public GameObject gameObject
    {
        // Null until Initialize runs; Awake, Play and Restart all call it first.
        get { return m_GameObject; }
    }

    /// <summary>
    /// MonoBehaviour:Awake
    /// </summary>
    private void Awake()
    {
        Initialize();
        // The enabled state set in the inspector becomes a pending play. Disabling here stops
        // OnEnable from starting the tween, so it starts only through Play or
        // DelayedPlay_Internal.
        m_DelayedPlay = base.enabled;
        base.enabled = false;
    }
    
    /// <summary>
    /// MonoBehaviour:Update
    /// </summary>
    private void Update()
    {
        // Nothing to wait for; the tween is already running.
        if (m_Pausers.Count == 0) return;
        
        int count = 0;
        for (int i = 0, imax = m_Pausers.Count; i < imax; ++i)
        {
            GuiAnimation pauser = m_Pausers[i];
            // A pauser releases this one when it is complete, or when it is running and has
            // reached m_WaitUntilProgress. A paused pauser always blocks. With 0.5, the tween
            // starts once every predecessor is halfway.
            if (pauser.IsComplete)
            {
                ++count;
                continue;
            }
            
            if (pauser.IsPaused) continue;
            if (pauser.Position < m_WaitUntilProgress) continue;
            
            ++count;
        }
        
        if (count != m_Pausers.Count) return;
        m_Tweener.Play();
        m_Pausers.Clear();
    }
    
    /// <summary>
    /// MonoBehaviour:OnEnable
    /// </summary>
    private void OnEnable()
    {
        // Обнуляем кеш
        m_Behaviour = null;
        StartAnimation();
    }
    
    /// <summary>
    /// MonoBehaviour:OnDisable
    /// </summary>
    private void OnDisable()
    {
        CompleteAnimation();
        OnReset();
    }

    /// <summary>
    /// Обновление анимации
    /// </summary>
    private void OnTweenUpdate()
    {
        OnUpdate();
    }

    /// <summary>
    /// Завершение анимации
    /// </summary>
    private void OnTweenComplete()
    {
        OnComplete();
        // Clearing the tweener lets the next OnEnable build a new one.
        m_Tweener = null;
        m_Pausers.Clear();
        Behaviour.SetHasChanged(true, true);
    }

    /// <summary>
    /// Провести инициализацию
    /// </summary>
    private void Initialize()
    {
        if (m_IsInitialized) return;
        
        // Кешируем игровой объект
        m_GameObject = base.gameObject;
        m_IsInitialized = true;
    }

    /// <summary>
    /// Начать анимацию
    /// </summary>
    private void StartAnimation()
    {
        // A tweener still exists, so the animation is already started.
        if (m_Tweener != null) return;
        
        // Начинаем анимацию
        m_Tweener = OnStart();
        // OnStart may return null when there is nothing to animate.
        if (m_Tweener == null) return;
        
        // Zero loops is treated as one; other values, including -1, pass to HOTween as they are.
        m_Tweener.loops = m_Loops != 0 ? m_Loops : 1;
        m_Tweener.loopType = m_LoopType;
        m_Tweener.easeType = m_Easing;
        
        // OnUpdate runs at the end of each loop and once right away, not every frame.
        m_Tweener.ApplyCallback(CallbackType.OnStepComplete, OnTweenUpdate);
        m_Tweener.ApplyCallback(CallbackType.OnComplete, OnTweenComplete);
        
        OnTweenUpdate();
        CollectPausers();
        
        // Held paused until Update finds that all pausers allow it to start.
        if (m_Pausers.Count > 0)
        {
            m_Tweener.Pause();
        }
    }

    /// <summary>
    /// Завершить анимацию немедленно
    /// </summary>
    private void CompleteAnimation()
    {
        if (m_Tweener == null) return;
        
        // An endless loop (-1) is rewound and limited to one loop so that HOTween.Complete has an
        // end to jump to.
        if (m_Loops == -1 && m_Tweener.target != null)
        {
            m_Tweener.Rewind();
            m_Tweener.loops = 1;
        }
        
        HOTween.Complete(m_Tweener);
        OnComplete();
    }

    /// <summary>
    /// Сформировать список аниматоров, от которых зависит запуск этого
    /// </summary>
    private void CollectPausers()
    {
        // Pausers are rebuilt on every start.
        m_Pausers.Clear();
        
        GuiAnimation[] animations = null;
        switch (WaitFor)
        {
            case WaitForType.Parent:
                // Climbs the ancestors and stops at the first one that has any animations.
                for (GuiBehaviour behaviour = Behaviour.Parent;
                    behaviour != null && (animations == null || animations.Length == 0);
                    animations = behaviour.Animations , behaviour = behaviour.Parent)
                {
                }
                break;

            case WaitForType.ForegoingSibling:
                Transform parenttf = transform;
                Transform thisparenttf = parenttf.parent;
                if (thisparenttf == null) return;

                // Собираем список и сортируем его алфавитным образом
                var behaviours = new System.Collections.Generic.List<GuiBehaviour>();
                foreach (Transform childtf in thisparenttf)
                {
                    var childbehaviour = childtf.GetComponent<GuiBehaviour>();
                    if (childbehaviour == null) continue;

                    behaviours.Add(childbehaviour);
                }
                // Siblings are ordered by Name, not by hierarchy order.
                behaviours.Sort((x,y) => StringExtension.FastCompareTo(x.Name, y.Name));

                // Ищем аниматоры
                foreach (GuiBehaviour behaviour in behaviours)
                {
                    // Only siblings sorted before this one count; the last of them that has
                    // animations is used.
                    if (behaviour == Behaviour) break;

                    var anims = behaviour.Animations;
                    if (anims == null || anims.Length == 0) continue;

                    animations = anims;
                }
                break;

            case WaitForType.ForegoingAnimation:
                animations = Behaviour.Animations;
                break;
        }

        if (animations == null || animations.Length == 0) return;
        foreach (GuiAnimation animation in animations)
        {
            // For the own list, only animators listed before this one are waited for. Lists from
            // other objects do not contain this animator, so all of their entries are added.
            if (animation == this) break;
            m_Pausers.Add(animation);
        }
    }

    /// <summary>
    /// Стартовая анимация TweenSystem
    /// </summary>
    /// <returns></returns>
    protected abstract Tweener OnStart();
}
