using Server;
using UnityEngine;
using Xunit;
using static Unity;

// The GUI framework through the first commit's frontend (GuiFrontendTelrotro), menus (GuiMenu) and
// popups, built from scene text and driven by Engine.Touch/Key/Frame.
public class GuiTests
{
	// The game's two frontends need the hub or the game; this one adds nothing to GuiFrontendTelrotro.
	// Views that write their lifecycle calls to Log.
	public static readonly List<string> Log = new List<string>();

	public class LogScreen : GuiViewScreen
	{
		protected override void OnOpen() { Log.Add(name + " Open"); }
		protected override void OnVisible() { Log.Add(name + " Visible"); }
		protected override void OnActivated() { Log.Add(name + " Activated"); }
		protected override void OnDeactivated() { Log.Add(name + " Deactivated"); }
		protected override void OnHidden() { Log.Add(name + " Hidden"); }
		protected override void OnClosed() { Log.Add(name + " Closed"); base.OnClosed(); }
	}

	public class LogScreenTop : LogScreen { }

	// A view whose scene lacks something it reads when shown.
	public class FailingView : GuiView
	{
		protected override void OnVisible() { throw new InvalidOperationException("missing in the scene"); }
	}

	public class LogMenu : GuiMenu
	{
		protected override void OnOpen() { base.OnOpen(); Log.Add(name + " Open"); }
		protected override void OnVisible() { base.OnVisible(); Log.Add(name + " Visible"); }
		protected override void OnActivated() { base.OnActivated(); Log.Add(name + " Activated"); }
		protected override void OnDeactivated() { base.OnDeactivated(); Log.Add(name + " Deactivated"); }
		protected override void OnHidden() { base.OnHidden(); Log.Add(name + " Hidden"); }
		protected override void OnClosed() { base.OnClosed(); Log.Add(name + " Closed"); }
	}

	// A hub screen (default view), a menu with a close button at (100, 100, 200, 80), a second
	// menu whose panel covers the left half of that button, and the quit dialogue.
	const string Scene = @"
Options : Options
Tutorial : Tutorial
Gui : TestFrontend
  m_DefaultViews = [Gui/Screen_Hub]
Gui/Screen_Hub : GuiTests+LogScreen GuiGroup
Gui/Menu_A : GuiTests+LogMenu GuiGroup
Gui/Menu_A/CloseButton : GuiButton GuiTransform
  m_Rect = (100, 100, 200, 80)
Gui/Menu_B : GuiMenuSimple GuiGroup
Gui/Menu_B/Panel : GuiImage GuiTransform
  m_Rect = (0, 0, 200, 400)
Gui/Menu_B/CloseButton : GuiButton GuiTransform
  m_Rect = (1000, 600, 100, 60)
Gui/Screen_Top : GuiTests+LogScreenTop GuiGroup
Gui/Popup_Failing : GuiTests+FailingView
Gui/Popup_YesNo : GuiViewPopupYesNo GuiGroup
Gui/Popup_YesNo/Box : GuiGroup GuiTransform
  m_Rect = (400, 200, 480, 320)
Gui/Popup_YesNo/Box/CaptionLabel : GuiText
Gui/Popup_YesNo/Box/TextLabel : GuiText
Gui/Popup_YesNo/Box/AcceptButton : GuiButton GuiTransform
  m_Rect = (20, 220, 200, 80)
Gui/Popup_YesNo/Box/CloseButton : GuiButton GuiTransform
  m_Rect = (260, 220, 200, 80)
";

	static GuiFrontend Start()
	{
		Unity.Start();
		InputManager.Enabled = true;
		Log.Clear();
		var gui = Unity.Spawn(Scene)[2].GetComponent<GuiFrontend>();
		Engine.Frame();
		Engine.Frame();
		return gui;
	}

	static void Escape(bool down)
	{
		Engine.Key(KeyCode.Escape, down);
		Engine.Frame();
	}

	static string[] Stack(GuiFrontend gui)
	{
		return Unity.Field<List<GuiView>>(gui, "m_Stack").Select(v => v.name).ToArray();
	}

	[Fact]
	public void ShowHideCloseUntilKeepTheStackAndLifecycleInOrder()
	{
		var gui = Start();
		Assert.Equal(new[] { "Screen_Hub" }, Stack(gui));
		Assert.Equal(new[] { "Screen_Hub Open", "Screen_Hub Visible", "Screen_Hub Activated" }, Log);

		Log.Clear();
		var menu = GuiFrontendTelrotro.ShowScreen<LogMenu>();
		Assert.Equal(new[] { "Menu_A Open" }, Log);
		Engine.Frame();
		Assert.Equal(new[] { "Menu_A Open", "Screen_Hub Deactivated", "Menu_A Visible", "Menu_A Activated" }, Log);
		Assert.Same(menu, GuiFrontendTelrotro.TopScreen());

		// A screen hides the views below it; the top one is deactivated first.
		Log.Clear();
		GuiFrontendTelrotro.ShowScreen<LogScreenTop>();
		Engine.Frame();
		Assert.Equal(new[] { "Screen_Top Open", "Menu_A Deactivated", "Menu_A Hidden", "Screen_Hub Hidden", "Screen_Top Visible", "Screen_Top Activated" }, Log);
		Assert.Equal(new[] { "Screen_Hub", "Menu_A", "Screen_Top" }, Stack(gui));
		Assert.False(menu.gameObject.activeSelf);

		// Closing up to the menu pops it and what is above it, the top first; the hub shows again.
		Log.Clear();
		GuiFrontendTelrotro.CloseUntil<LogMenu>();
		Engine.Frame();
		Assert.Equal(new[] { "Screen_Top Deactivated", "Screen_Top Hidden", "Screen_Top Closed", "Menu_A Closed", "Screen_Hub Visible", "Screen_Hub Activated" }, Log);
		Assert.Equal(new[] { "Screen_Hub" }, Stack(gui));

		GuiFrontendTelrotro.ShowScreen<LogMenu>();
		Engine.Frame();
		Log.Clear();
		GuiFrontendTelrotro.HideScreen<LogMenu>();
		Engine.Frame();
		Assert.Equal(new[] { "Menu_A Deactivated", "Menu_A Hidden", "Menu_A Closed", "Screen_Hub Activated" }, Log);

		// A default view stays: neither HideScreen nor its own Close pops it.
		GuiFrontendTelrotro.HideScreen<LogScreen>();
		GuiFrontendTelrotro.TopScreen().Close();
		Engine.Frame();
		Assert.Equal(new[] { "Screen_Hub" }, Stack(gui));
		Assert.True(GuiFrontendTelrotro.IsStacked<LogScreen>());
		Assert.Empty(Errors);

		// A view that throws when shown leaves the frontend working: the next view still shows.
		GuiFrontendTelrotro.ShowScreen<FailingView>();
		Engine.Frame();
		Assert.Contains("missing in the scene", Assert.Single(Errors));
		var menu2 = GuiFrontendTelrotro.ShowScreen<LogMenu>();
		Engine.Frame();
		Assert.True(menu2.IsVisible && menu2.IsActive);
	}

	[Fact]
	public void MenuCloseButtonAndOpaqueMenuAbove()
	{
		var gui = Start();
		var menuA = GuiFrontendTelrotro.ShowScreen<LogMenu>();
		var menuB = GuiFrontendTelrotro.ShowScreen<GuiMenuSimple>();
		Engine.Frame();
		var close = menuA.GetChild<GuiButton>("CloseButton");

		// Menu_B's panel covers the left half of Menu_A's close button: an opaque menu keeps a tap
		// on its widgets from the views below, not one beside them.
		Touch(new Vector2(150, 720 - 140), 0);
		Assert.Equal(new[] { "Screen_Hub", "Menu_A", "Menu_B" }, Stack(gui));
		Tap(menuB.GetChild<GuiButton>("CloseButton"), 0);
		Assert.Equal(new[] { "Screen_Hub", "Menu_A" }, Stack(gui));

		GuiFrontendTelrotro.ShowScreen<GuiMenuSimple>();
		Engine.Frame();
		Touch(new Vector2(250, 720 - 140), 0);
		Assert.Equal(new[] { "Screen_Hub", "Menu_B" }, Stack(gui));

		// A touch that leaves the button before it lifts is no tap.
		GuiFrontendTelrotro.HideScreen<GuiMenuSimple>();
		GuiFrontendTelrotro.ShowScreen<LogMenu>();
		Engine.Frame();
		Rect r = close.GuiTransform.ScreenPosition;
		Engine.Touch(0, TouchPhase.Began, r.center.x, r.center.y);
		Engine.Frame();
		Engine.Touch(0, TouchPhase.Moved, r.center.x, r.center.y + 200);
		Engine.Frame();
		Engine.Touch(0, TouchPhase.Ended, r.center.x, r.center.y + 200);
		Engine.Frame();
		Assert.True(GuiFrontendTelrotro.IsStacked<LogMenu>());
		Tap(close, 0);
		Engine.Frame();
		Assert.Equal(new[] { "Screen_Hub" }, Stack(gui));
		Assert.Same(gui.GetView<LogScreen>(), GuiFrontendTelrotro.TopScreen());
		Assert.Empty(Errors);
	}

	[Fact]
	public void EscapeOnMenuAsksToQuit()
	{
		var gui = Start();
		var menu = GuiFrontendTelrotro.ShowScreen<LogMenu>();
		Engine.Frame();

		// Nothing while input is off; then the back key asks on its release, not while held.
		InputManager.Enabled = false;
		Escape(true);
		Escape(false);
		Assert.False(gui.Contains<GuiViewPopupYesNo>());
		InputManager.Enabled = true;
		Escape(true);
		Escape(true);
		Assert.False(gui.Contains<GuiViewPopupYesNo>());
		Escape(false);
		var yesNo = Assert.IsType<GuiViewPopupYesNo>(gui.TopView);
		Assert.Equal(108, yesNo.Caption.TextID);
		Assert.Equal(1025, yesNo.Text.TextID);
		Engine.Frame();

		// The dialogue is modal: a tap on the menu's close button below it does nothing.
		Tap(menu.GetChild<GuiButton>("CloseButton"), 0);
		Assert.Equal(new[] { "Screen_Hub", "Menu_A", "Popup_YesNo" }, Stack(gui));

		// "No" closes the dialogue only; "yes" quits.
		Tap(yesNo.CloseButton, 0);
		Assert.Equal(new[] { "Screen_Hub", "Menu_A" }, Stack(gui));
		Assert.False(Engine.QuitRequested);

		Escape(true);
		Escape(false);
		Engine.Frame();
		Tap(yesNo.AcceptButton, 0);
		Assert.True(Engine.QuitRequested);
		Assert.Equal(new[] { "Screen_Hub", "Menu_A" }, Stack(gui));
		Assert.Empty(Errors);
	}

	static string[] Kits()
	{
		return ProductIndexLoader.Instance.GetFilteredItems(E_ProductType.Model).Select(p => p.PackageName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
	}

	static GuiBehaviour[] Shown(GuiCoreList list)
	{
		return list.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<GuiBehaviour>()).ToArray();
	}

	[Fact]
	public void CollectionListsFillFromTheirProvidersAndFilterOnTap()
	{
		Unity.Start();
		GameSave.TutorialProgress = Tutorial.E_Progress.End.ToString();
		using (GameServer.Start())
		{
			Engine.LoadScene("hub");
			Assert.True(Host.RunUntil(() => Hub.Instance != null && !Hub.Instance.LoadInProgress, 20f));
			var collection = GuiFrontendTelrotro.ShowScreen<GuiMenuProductCollection>();
			Engine.Run(0.5f);

			// The menu is its category list's provider: one renderer per category of the owned kits,
			// down the list from the hidden template.
			var categories = collection.GetChild<GuiScroller>("scroller_ModelCategory");
			var renderers = Shown(categories);
			Assert.Equal(new[] { "ItemRenderer0", "ItemRenderer1", "ItemRenderer2", "ItemRenderer3" }, renderers.Select(r => r.name));
			Assert.Equal(new[] { "All", "Machines", "Mechanisms", "Tutorial" }, renderers.Select(r => ((GuiProductCategoryRendererBase)r).data));
			Assert.Equal(new[] { 120f, 200f, 280f, 360f }, renderers.Select(r => r.GuiTransform.Position.y));
			Assert.Equal(-1, categories.Selection);

			// A tap on a category selects it and filters the kits; the page list refills from its own
			// provider (two kits a page here).
			var pages = collection.GetChild<GuiScroller>("Models/scroller_ProductsTwo");
			Assert.Equal(new[] { "AlternateRotation", "DodgeViper_prefab", "Hammer" }, Kits());
			Assert.Equal(2, Shown(pages).Length);
			// (a list redraws at its next update)
			Tap(renderers[1], 0);
			Engine.Frame();
			Assert.Equal(1, categories.Selection);
			Assert.Equal(new[] { "Hammer" }, Kits());
			Assert.Single(Shown(pages));
			Tap(renderers[0], 0);
			Engine.Frame();
			Assert.Equal(0, categories.Selection);
			Assert.Equal(3, Kits().Length);
			Assert.Equal(2, Shown(pages).Length);

			Tap(collection.GetChild<GuiButton>("CloseButton"), 0);
			Assert.Equal("Screen_Hub", GuiFrontendTelrotro.TopScreen().name);
		}
		Assert.Empty(Errors);
	}
}
