/*
 * Drives an on-screen gizmo for placing, moving, rotating and sizing a sticker projected onto the
 * model by the sticker camera. Touch events run DoEditBegin, then DoMove or DoRotateAndSize, then
 * DoEditEnd. After each change, UpdateSticker aligns the projector to the gizmo's screen center
 * and writes the result to the shared StickerShop workbench, while UpdateLayout shows or hides
 * buttons and fades labels. m_StickerSize and m_StickerRotation hold the committed projector
 * values, and the gizmo's own width and rotation express the change in progress relative to them.
 * AlignToSticker flies the orbit camera to a stored sticker, and the gizmo tracks it on the way.
 */
using System;
using UnityEngine;

public sealed class GuiStickerGizmo : GuiControl
{
	/// <summary>
	/// Holds the state of one drag, from DoEditBegin until DoEditEnd; OnHidden also clears IsActive
	/// and IsMoving.
	/// </summary>
	private struct EditInfo
	{
		public bool IsActive;

		/// <summary>
		/// Set when the drag starts on another control; DoMove then follows the raw pointer without
		/// clamping until the pointer enters the allowed area.
		/// </summary>
		public bool IsGhost;

		public bool IsMoving;

		/// <summary>
		/// True for drags that start on the gizmo body or the rotate/scale button; only these
		/// restart the label-hide timer.
		/// </summary>
		public bool ReportTouch;

		/// <summary>
		/// Added to the touch point to get the controlled point: the gizmo center when moving, or a
		/// point level with the right edge when rotating or sizing.
		/// </summary>
		public Vector2 DragOffset;

		/// <summary>
		/// Ramps by 0.005 per event while the pointer is held outside the allowed area, up to 1,
		/// and scales the orbit camera pan step; it returns to 0 once the pointer is inside.
		/// </summary>
		public float CameraPanDelta;

		/// <summary>
		/// Canvas rect that bounds the gizmo center during moves; it also caps the width in
		/// DoRotateAndSize and is set through Boundaries.
		/// </summary>
		public Rect Bundaries;

		public bool IsRotatingOrSizing => IsActive && !IsMoving;
	}

	/// <summary>
	/// IsActive lasts while AlignToSticker_Coroutine runs. IsCentered is set by a position reset or
	/// a finished alignment, and cleared by a committed move or by hiding.
	/// </summary>
	private struct AlignInfo
	{
		public bool IsActive;

		public bool IsCentered;
	}

	private GuiButton m_ButtonApply;

	private GuiButton m_ButtonDelete;

	private GuiButton m_ButtonLayerUp;

	private GuiButton m_ButtonLayerDown;

	private GuiButton m_ButtonRotateScale;

	private GuiToggle m_ButtonPassThrough;

	private GuiToggle m_ButtonTwins;

	private GuiToggle m_ButtonMirror;

	/// <summary>
	/// Seconds of no touches before ResetWasTouched fades the labels back in; at zero or below no
	/// timer runs, and only OnVisible clears the flag.
	/// </summary>
	[SerializeField]
	private float m_UnhideLabelsDelay = 15f;

	private GuiImage m_ThumbImage;

	/// <summary>
	/// Every GuiText child, but UpdateLayout animates only those that carry a
	/// GuiTransformInterpolator.
	/// </summary>
	private GuiText[] m_Labels;

	/// <summary>
	/// Sticker camera taken from GameCamera; when it is null, event handling, UpdateSticker and
	/// AlignToSticker do nothing.
	/// </summary>
	private Camera m_Projector;

	private bool m_IsTutorialActive;

	/// <summary>
	/// While true, labels fade out; SetWasTouched sets it and the timed ResetWasTouched or
	/// OnVisible clears it.
	/// </summary>
	private bool m_WasTouched;

	/// <summary>
	/// Gizmo width captured on layout change; it sets the hit radius and is the baseline for the
	/// size ratio in UpdateSticker.
	/// </summary>
	private float m_DefaultSize;

	/// <summary>
	/// Smallest gizmo width when shrinking: 10% of canvas width, but never below 100, so a
	/// 1920-wide canvas gives 192 and an 800-wide one gives 100.
	/// </summary>
	private float m_MinSize;

	/// <summary>
	/// Committed projector orthographic size; during a rotate or size drag, the live size is this
	/// value times the width ratio.
	/// </summary>
	private float m_StickerSize = 1f;

	/// <summary>
	/// Committed projector roll in degrees; the gizmo's own rotation is added to it.
	/// </summary>
	private float m_StickerRotation;

	private Paint m_Paint;

	private EditInfo m_EditInfo = default(EditInfo);

	private AlignInfo m_AlignInfo = default(AlignInfo);

	/// <summary>
	/// Frame count at which the delayed render texture was last processed; it stays -1 until that
	/// first happens.
	/// </summary>
	private int m_DelayedStaticRenderFinishedFrame = -1;

	public int StickerId
	{
		get
		{
			// -1 means no sticker is being edited, and it also covers a missing workbench.
			return (Workbench != null) ? Workbench.ActiveStickerId : (-1);
		}
		set
		{
			SetStickerId(value);
		}
	}

	public bool IsEditing => (Workbench != null) ? Workbench.IsEditing : false;

	public bool IsTutorialActive
	{
		set
		{
			SetIsTutorialActive(value);
		}
	}

	public Paint Paint
	{
		get
		{
			return m_Paint;
		}
		set
		{
			SetPaint(value);
		}
	}

	public Material ThumbMaterial
	{
		get
		{
			return m_ThumbImage.Material;
		}
		set
		{
			m_ThumbImage.Material = value;
		}
	}

	public Rect ThumbMapping
	{
		get
		{
			return m_ThumbImage.Mapping;
		}
		set
		{
			m_ThumbImage.Mapping = value;
		}
	}

	public bool IsCentered => m_AlignInfo.IsCentered;

	public Rect Boundaries
	{
		set
		{
			m_EditInfo.Bundaries = value;
		}
	}

	public override Vector2 TouchAreaScale
	{
		get
		{
			// Always one and the setter ignores its value, because hit testing uses the circle in
			// OnCanHandleEvent.
			return Vector2.one;
		}
		set
		{
		}
	}

	public int DelayedStaticRenderFinishedFrame => m_DelayedStaticRenderFinishedFrame;

	private StickerShop.ModelWorkbench Workbench => StickerShop.Workbench;

	public event Action EditationFinished;

	public Coroutine AlignToCenter()
	{
		// When hidden, the gizmo only snaps to the canvas center; when visible, it realigns to the
		// current sticker unless a drag or an alignment is already running.
		if (!IsVisible)
		{
			ResetTransforms(position: true, rotation: false, size: false);
		}
		else if (!m_AlignInfo.IsActive && !m_EditInfo.IsActive)
		{
			return Coroutines.Start(AlignToSticker_Coroutine(StickerId));
		}
		return null;
	}

	public Coroutine AlignToSticker(int stickerId)
	{
		// Ids outside the workbench range, or a missing projector, return null. Unlike
		// AlignToCenter, this does not check for an active drag.
		if (stickerId < 0)
		{
			return null;
		}
		if (stickerId >= Workbench.Count)
		{
			return null;
		}
		if (m_Projector == null)
		{
			return null;
		}
		return Coroutines.Start(AlignToSticker_Coroutine(stickerId));
	}

	public void ResetTransforms(bool position, bool rotation, bool size)
	{
		if (position)
		{
			// Restores the default size and zero rotation, centered on the canvas.
			ResetGizmoTransforms(base.GuiTransform.Canvas.Size * 0.5f);
			m_AlignInfo.IsCentered = true;
		}
		if (rotation)
		{
			m_StickerRotation = 0f;
			base.GuiTransform.LocalRotation = 0f;
		}
		if (size)
		{
			m_StickerSize = 1f;
			// The projector size is set directly as well; UpdateSticker below then recomputes the
			// projector from the reset values.
			m_Projector.orthographicSize = 1f;
		}
		UpdateLayout();
		UpdateSticker();
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		m_ButtonApply = GetChild<GuiButton>("button_Apply", recursive: true);
		m_ButtonDelete = GetChild<GuiButton>("button_Delete", recursive: true);
		m_ButtonLayerUp = GetChild<GuiButton>("button_Up", recursive: true);
		m_ButtonLayerDown = GetChild<GuiButton>("button_Down", recursive: true);
		m_ButtonRotateScale = GetChild<GuiButton>("button_RotateScale", recursive: true);
		m_ButtonPassThrough = GetChild<GuiToggle>("toggle_PassThrough", recursive: true);
		m_ButtonTwins = GetChild<GuiToggle>("toggle_Twins", recursive: true);
		m_ButtonMirror = GetChild<GuiToggle>("toggle_Mirror", recursive: true);
		m_ThumbImage = GetChild<GuiImage>("image_Sticker", recursive: true);
		m_Labels = GetChildren<GuiText>(includeSelf: false);
		m_Projector = ((GameCamera.Instance != null) ? GameCamera.Instance.StickerCamera : null);
		// Keeps m_DefaultSize and m_MinSize in step with the canvas.
		base.GuiTransform.Canvas.LayoutChanged += OnLayoutChanged;
		m_ButtonApply.Released += OnApplyClicked;
		m_ButtonDelete.Released += OnDeleteClicked;
		m_ButtonLayerUp.Released += OnLayerUpClicked;
		m_ButtonLayerDown.Released += OnLayerDownClicked;
		// The rotate/scale button reports on Pressed rather than Released, so labels start hiding
		// as the drag begins.
		m_ButtonRotateScale.Pressed += OnButtonClicked;
		m_ButtonPassThrough.Released += OnButtonClicked;
		m_ButtonPassThrough.ValueChanged += OnToggleChanged;
		m_ButtonTwins.Released += OnButtonClicked;
		m_ButtonTwins.ValueChanged += OnToggleChanged;
		m_ButtonMirror.Released += OnButtonClicked;
		m_ButtonMirror.ValueChanged += OnToggleChanged;
		m_ButtonRotateScale.InputOpacity = E_InputOpacity.Transparent;
		m_ThumbImage.IsVisible = false;
	}

	protected override void OnDeinitialize()
	{
		base.GuiTransform.Canvas.LayoutChanged -= OnLayoutChanged;
		m_ButtonApply.Released -= OnApplyClicked;
		m_ButtonDelete.Released -= OnDeleteClicked;
		m_ButtonLayerUp.Released -= OnLayerUpClicked;
		m_ButtonLayerDown.Released -= OnLayerDownClicked;
		m_ButtonRotateScale.Pressed -= OnButtonClicked;
		m_ButtonPassThrough.Released -= OnButtonClicked;
		m_ButtonPassThrough.ValueChanged -= OnToggleChanged;
		m_ButtonTwins.Released -= OnButtonClicked;
		m_ButtonTwins.ValueChanged -= OnToggleChanged;
		m_ButtonMirror.Released -= OnButtonClicked;
		m_ButtonMirror.ValueChanged -= OnToggleChanged;
		base.OnDeinitialize();
	}

	protected override void OnVisible()
	{
		base.OnVisible();
		m_WasTouched = false;
		GameCamera.Instance.CameraTransformUpdate += OnCameraChanged;
		UpdateSticker(resetIntersectionData: true);
		UpdateLayout();
	}

	protected override void OnHidden()
	{
		// Stops coroutines registered to this control, such as the wait for the delayed render.
		Coroutines.Stop(this);
		if (GameCamera.Instance != null)
		{
			GameCamera.Instance.CameraTransformUpdate -= OnCameraChanged;
		}
		if (Player.Instance != null)
		{
			// Clears the orbit camera target offset that SetCameraOrbitTarget may have set.
			Player.Instance.BlackBoard.Desire.OrbitCamera.TargetOffset = new BlackBoard.S_TargetOffset
			{
				Offset = Vector3.zero,
				CameraReadingValues = true
			};
		}
		// Resetting the toggles fires OnToggleChanged, and UpdateSticker returns early unless a
		// sticker is still being edited.
		m_ButtonPassThrough.Value = false;
		m_ButtonTwins.Value = false;
		m_ButtonMirror.Value = false;
		m_EditInfo.IsActive = false;
		m_EditInfo.IsMoving = false;
		m_AlignInfo.IsActive = false;
		m_AlignInfo.IsCentered = false;
		m_ThumbImage.IsVisible = false;
		if (!IsQuitting)
		{
			ResetTransforms(position: true, rotation: false, size: false);
		}
		base.OnHidden();
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
		if (m_EditInfo.IsActive)
		{
			// While a drag is in progress the tint alpha is halved, so 1 becomes 0.5.
			GuiContext.TintColor.a *= 0.5f;
		}
	}

	protected override bool OnCanHandleEvent(ref Vector2 point)
	{
		// Circular hit test with radius half the default size: a default of 200 accepts points up
		// to 100 from the center, however far the gizmo has been scaled.
		float num = m_DefaultSize * 0.5f;
		return Vector2.Distance(base.GuiTransform.Position.center, point) <= num;
	}

	protected override bool OnAllowGainFocus(GuiControl control)
	{
		// Lets any control except this gizmo take focus.
		return control != this;
	}

	protected override void OnHandleEvent()
	{
		if (m_Projector == null)
		{
			return;
		}
		bool flag = false;
		switch (GuiEvent.Current.EventType)
		{
		case GuiEvent.Type.TouchBegin:
		case GuiEvent.Type.TouchMoved:
		case GuiEvent.Type.TouchStationary:
			// The first touch event of a drag only starts the edit. Later events move it or rotate
			// and size it, depending on what was grabbed.
			if (!m_EditInfo.IsActive)
			{
				DoEditBegin();
				UpdateLayout();
			}
			else if (m_EditInfo.IsMoving)
			{
				DoMove();
			}
			else
			{
				DoRotateAndSize();
			}
			if (m_EditInfo.ReportTouch)
			{
				SetWasTouched();
			}
			// The projector is realigned after every touch event, so the sticker follows the drag
			// live.
			UpdateSticker();
			flag = true;
			break;
		case GuiEvent.Type.TouchCanceled:
		case GuiEvent.Type.TouchEnd:
		{
			// Ending commits the drag; drags that started on the gizmo or its rotate button also
			// restart the label-hide timer.
			bool reportTouch = m_EditInfo.ReportTouch;
			DoEditEnd();
			if (reportTouch)
			{
				SetWasTouched();
			}
			UpdateLayout();
			flag = true;
			break;
		}
		}
		// The |= keeps the event used if it was already marked so before.
		GuiEvent.Current.Used |= flag;
	}

	private void OnLayoutChanged(ref Rect previous, ref Rect current)
	{
		m_DefaultSize = base.GuiTransform.Position.width;
		m_MinSize = Mathf.Max(base.GuiTransform.Canvas.Size.x * 0.1f, 100f);
	}

	/// <summary>
	/// Any camera movement hides the labels and realigns the projector with fresh intersection
	/// data.
	/// </summary>
	private void OnCameraChanged(Camera camera)
	{
		SetWasTouched();
		UpdateSticker(resetIntersectionData: true);
	}

	private void OnApplyClicked(GuiButton button)
	{
		SetWasTouched();
		// Setting -1 stops editing and raises EditationFinished through SetStickerId.
		StickerId = -1;
	}

	private void OnDeleteClicked(GuiButton button)
	{
		// DoEditEnd also calls this, with a null button, when a move ends off the model; it raises
		// EditationFinished but leaves StickerId as it is.
		if (IsEditing)
		{
			Workbench.Delete();
			if (this.EditationFinished != null)
			{
				this.EditationFinished();
			}
		}
	}

	private void OnLayerUpClicked(GuiButton button)
	{
		if (IsEditing)
		{
			Workbench.MoveUp();
			SetWasTouched();
			UpdateLayout();
		}
	}

	private void OnLayerDownClicked(GuiButton button)
	{
		if (IsEditing)
		{
			Workbench.MoveDown();
			SetWasTouched();
			UpdateLayout();
		}
	}

	private void OnButtonClicked(GuiButton button)
	{
		SetWasTouched();
		UpdateLayout();
	}

	private void OnToggleChanged(GuiToggle toggle)
	{
		// Sends the new pass-through, twins and mirror states to the workbench through
		// UpdateSticker.
		UpdateSticker();
	}

	private void SetStickerId(int stickerId)
	{
		// Does nothing when the id is unchanged; otherwise the current sticker always stops
		// editing first.
		if (stickerId != StickerId)
		{
			Workbench.StopEditing();
			if (stickerId != -1)
			{
				Workbench.StartEditing(stickerId, !IsVisible);
				if (!IsVisible)
				{
					// While hidden, this waits for the gizmo to become visible before processing
					// the delayed render texture.
					Coroutines.Start(this, ProcessDelayedStaticRender_Coroutine());
				}
			}
			else if (this.EditationFinished != null)
			{
				this.EditationFinished();
			}
			SetHasChanged(clearContents: false, updateLayout: true);
		}
	}

	private void SetPaint(Paint paint)
	{
		m_Paint = paint;
		UpdateSticker();
	}

	private void SetIsTutorialActive(bool state)
	{
		if (m_IsTutorialActive != state)
		{
			m_IsTutorialActive = state;
			UpdateLayout();
		}
	}

	private void SetWasTouched()
	{
		m_WasTouched = true;
		if (m_UnhideLabelsDelay > 0f)
		{
			// Each touch cancels the pending reset, so labels return only after the full delay
			// with no touches. Invoke goes by method name, so renaming ResetWasTouched breaks it.
			CancelInvoke("ResetWasTouched");
			Invoke("ResetWasTouched", m_UnhideLabelsDelay);
		}
	}

	private void ResetWasTouched()
	{
		if (m_WasTouched)
		{
			m_WasTouched = false;
			UpdateLayout();
		}
	}

	private void DoEditBegin()
	{
		if (m_EditInfo.IsActive)
		{
			return;
		}
		Rect position = base.GuiTransform.Position;
		// A touch on the gizmo body moves it, and the offset keeps the grab point fixed: center
		// (500,300) touched at (520,310) gives an offset of (-20,-10).
		if (GuiEvent.Current.OriginalTarget == this)
		{
			m_EditInfo.IsMoving = true;
			m_EditInfo.ReportTouch = true;
			m_EditInfo.DragOffset.x = position.center.x - GuiEvent.Current.Point.x;
			m_EditInfo.DragOffset.y = position.center.y - GuiEvent.Current.Point.y;
		}
		else if (GuiEvent.Current.OriginalTarget == m_ButtonRotateScale)
		{
			m_EditInfo.IsMoving = false;
			m_EditInfo.ReportTouch = true;
			// The offset is measured to the right edge, so the rotation and size that follow are
			// computed from the edge rather than from the exact touch point.
			m_EditInfo.DragOffset.x = position.xMax - GuiEvent.Current.Point.x;
			m_EditInfo.DragOffset.y = position.center.y - GuiEvent.Current.Point.y;
		}
		else
		{
			// A drag that began on another control becomes a ghost move, placed a quarter of the
			// gizmo height from the pointer in y.
			m_EditInfo.IsGhost = true;
			m_EditInfo.IsMoving = true;
			m_EditInfo.ReportTouch = false;
			m_EditInfo.DragOffset.x = 0f;
			m_EditInfo.DragOffset.y = position.height * -0.25f;
			GuiEvent.Current.TakeOver(this);
		}
		m_EditInfo.IsActive = true;
	}

	private void DoEditEnd()
	{
		if (m_EditInfo.IsActive)
		{
			if (m_EditInfo.IsRotatingOrSizing)
			{
				// Commits the projector's current size and roll as the new baseline, then returns
				// the gizmo to default size and zero rotation at its current center, so the change
				// is not counted twice.
				m_StickerSize = m_Projector.orthographicSize;
				m_StickerRotation = m_Projector.transform.localRotation.eulerAngles.z;
				ResetGizmoTransforms(base.GuiTransform.Position.center);
			}
			else if (!DoesIntersectModel())
			{
				// A move that ends with the center ray missing the model deletes the sticker and
				// clears the camera pan.
				OnDeleteClicked(null);
				Player.Instance.BlackBoard.Desire.OrbitCamera.PanOffset = Vector2.zero;
			}
			else
			{
				SetCameraOrbitTarget(StickerId);
				m_AlignInfo.IsCentered = false;
			}
			m_EditInfo.IsActive = false;
			m_EditInfo.IsGhost = false;
			m_EditInfo.IsMoving = false;
		}
	}

	private void DoMove()
	{
		if (!m_EditInfo.IsActive)
		{
			return;
		}
		Rect position = base.GuiTransform.Position;
		// The center is clamped into the boundaries deflated by 0.45 of the default size.
		Rect rect = m_EditInfo.Bundaries.Deflate(m_DefaultSize * 0.45f);
		Vector2 vector = GuiEvent.Current.Point + m_EditInfo.DragOffset;
		Vector2 vector2 = new Vector2(Mathf.Clamp(vector.x, rect.xMin, rect.xMax), Mathf.Clamp(vector.y, rect.yMin, rect.yMax));
		rect = rect.Deflate(m_DefaultSize * 0.5f);
		if (vector2 != vector && !m_EditInfo.IsGhost)
		{
			// The pan step grows with time spent outside: after 20 events, CameraPanDelta is 0.1,
			// so each step is 0.01, rising to at most 0.1 after 200 events.
			m_EditInfo.CameraPanDelta = Mathf.Clamp01(m_EditInfo.CameraPanDelta + 0.005f);
			BlackBoard.DesiredState desire = Player.Instance.BlackBoard.Desire;
			float num = m_EditInfo.CameraPanDelta * 0.1f;
			// The pan goes toward the side the pointer left by: a clamped x above the pointer's x
			// means the pointer is past the minimum edge, so PanOffset.x decreases.
			if (vector2.x > vector.x)
			{
				desire.OrbitCamera.PanOffset.x -= num;
			}
			else if (vector2.x < vector.x)
			{
				desire.OrbitCamera.PanOffset.x += num;
			}
			if (vector2.y > vector.y)
			{
				desire.OrbitCamera.PanOffset.y += num;
			}
			else if (vector2.y < vector.y)
			{
				desire.OrbitCamera.PanOffset.y -= num;
			}
		}
		else
		{
			m_EditInfo.CameraPanDelta = 0f;
			if (vector2 == vector)
			{
				// Once the pointer is inside the area, the ghost state ends and later moves are
				// clamped.
				m_EditInfo.IsGhost = false;
			}
		}
		position.center = ((!m_EditInfo.IsGhost) ? vector2 : vector);
		base.GuiTransform.LocalPosition = base.GuiTransform.CanvasToLocalPosition(position);
	}

	private void DoRotateAndSize()
	{
		if (!m_EditInfo.IsActive)
		{
			return;
		}
		Rect position = base.GuiTransform.Position;
		Rect bundaries = m_EditInfo.Bundaries;
		Vector2 vector = GuiEvent.Current.Point + m_EditInfo.DragOffset;
		float orthographicSize = m_Projector.orthographicSize;
		// The lower width limit is m_MinSize while the projector size is above 0.025; otherwise it
		// is the current width, so the gizmo cannot shrink further.
		float num = ((orthographicSize > 0.025f) ? m_MinSize : position.width);
		// Likewise, the gizmo may grow to twice the boundary width only while the projector size
		// is below 2.
		float num2 = ((orthographicSize < 2f) ? (bundaries.width * 2f) : position.width);
		float num3 = Vector2.Distance(vector, position.center);
		Vector2 center = position.center;
		// The width is twice the distance from the center to the dragged edge point, so the edge
		// stays under the pointer: a distance of 150 gives width 300.
		position.width = Mathf.Clamp(num3 * 2f, num, num2);
		position.height = position.width;
		position.center = center;
		float num4 = vector.x - position.center.x;
		float num5 = vector.y - position.center.y;
		// Angle of the edge point around the center, in degrees and negated; the handle is
		// counter-rotated so it stays upright.
		float num6 = -Mathf.Atan2(num5, num4) * 180f / 3.1415927f;
		base.GuiTransform.LocalRotation = num6;
		base.GuiTransform.LocalPosition = base.GuiTransform.CanvasToLocalPosition(position);
		m_ButtonRotateScale.GuiTransform.LocalRotation = 0f - num6;
	}

	private void UpdateSticker(bool resetIntersectionData = false)
	{
		if (!IsEditing || m_Projector == null)
		{
			return;
		}
		Camera worldCamera = GameCamera.Instance.WorldCamera;
		BlackBoard.DesiredState desire = Player.Instance.BlackBoard.Desire;
		bool flag = desire.OrbitCamera.ECameraAllign == E_CameraAlign.Custom;
		Bounds bounds = Game.Instance.Model.WorkGroup.bounds;
		Vector3 v = base.GuiTransform.Canvas.CanvasToScreenPoint(base.GuiTransform.Position.center);
		// Total roll is the committed rotation plus the gizmo's in-progress rotation.
		float num = m_StickerRotation + base.GuiTransform.LocalRotation;
		// During rotate or size, the size scales by the width ratio: committed 1, width 300 and
		// default 200 give 1.5, and the result is clamped to 0.025–2.
		float num2 = (m_EditInfo.IsRotatingOrSizing ? (m_StickerSize * (base.GuiTransform.Position.width / m_DefaultSize)) : m_StickerSize);
		float size = Mathf.Clamp(num2, 0.025f, 2f);
		// The thumbnail is shown only while the gizmo center does not lie over the model.
		m_ThumbImage.IsVisible = !DoesIntersectModel();
		StickerUtility.AlignProjector(m_Projector, worldCamera, bounds, v, num, size, flag, true, resetIntersectionData);
		// The projector pose set by AlignProjector is read back and stored in the workbench,
		// together with the align mode, paint and toggle states.
		Transform transform = m_Projector.transform;
		float z = transform.localPosition.z;
		Workbench.Modify(transform.position, transform.rotation, m_Projector.orthographicSize, z, desire.OrbitCamera.ECameraAllign, m_Paint, m_ButtonPassThrough.Value, m_ButtonTwins.Value, m_ButtonMirror.Value);
	}

	private void UpdateLayout()
	{
		// Does nothing while hidden; OnVisible calls it again once shown.
		if (!IsVisible)
		{
			return;
		}
		bool isActive = m_EditInfo.IsActive;
		bool isGhost = m_EditInfo.IsGhost;
		bool isRotatingOrSizing = m_EditInfo.IsRotatingOrSizing;
		bool isTutorialActive = m_IsTutorialActive;
		// Twins is offered only when the model has an axis of symmetry and no rotate or size drag
		// is running.
		bool flag = !isRotatingOrSizing && Game.Instance.Model.AxisOfSymmetry != E_AxisOfSymmetry.None;
		// During any drag all buttons are disabled; a ghost drag hides them all, and rotate or
		// size hides all but the rotate/scale handle. The tutorial also hides the layer buttons,
		// pass-through, twins and mirror.
		UpdateButton(m_ButtonApply, !isGhost && !isRotatingOrSizing, !isActive);
		UpdateButton(m_ButtonDelete, !isGhost && !isRotatingOrSizing, !isActive);
		UpdateButton(m_ButtonRotateScale, !isGhost, !isActive);
		UpdateButton(m_ButtonLayerUp, !isGhost && !isRotatingOrSizing && !isTutorialActive, !isActive);
		UpdateButton(m_ButtonLayerDown, !isGhost && !isRotatingOrSizing && !isTutorialActive, !isActive);
		UpdateButton(m_ButtonPassThrough, !isGhost && !isRotatingOrSizing && !isTutorialActive, !isActive);
		UpdateButton(m_ButtonTwins, !isGhost && flag && !isTutorialActive, !isActive);
		UpdateButton(m_ButtonMirror, !isGhost && !isRotatingOrSizing && !isTutorialActive, !isActive);
		GuiText[] labels = m_Labels;
		foreach (GuiText guiText in labels)
		{
			GuiTransformInterpolator component = guiText.GetComponent<GuiTransformInterpolator>();
			if (!(component == null))
			{
				// Ghost drags make labels transparent at once. Otherwise labels fade in when
				// untouched and fade out after a touch, with the animation played only if they are
				// not already at that end.
				if (isGhost)
				{
					guiText.FadeAlpha = 0f;
				}
				else if (!m_WasTouched)
				{
					if (guiText.FadeAlpha < 1f)
					{
						component.Play();
					}
				}
				else if (guiText.FadeAlpha > 0f)
				{
					component.Play(reverse: true);
				}
			}
		}
		SetHasChanged(clearContents: true, updateLayout: true);
	}

	private void UpdateButton(GuiButton button, bool visible, bool enabled)
	{
		button.IsEnabled = enabled;
		button.IsVisible = visible;
	}

	/// <summary>
	/// Returns the gizmo to its default size with no rotation, centered at the given canvas point,
	/// and also straightens the handle.
	/// </summary>
	private void ResetGizmoTransforms(Vector2 center)
	{
		Rect position = base.GuiTransform.Position;
		position.width = m_DefaultSize;
		position.height = m_DefaultSize;
		position.center = center;
		base.GuiTransform.LocalPosition = base.GuiTransform.CanvasToLocalPosition(position);
		base.GuiTransform.LocalRotation = 0f;
		m_ButtonRotateScale.GuiTransform.LocalRotation = 0f;
	}

	private void SetCameraOrbitTarget(int stickerId)
	{
		Model.StickerRecord stickerRecord = Workbench[stickerId];
		Camera worldCamera = GameCamera.Instance.WorldCamera;
		BlackBoard.DesiredState desire = Player.Instance.BlackBoard.Desire;
		Vector3 position = Game.Instance.Model.WorkGroup.position;
		Vector3 position2 = stickerRecord.Projector.Position;
		// Projects the stored projector position to the screen and hits the model there. If that
		// misses, it falls back to the projector position, and the offset is taken from the work
		// group position and written only when it changed.
		Vector2 point = worldCamera.WorldToScreenPoint(position2);
		if (!Workbench.Intersection(point, out var worldPosition))
		{
			worldPosition = position2;
		}
		Vector3 vector = worldPosition - position;
		if (vector != desire.OrbitCamera.TargetOffset.Offset)
		{
			desire.OrbitCamera.TargetOffset = new BlackBoard.S_TargetOffset
			{
				Offset = vector,
				CameraReadingValues = true
			};
		}
	}

	private bool DoesIntersectModel()
	{
		// Casts a ray from the world camera through the gizmo center and tests it against the
		// workbench using the committed sticker size.
		Vector2 vector = base.GuiTransform.Canvas.CanvasToScreenPoint(base.GuiTransform.Position.center);
		Camera worldCamera = GameCamera.Instance.WorldCamera;
		Ray ray = worldCamera.ScreenPointToRay(vector);
		return Workbench.Intersect(ray, m_StickerSize);
	}

	private System.Collections.IEnumerator AlignToSticker_Coroutine(int stickerId)
	{
		Model.StickerRecord rec = Workbench[stickerId];
		Camera worldCamera = GameCamera.Instance.WorldCamera;
		BlackBoard.DesiredState blackBoard = Player.Instance.BlackBoard.Desire;
		Vector3 projectorPosition = rec.Projector.Position;
		Quaternion projectorRotation = rec.Projector.Rotation;
		// The camera is placed behind the projector along its forward axis, 10 units back if no
		// distance was stored: a projector at (0,0,5) facing +z with distance 4 puts the camera at
		// (0,0,1).
		float cameraDistance = ((rec.Camera.Distance > 0f) ? rec.Camera.Distance : 10f);
		Vector3 cameraDirection = projectorRotation * Vector3.forward;
		Vector3 cameraPosition = projectorPosition - cameraDirection * cameraDistance;
		// Read before SetStickerId changes the id, so the stored size, rotation, toggles and paint
		// are loaded only when switching to a different sticker.
		bool stickerChanged = StickerId != stickerId;
		SetStickerId(stickerId);
		blackBoard.OrbitCamera.Transformation = new BlackBoard.S_Transformation
		{
			CameraPos = cameraPosition,
			CameraDir = cameraDirection,
			CameraReadingValues = true
		};
		SetCameraOrbitTarget(stickerId);
		// Input stays off during the camera flight and is turned back on after the loop.
		InputManager.FlushInput();
		InputManager.Enabled = false;
		m_AlignInfo.IsActive = true;
		// Waits while the orbit camera is still applying the new transformation, and re-centers
		// the gizmo each frame on the projector's screen position.
		while (blackBoard.OrbitCamera.Transformation.CameraReadingValues)
		{
			yield return null;
			if (IsVisible)
			{
				Vector2 value = worldCamera.WorldToScreenPoint(projectorPosition);
				ResetGizmoTransforms(base.GuiTransform.Canvas.ScreenToCanvasPoint(value));
			}
		}
		if (blackBoard.OrbitCamera.ECameraAllign != rec.Camera.Align)
		{
			blackBoard.OrbitCamera.ECameraAllign = rec.Camera.Align;
			// When RotationChange is false, CameraTransformUpdate is raised by hand so listeners,
			// including OnCameraChanged, see the new align mode.
			if (!blackBoard.OrbitCamera.RotationChange && GameCamera.Instance.CameraTransformUpdate != null)
			{
				GameCamera.Instance.CameraTransformUpdate(GameCamera.Instance.CurrentCamera);
			}
		}
		InputManager.Enabled = true;
		m_AlignInfo.IsActive = false;
		m_AlignInfo.IsCentered = true;
		// The recorded rotation is restored before the roll is read back from the projector.
		m_Projector.transform.rotation = projectorRotation;
		if (stickerChanged)
		{
			m_StickerSize = rec.Projector.Size;
			m_StickerRotation = m_Projector.transform.localRotation.eulerAngles.z;
			m_ButtonPassThrough.Value = rec.PassThrough;
			m_ButtonTwins.Value = rec.Twins;
			m_ButtonMirror.Value = rec.Mirror;
			m_Paint = rec.Paint;
		}
		UpdateLayout();
		UpdateSticker();
	}

	private System.Collections.IEnumerator ProcessDelayedStaticRender_Coroutine()
	{
		// Waits for visibility, then two more frames, then until no animation runs, and only then
		// processes the render and records the frame.
		while (!IsVisible)
		{
			yield return null;
		}
		yield return null;
		yield return null;
		while (HasActiveAnimation)
		{
			yield return null;
		}
		Workbench.ProcessDelayedRenderTexture();
		m_DelayedStaticRenderFinishedFrame = Time.frameCount;
	}
}
