/*
 * A loading screen that picks its background image and hint text from static state, which can be
 * set before any instance exists. The static SetLoadingTarget overloads turn a scene name or enum
 * value into a target, sending VR game loads to Cardboard. They also pick a hint id from the text
 * database. OnVisible later reads that state to show either the splash screen or the image for the
 * target, and it applies the hint, so SetLoadingTarget must run before the view becomes visible.
 * ShowForInterval is a coroutine that fills the progress bar over a given wait time.
 */
using UnityEngine;
using System.Collections;

public class GuiViewLoadingScreen : GuiView
{
	public enum E_LoadingTarget
	{
		Hub,
		Game,
		Tutorial,
		Cardboard
	}

	private const string SCENE_HUB	= "hub";
	private const string SCENE_GAME = "dlc";
	
	private const int HINT_LOCATION_IN_DATABASE_HUB = 3200;
	private const int HINT_LOCATION_IN_DATABASE_GAME = 3300;
	private const int HINT_CARDBOARD = 1482;
	private const int START_INDEX = 0;
	private const int END_INDEX = 99;
	
	private GuiProgressBar	m_ProgressBar;
	private GuiText			m_TextHint;
	
	private GuiImage m_ImageLoadingMenu;
	private GuiImage m_ImageLoadingModel;
	private GuiImage m_ImageLoadingTutorial;
	private GuiImage m_ImageLoadingCardboard;
	
	// SpashScreen
	private GuiImage m_ImageLoadingSplashScreen;
	public Texture2D SplashScreenTexture43;
	public Texture2D SplashScreenTexture169;
	
	/// <summary>
	/// Static so the target can be set from the static SetLoadingTarget calls before the view is
	/// shown.
	/// </summary>
	private static E_LoadingTarget m_LoadingTarget = E_LoadingTarget.Hub;
	
	private static bool m_isFirstShow = false;
	public GuiProgressBar progressBar { get { return m_ProgressBar; } }
	public GuiBehaviourAnimation guiAnim { get; private set; }
	private static int m_TextId = 0;
	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		
		m_ProgressBar = GetChild<GuiProgressBar>();
		m_TextHint = GetChild<GuiText>("Hint");
		
		m_ImageLoadingMenu = GetChild<GuiImage>("LoadingMenu");
		m_ImageLoadingModel = GetChild<GuiImage>("LoadingModel");
		m_ImageLoadingTutorial = GetChild<GuiImage>("LoadingTutorial");
		m_ImageLoadingCardboard = GetChild<GuiImage>("LoadingCardboard");
		
		m_ImageLoadingSplashScreen = GetChild<GuiImage>("SplashScreen");
		
		GuiGroup group = GetChild<GuiGroup>("Group");
		guiAnim = group.GetComponent<GuiBehaviourAnimation>();
	}
	
	protected override void OnVisible()
	{
		base.OnVisible();
		
		// Set the image
		bool firstShow = m_isFirstShow  && m_LoadingTarget == E_LoadingTarget.Hub;
		// The splash screen is shown on a first show aimed at Hub, and on every Tutorial load
		// whatever the flag says.
		firstShow = firstShow || m_LoadingTarget == E_LoadingTarget.Tutorial;
		
		if(firstShow)
		{
			GameSave.AutomaticLogInDisabled = false;
			SetImageSplashScreen();
		}
		else
		{
			SetImage(m_LoadingTarget);
		}
		
		m_TextHint.TextID = m_TextId;
	}
	
	public static void SetLoadingTarget(string sceneToLoad, bool isFirstShow = false)
	{
		// The name is lowercased so "Hub" also matches. Any name other than hub or dlc changes
		// nothing, not even m_isFirstShow.
		sceneToLoad = sceneToLoad.ToLower();
		if(sceneToLoad.Equals(SCENE_HUB))
		{
			SetLoadingTarget(E_LoadingTarget.Hub, isFirstShow); 
		}
		else if(sceneToLoad.Equals(SCENE_GAME))
		{
			SetLoadingTarget(E_LoadingTarget.Game, isFirstShow);
		}
	}
	
	public static void SetLoadingTarget(E_LoadingTarget target, bool isFirstShow = false)
	{
		// We don't want to show the tutorial menu as first game until the HUB was shown (since it is still the margin for the game)
		bool skipSettingTarget = isFirstShow == false && target == E_LoadingTarget.Game && m_LoadingTarget == E_LoadingTarget.Tutorial;
		
		// A non-first Game load right after a Tutorial target keeps the Tutorial target and its
		// hint. m_isFirstShow below is still updated.
		if(skipSettingTarget == false)
		{	
			// Load a different GUI for cardboard (working with a controller)
			// Also, we don't have highscores while playing on cardboard
			bool useCardboard = (target == E_LoadingTarget.Cardboard) || (target == E_LoadingTarget.Game && TelrotroBase.VRMode);
			// For example, a Game load with VRMode on becomes Cardboard, which later gets the
			// fixed hint 1482.
			m_LoadingTarget = useCardboard?E_LoadingTarget.Cardboard : target;
	
			m_TextId = GetHintId(m_LoadingTarget);
		}
			
		m_isFirstShow = isFirstShow;
	}
	
	public IEnumerator ShowForInterval(float waitTime, int progressSteps, bool useAnim = true)
	{
		if(useAnim)
			guiAnim.Play();
		
		if(progressSteps > 0)
		{
			// We have to use (progressSteps + 1) to allow the progress bar complete
			// Otherwise, ((waitTime / progressSteps) * progressSteps) could be not enough
			float progressStepInterval = waitTime / (progressSteps+1);
		
			// The loop runs progressSteps+1 times and ends at exactly 1. With waitTime 3 and
			// progressSteps 2, the interval is 1s, the bar goes 0, 0.5, 1, and the total is 3s.
			for(int i = 0; i <= progressSteps; i++)
			{
				progressBar.SetValue((float)i / (float)progressSteps);
				yield return new WaitForSeconds(progressStepInterval);
			}
		}
		else
		{
			// With zero or negative steps the bar is hidden for the whole wait, then shown again.
			progressBar.IsVisible = false;
			yield return new WaitForSeconds(waitTime);
			progressBar.IsVisible = true;
		}
		
		if(useAnim)
			guiAnim.Stop();
	}
	
	private void SetImage(E_LoadingTarget target)
	{
		// Each specific image shows only when it has a material, so the menu image below is the
		// fallback when none of them can show.
		m_ImageLoadingModel.IsVisible = target == E_LoadingTarget.Game && m_ImageLoadingModel.Material != null;
		m_ImageLoadingTutorial.IsVisible = target == E_LoadingTarget.Tutorial && m_ImageLoadingTutorial.Material != null;
		m_ImageLoadingCardboard.IsVisible = target == E_LoadingTarget.Cardboard && m_ImageLoadingCardboard.Material != null;
		
		// Default loading screen is the menue
		m_ImageLoadingMenu.IsVisible = target == E_LoadingTarget.Hub ||
										(m_ImageLoadingModel.IsVisible == false && 
										m_ImageLoadingTutorial.IsVisible == false &&
										m_ImageLoadingCardboard.IsVisible == false);
		
		m_ImageLoadingSplashScreen.IsVisible = false;
	}
	
	private void SetImageSplashScreen()
	{
		// Set the correct SplashScreen
		SetSplashScreenAccordingAspectRatio();
		
		m_ImageLoadingMenu.IsVisible = false;
		m_ImageLoadingModel.IsVisible = false;
		m_ImageLoadingTutorial.IsVisible = false;
		m_ImageLoadingCardboard.IsVisible = false;
		m_ImageLoadingSplashScreen.IsVisible = true;
	}
	
	void SetSplashScreenAccordingAspectRatio()
	{
		// A 16:9 screen (aspect about 1.78) gets the 16:9 texture, and 4:3 (about 1.33) gets the
		// other one. The material is copied before setting the texture, so the material it was
		// copied from keeps its texture.
		if(Camera.main.aspect > 1.5f)
		{
			m_ImageLoadingSplashScreen.Material = new Material(m_ImageLoadingSplashScreen.Material);
			m_ImageLoadingSplashScreen.Material.SetTexture("_MainTex", SplashScreenTexture169);
		}
		else
		{
			m_ImageLoadingSplashScreen.Material = new Material(m_ImageLoadingSplashScreen.Material);
			m_ImageLoadingSplashScreen.Material.SetTexture("_MainTex", SplashScreenTexture43);
		}
		
		// Maps the whole texture onto the image.
		m_ImageLoadingSplashScreen.Mapping = new Rect(0.0f , 0.0f , 1.0f , 1.0f);
	}
	
	private static int GetHintId(E_LoadingTarget target)
	{
		// Game and Tutorial share the game hint range, and Cardboard returns a fixed id with no
		// random pick.
		int baseIndex = HINT_LOCATION_IN_DATABASE_GAME;
		if(target == E_LoadingTarget.Hub)
		{
			baseIndex = HINT_LOCATION_IN_DATABASE_HUB;
		}
		else if(target == E_LoadingTarget.Cardboard)
		{
			return HINT_CARDBOARD;
		}
		
		int min = baseIndex;
		// Random.Range with ints excludes max, hence max + 1. If the chosen id is missing, it
		// falls back to the base id.
		int max = baseIndex + FindLastAvailableText(baseIndex, START_INDEX, END_INDEX);
		int id = Random.Range(min, max + 1);
		if(!TextDatabase.Contains(id))
		{
			id = min;
		}
		
		return id;
	}
	
	private static int FindLastAvailableText(int baseIndex, int start, int end)
	{
		// A binary search for the highest offset still present, which assumes the hints sit in one
		// unbroken run from baseIndex. It is capped at about 20 rounds. Example with offsets 0 to
		// 9 present: the end drops to 49, 24, then 12; then 6 is found and start becomes 6, 9 is
		// found and start becomes 9, 10 is missing and end becomes 10. Middle is then 9, which
		// equals start, so it returns 9.
		int steps = 20;
		int middle = (start + end) / 2;
		
		while(start != middle)
		{
			if(TextDatabase.Contains(baseIndex + middle))
			{
				start = middle;
			}
			else
			{
				end = middle;
			}
			
			middle = (start + end) / 2;
			steps--;
			if(steps < 0)
			{
				break;
			}
		}
		
		return start;
	}
}
