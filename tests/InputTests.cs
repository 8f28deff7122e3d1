using UnityEngine;
using Xunit;
using static Unity;

// The input framework (InputManager) handing touches fed to the engine to the Player's controllers
// (GuiInputController, PhotoStudioInputController, CameraInputController) and the GUI frontend's.
public class InputTests
{
	// A GuiWidgetBase (the game has none left) over Area, in GUI coordinates (y down).
	public class Widget : GuiWidgetBase
	{
		public Rect Area;
		public int Presses, Drags, Releases;

		void Awake() { m_Rect = Area; }

		public override bool OnPress(InputState state) { bool used = base.OnPress(state); Presses += used ? 1 : 0; return used; }
		public override bool OnDrag(InputState state) { bool used = base.OnDrag(state); Drags += used ? 1 : 0; return used; }
		public override bool OnRelease(InputState state) { bool used = base.OnRelease(state); Releases += used ? 1 : 0; return used; }
	}

	// A controller ahead of the Player's that keeps every event to itself.
	class Blocker : InputController
	{
		public int Events;

		public Blocker() { Priority = -10; Opacity = E_InputOpacity.Opaque; }

		protected override void OnActivate() { }
		protected override void OnDeactivate() { }
		protected override bool OnProcess(ref IInputEvent evt) { Events++; return true; }
	}

	// The widget lies at screen (100..300, 520..620); the hub view's button at (1000..1200, 20..120).
	const string Scene = @"
Options : Options
Tutorial : Tutorial
Player : Player AudioSource
Widget : InputTests+Widget
  Area = (100, 100, 200, 100)
Gui : TestFrontend
  m_DefaultViews = [Gui/Screen_Hub]
Gui/Screen_Hub : GuiMenuSimple GuiGroup
Gui/Screen_Hub/Button : GuiButton GuiTransform
  m_Rect = (1000, 600, 200, 100)
";

	Widget widget;
	Player player;
	int studioStarts, studioEnds;

	void Start()
	{
		Unity.Start();
		InputManager.Enabled = true;
		var roots = Unity.Spawn(Scene);
		player = roots[2].GetComponent<Player>();
		widget = roots[3].GetComponent<Widget>();
		player.photoStudioInputController.PhotoStudioInputStart += () => studioStarts++;
		player.photoStudioInputController.PhotoStudioInputEnd += () => studioEnds++;
		Engine.Frame();
		Engine.Frame();
	}

	static void Drag(float x0, float y0, float x1, float y1, Action whileMoving = null)
	{
		Engine.Touch(0, TouchPhase.Began, x0, y0);
		Engine.Frame();
		Engine.Touch(0, TouchPhase.Moved, x1, y1);
		Engine.Frame();
		if (whileMoving != null)
			whileMoving();
		Engine.Touch(0, TouchPhase.Ended, x1, y1);
		Engine.Frame();
	}

	[Fact]
	public void TouchesReachThePlayersControllersUnlessAControlUsesThem()
	{
		Start();

		// A tap on the widget presses and releases it; the release, which it does not keep, goes on.
		Touch(new Vector2(200, 570), 0);
		Assert.Equal((1, 1), (widget.Presses, widget.Releases));
		Assert.Equal((0, 1), (studioStarts, studioEnds));

		// A drag that begins on the widget is the widget's: the controllers below see only its end.
		Drag(200, 570, 500, 570, () => Assert.False(player.cameraInputController.MoveActive));
		Assert.Equal((2, 2), (widget.Presses, widget.Releases));
		Assert.True(widget.Drags > 0);
		Assert.Equal((0, 2), (studioStarts, studioEnds));

		// One that begins beside it moves the photo studio and the camera, not the widget.
		Drag(600, 300, 700, 300, () => Assert.True(player.cameraInputController.MoveActive));
		Assert.Equal((2, 2), (widget.Presses, widget.Releases));
		Assert.Equal((1, 3), (studioStarts, studioEnds));

		// A GUI button ahead of them all keeps its tap from the game's controllers.
		Touch(new Vector2(1100, 70), 0);
		Assert.Equal((1, 3), (studioStarts, studioEnds));
		Touch(new Vector2(1100, 300), 0);
		Assert.Equal((1, 4), (studioStarts, studioEnds));
		Assert.Empty(Errors);
	}

	[Fact]
	public void OpaqueControllerDisabledInputAndFlushKeepTouchesFromTheControllers()
	{
		Start();
		var blocker = new Blocker();
		InputManager.Register(blocker);
		blocker.CaptureInput = true;

		Touch(new Vector2(200, 570), 0);
		Assert.Equal(2, blocker.Events);
		Assert.Equal((0, 0, 0), (widget.Presses, widget.Releases, studioEnds));

		// Once it stops capturing, the controllers below get the touches again.
		blocker.CaptureInput = false;
		Touch(new Vector2(200, 570), 0);
		Assert.Equal(2, blocker.Events);
		Assert.Equal((1, 1, 1), (widget.Presses, widget.Releases, studioEnds));

		// Nothing is delivered while input is off, nor the rest of a touch begun then.
		InputManager.Enabled = false;
		Touch(new Vector2(200, 570), 0);
		Engine.Touch(0, TouchPhase.Began, 200, 570);
		Engine.Frame();
		InputManager.Enabled = true;
		Engine.Touch(0, TouchPhase.Ended, 200, 570);
		Engine.Frame();
		Assert.Equal((1, 1, 1), (widget.Presses, widget.Releases, studioEnds));

		// A flush cancels the touch held on the widget (releasing it); its later end is ignored.
		Engine.Touch(0, TouchPhase.Began, 200, 570);
		Engine.Frame();
		Assert.Equal(2, widget.Presses);
		InputManager.FlushInput();
		Assert.Equal(2, widget.Releases);
		Engine.Touch(0, TouchPhase.Moved, 600, 300);
		Engine.Frame();
		Engine.Touch(0, TouchPhase.Ended, 600, 300);
		Engine.Frame();
		Assert.Equal((2, 2, 0, 1), (widget.Presses, widget.Releases, studioStarts, studioEnds));
		Assert.Empty(Errors);
	}
}
