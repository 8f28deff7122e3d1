/*
 * Runs the hub menu. OnInitialize binds buttons, news badges and the shop hint by child path,
 * shifts some bottom buttons, and subscribes to download, settings and contest events;
 * OnDeinitialize removes those subscriptions. OnActivated and OnUpdate keep the login and
 * achievements buttons in step with the login state. When no user is logged in, they start a login
 * attempt guarded by m_LogUserCoroutineRunning. LogUser may then call Login, which has its own
 * flag that ConnectToService clears. Badges count new DLC products and unseen social-club news.
 * The best-of button steps a PlayerPrefs counter that picks a model and builds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using Prime31;
using UnityEngine.UI;

public class GuiMenuHub : GuiMenu
{
	#region Public fields

    /// <summary>
    /// Static, so it is shared by every hub instance. It is set only in getTryBuildModel.
    /// </summary>
    public static string pn;
    /// <summary>
    /// Holds the last roll made by getModelPackageName.
    /// </summary>
    public int randomnum=0;
	#endregion

	#region Private fields

    /// <summary>
    /// Badge counts above this show as "99+". For example, 120 new items show "99+".
    /// </summary>
    const int				MAX_NEWS_BADGE_COUNT = 99;

	GuiButton				m_ButtonAchievements;
    GuiButton               m_ButtonLogin;
    GuiButton               m_ButtonContestPage;
    GuiButton				m_ButtonBestOfPage;
    GuiButton				m_ButtonFBPage;
    GuiButton               m_ButtonSupport;
    GuiButton				m_ShopButton;
	GuiButton				m_ButtonVR;
	
    GuiImage				m_ImageShopHint;
    float                   m_ShopHintInitTime;
    GuiTransformInterpolator    m_ShopBubbleInterpolator;

    GuiText                 m_NewsShop;
    GuiText                 m_NewsCollection;
    GuiText                 m_NewsSocialClub;

    /// <summary>
    /// Set just before AttemptToLogUser. LogUser clears it when no service exists or 3 seconds
    /// after a result.
    /// </summary>
    bool 					m_LogUserCoroutineRunning;

    /// <summary>
    /// Set when Login starts a connect. ConnectToService clears it.
    /// </summary>
    bool					m_iOSLoginCoroRunning;
    GuiFakeExpertStars      m_ExpertStars;

    #endregion // Private fields

    const string POPUP_CONTEST_START = "Popup_ContestStart";
    const string POPUP_CONTEST_END = "Popup_ContestEnd";

    private Model model { get { return Game.Instance.Model; } }

    #region Main methods

	protected override void OnInitialize()
	{
		base.OnInitialize();

        m_ButtonAchievements    = GetChild<GuiButton>( "button_Achievements", false );
		m_ButtonLogin           = GetChild<GuiButton>( "button_Login", false );
        m_ButtonContestPage = GetChild<GuiButton>("button_ContestPage", false);
        m_ButtonBestOfPage      = GetChild<GuiButton>( "button_BestOfPage", false );
        m_ButtonFBPage          = GetChild<GuiButton>( "button_FBPage", false );
        m_ButtonSupport         = GetChild<GuiButton>( "button_Support", false );
		m_ButtonVR				= GetChild<GuiButton>( "button_VR", false );
		
		// Unlike the other buttons, the VR button is optional and null-checked.
		if (null != m_ButtonVR) {
			m_ButtonVR.Released = ((button) => OnButtonVR());
			m_ButtonVR.IsVisible = CardboardManager.VRModeSupported;
		}

        // Achievements and Login share the duihuanma handler. The best-of button takes
        // getTryBuildModel directly as a method group.
        m_ButtonAchievements.Released   = delegate(GuiButton button) { duihuanma(button); };
		m_ButtonLogin.Released = delegate(GuiButton button) { duihuanma(button); };
        m_ButtonContestPage.Released = delegate(GuiButton button) { OnContestButton(button); };
        m_ButtonBestOfPage.Released     = getTryBuildModel;
        m_ButtonFBPage.Released         = delegate(GuiButton button) { weixinShare(button); };
        m_ButtonSupport.Released        = delegate(GuiButton button) { OpenSupportEmail(); };

        // These start hidden. OnActivated and CheckContest decide what shows.
        m_ButtonLogin.IsVisible			= false;
		m_ButtonAchievements.IsVisible	= false;
        m_ButtonContestPage.IsVisible   = false;

        m_ShopButton = GetChild<GuiButton>("BottomGroup/button_Store", false);
        m_NewsShop = GetChild<GuiText>("BottomGroup/button_Store/News/Label", false);
        m_NewsCollection    = GetChild<GuiText>("BottomGroup/button_Collection/News/Label", false);
        m_NewsSocialClub    = GetChild<GuiText>("BottomGroup/button_Social/News/Label", false);
        m_ImageShopHint = GetChild<GuiImage>("BottomGroup/button_Store/Hint", false);
        // The hint's interpolator is initialized here and stopped in OnHidden.
        m_ShopBubbleInterpolator = m_ImageShopHint.gameObject.GetComponent<GuiTransformInterpolator>();
        m_ShopBubbleInterpolator.Initialize();

        // Each subscription here is removed in OnDeinitialize.
        DlcManager.ProductDownloadEnd += HandleDownloadEnd;
        GameSettings.Changed += OnSettingsChanged;

        Contest.Instance.ContestStarted += OnContestStarted;
        Contest.Instance.ContestFinished += OnContestFinished;

        GuiButton fakeExpertButton = GetChild<GuiButton>("/ExpertStarsButton", false);
        // The expert-stars component gets the menu's lifecycle calls passed on: initialize,
        // activate, open, close and deinitialize.
        m_ExpertStars = fakeExpertButton.GetComponent<GuiFakeExpertStars>();
        m_ExpertStars.OnInitialize(this, true);

        GuiButton shopButton = GetChild<GuiButton>("BottomGroup/button_Store", false);
        Vector2 globalPosition = shopButton.GuiTransform.LocalPositionXY;

        GuiButton collectionButton = GetChild<GuiButton>("BottomGroup/button_Collection", false);
        globalPosition = collectionButton.GuiTransform.LocalPositionXY;

        // Moves the collection button 180 units left in local space. The photos button moves 310
        // and the workbench 180.
        globalPosition.x -= 180f;
        collectionButton.GuiTransform.LocalPositionXY = globalPosition;
        collectionButton.GuiTransform.LocalPositionXY = globalPosition;
        
        GuiButton photostudioButton = GetChild<GuiButton>("BottomGroup/button_Photos", false);
        globalPosition = photostudioButton.GuiTransform.LocalPositionXY;

        globalPosition.x -= 310f;
        photostudioButton.GuiTransform.LocalPositionXY = globalPosition;

        GuiButton buildButton = GetChild<GuiButton>("BottomGroup/button_Workbench", false);
        globalPosition = buildButton.GuiTransform.LocalPositionXY;

        globalPosition.x -= 180f;
        buildButton.GuiTransform.LocalPositionXY = globalPosition;

        GuiButton achievementsButton = GetChild<GuiButton>("button_Achievements", false);
        globalPosition = achievementsButton.GuiTransform.LocalPositionXY;
        // The achievements button is moved 2000 units down.
        globalPosition.y -= 2000f;
        achievementsButton.GuiTransform.LocalPositionXY = globalPosition;

    }

	protected override void OnDeinitialize()
	{
		DlcManager.ProductDownloadEnd -= HandleDownloadEnd;
        GameSettings.Changed -= OnSettingsChanged;
        Contest.Instance.ContestStarted -= OnContestStarted;
        Contest.Instance.ContestFinished -= OnContestFinished;

        m_ExpertStars.OnDeinitialize();
		base.OnDeinitialize();
	}
	
	protected override void OnActivated()
	{
        // The whole activation is skipped while the hub is loading.
        if (Hub.Instance.LoadInProgress)
            return;

		base.OnActivated();

		Hub.Instance.OpenHub();

        UpdateNewsBadges();

        m_ImageShopHint.IsVisible = true;

        m_ButtonBestOfPage.IsVisible = true;
        m_ButtonFBPage.IsVisible = true;

        CheckContest();

        // When logged in, achievements show and sync. Otherwise the login button shows and a login
        // attempt starts unless one is already running. The callback starts LogUser on this
        // component.
        if (GameAchievements.Instance.IsUserLogged()) {
			
			m_ButtonLogin.IsVisible			= false;
			m_ButtonAchievements.IsVisible	= true;
			
			GameAchievements.Instance.SyncLocalAchievements();

		} else {
			
			m_ButtonAchievements.IsVisible	= false;
            m_ButtonLogin.IsVisible			= true;
			
			if( !m_LogUserCoroutineRunning ) {
				
                m_LogUserCoroutineRunning = true;
                GameAchievements.Instance.AttemptToLogUser( (logged) => StartCoroutine( LogUser( logged ) ) );
			}
		}

        // Vouchers are synced on every activation, whatever the login state.
        VoucherManager.Instance.SyncVouchers();

        // The flag is cleared before the popup is pushed, so the gift popup opens once.
        if (PersistentInfo.Instance.openGiftPopup)
        {
            // come consentito solo la prima volta dopo login.

            PersistentInfo.Instance.openGiftPopup = false;
            Frontend.PushView(GuiFrontendHub.viewName_PopupGift);
        }

        m_ExpertStars.OnActivated();
	}


    protected override void OnVisible()
    {
        base.OnVisible();

        m_ShopButton.IsVisible = true;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        m_ExpertStars.OnOpen();
        // Subscribed on open and removed in OnClosed.
        ProductIndexLoader.Instance.ProductIndexChanged += OnPiChanged;
    }

    protected override void OnClosed()
    {
        m_ExpertStars.OnClosed();
        if(VoucherManager.Instance != null)
            ProductIndexLoader.Instance.ProductIndexChanged -= OnPiChanged;
        base.OnClosed();
    }

    void OnButtonVR() {
        // Sets the VR flag before building the current model.
        TelrotroBase.VRMode = true;
        Hub.Instance.TryToBuildModel(GameSave.CurrentModel);
    }

	IEnumerator LogUser( bool value ) {

		// Ends without touching any field if the hub no longer exists.
		if( null == Hub.Instance ) yield break;

		// With no achievement service, the flag clears at once, so OnUpdate can start another
		// attempt on the next frame.
		if( E_ServiceType.NONE == Achievements.GetServiceType() ) { 
			
			m_LogUserCoroutineRunning = false; 
			yield break;
		}
		if( GameAchievements.Instance.IsUserLogged() ) {
			
			m_ButtonLogin.IsVisible			= false;
			m_ButtonAchievements.IsVisible	= true;
            VoucherManager.Instance.SyncVouchers();
            GameAchievements.Instance.SyncLocalAchievements();

		} else {
			
			// Automatic login is tried only once. The setting is stored before Login, so later
			// failed attempts only hide the achievements button.
			if( !GameSave.AutomaticLogInDisabled ) {
				
				GameSave.AutomaticLogInDisabled = true;
				
				Login();

                m_ButtonLogin.IsVisible = false;
			}
			
			m_ButtonAchievements.IsVisible = false;
		}

        // aspettiamo 3s prima di "poterci riprovare"
        yield return new WaitForSeconds(3f);
        // The flag is cleared only after this 3-second wait. OnUpdate, which runs every frame,
        // therefore starts at most one attempt per cycle of roughly 3 seconds or more.
        if (null == Hub.Instance) yield break;

		m_LogUserCoroutineRunning = false;
    }
    protected override void OnHidden()
    {
        m_ShopBubbleInterpolator.Stop();
        base.OnHidden();
    }
    protected override void OnUpdate()
	{
        if (Hub.Instance.LoadInProgress)
            return;
  
		base.OnUpdate();

        // Checked every frame, so the buttons follow a login that completes outside LogUser.
        if (!GameAchievements.Instance.IsUserLogged())
        {

            if (!m_LogUserCoroutineRunning)
            {

                m_LogUserCoroutineRunning = true;
                GameAchievements.Instance.AttemptToLogUser((logged) => StartCoroutine(LogUser(logged)));
            }

            m_ButtonAchievements.IsVisible = false;
        }else
        {
            m_ButtonAchievements.IsVisible = true;
            m_ButtonLogin.IsVisible = false;
        }

    }
	#endregion // Main methods

	#region Private methods

	private void ShowAchievements() {
		
		// Does nothing unless a user is logged in.
		if( GameAchievements.Instance.IsUserLogged() ) Achievements.ShowAchievements();
	}

	private void Login() {
		
        // Needs a CloudLogin instance and no connect already pending. "SocialLoginEnabled" is
        // stored as 1 before connecting.
        if ( null != CloudLogin.Instance && !m_iOSLoginCoroRunning) {

            m_iOSLoginCoroRunning = true;

            PlayerPrefs.SetInt("SocialLoginEnabled", 1);
            CloudLogin.Instance.Connect((logged) => StartCoroutine(ConnectToService(logged)));
        }
	}

	IEnumerator ConnectToService(bool value) {

        if (null == Hub.Instance) yield break;

        // On success both buttons are hidden. OnUpdate shows achievements once IsUserLogged
        // reports true.
        if (value) {

			m_ButtonLogin.IsVisible			= false;
			m_ButtonAchievements.IsVisible	= false;

		} else {

			m_ButtonLogin.IsVisible			= true;
			m_ButtonAchievements.IsVisible	= false;

		}

		m_iOSLoginCoroRunning = false;
	}

    void HandleDownloadEnd(ProductDlc obj)
    {
        if(IsVisible)   // se non visibile, il model non viene aggiornato
            UpdateNewsBadges();
    }

    void UpdateNewsBadges()
    {
        // The collection badge is updated only when the product list exists. With a null list, it
        // keeps its previous text and visibility.
        int newsShopCount = 0;
        if(ProductIndexLoader.Instance.productDlcs != null)
        {
            List<ProductDlc> products = ProductIndexLoader.Instance.productDlcs;
            for (int i = 0; i < products.Count; i++)
                if (products[i].IsNew())
                    newsShopCount++;

            m_NewsCollection.Text = newsShopCount > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", newsShopCount);
            m_NewsCollection.Parent.IsVisible = newsShopCount > 0;
        }

        // Server count minus the saved count. For example, 5 minus 3 shows "2". A result of zero
        // or less hides the badge.
        int newsInSocialClub = GameSettings.Social.NewsInSocialClub - GameSave.NewsInSocialClub;
        m_NewsSocialClub.Text = newsInSocialClub > MAX_NEWS_BADGE_COUNT ? string.Format("{0}+", MAX_NEWS_BADGE_COUNT) : string.Format("{0}", newsInSocialClub);
        m_NewsSocialClub.Parent.IsVisible = newsInSocialClub > 0;
    }

    bool CheckContest()
    {
        // The result both sets the contest button's visibility and is returned to callers.
        bool contestActive = Contest.Instance.Check();
        m_ButtonContestPage.IsVisible = contestActive;
        
        return contestActive;
    }

    void OnSettingsChanged()
    {
        // Rechecks only when settings are synchronized, the hub is not loading and the menu is
        // active.
        if (GameSettings.IsSynchronized && !Hub.Instance.LoadInProgress && IsActive)
        {
            CheckContest();
        }
    }

    void OnContestButton(GuiButton btn)
    {
        // Rechecked on tap, so the page opens only while Check still reports a contest.
        if (CheckContest())
        {
            TelrotroUtils.ShowWeb(GameSettings.Generic.URLContest);
        }
    }

    void OnContestStarted()
    {
        ShowContestView(POPUP_CONTEST_START);
    }

    void OnContestFinished()
    {
        ShowContestView(POPUP_CONTEST_END);
    }

    void ShowContestView(string vname)
    {
        if (vname != null && !Frontend.Contains<GuiViewPopupContest>(true) ) // se ne sta' aprendo uno... no doppio overlay
        { 
            // FastAs gives null for a view of another type, and then no handler is attached.
            GuiViewPopupContest popup = Frontend.PushView(vname).FastAs<GuiViewPopupContest>();
            if (popup.FastIsNull())
                return;

            popup.HasClosed += (bool result) =>
            {
                if (result)
                {
                    TelrotroUtils.ShowWeb(GameSettings.Generic.URLContest);
                }
            };
        }
    }

    void OnPiChanged()
    {
        if(IsVisible)
         UpdateNewsBadges();
    }

    /// <summary>
    /// Builds a mailto link whose subject and body are percent-encoded with Uri.EscapeDataString.
    /// The body lines are joined with newlines and include the build version.
    /// </summary>
    static void OpenSupportEmail() {

        string emailAddress = "support@publisher.example";
        string emailTopic = "模型世界";
        string[] emailLines = new string[] 
        {
            "\n",
            "========================",
            "当前版本: " + BuildInfo.Version.ToString(),
            "感谢您所反馈的问题: ", 
            "=========================", "\n"
        };

        
        string emailBody = string.Join( "\n", emailLines );

        string escapedSubject = System.Uri.EscapeDataString( emailTopic );
        string escapedBody = System.Uri.EscapeDataString( emailBody );
        string uri = string.Format( "mailto:{0}?subject={1}&body={2}", emailAddress, escapedSubject, escapedBody );
        
        Application.OpenURL( uri );
    }

    public void getTryBuildModel(GuiButton gui)
    {
        // Steps the "meirirenwu" value. At 0 it picks a package into "meirimodel", stores today's
        // day of month in "renwulengque", and moves to 1 with time 1. At 1 it moves to 2 with time
        // 2, and at 2 to 4 with time 3. For 0 through 2, and any other value except 4, it then
        // builds "meirimodel". At 4 it only activates the About child and builds nothing.
        if (PlayerPrefs.GetInt("meirirenwu") == 4)
        {
            base.transform.FindChild("button_BestOfPage/About").GetComponent<Transform>().gameObject.SetActive(true);
        }
        else
        {
            if (PlayerPrefs.GetInt("meirirenwu") == 0)
            {
                pn = getModelPackageName();
                PlayerPrefs.SetString("meirimodel", pn);
                PlayerPrefs.SetInt("renwulengque", System.DateTime.Now.Day);
                PlayerPrefs.SetInt("meirirenwu", 1);
                WanChengRenWu.time = 1;
            }
            else if (PlayerPrefs.GetInt("meirirenwu") == 1)
            {
                PlayerPrefs.SetInt("meirirenwu", 2);
                WanChengRenWu.time = 2;
            }
            else if (PlayerPrefs.GetInt("meirirenwu") == 2)
            {
                PlayerPrefs.SetInt("meirirenwu", 4);
                WanChengRenWu.time = 3;
            }
            // Builds whatever package name "meirimodel" holds, including one stored by an earlier
            // call.
            Hub.hub.TryToBuildModel(PlayerPrefs.GetString("meirimodel"));
        }
    }
    public string getModelPackageName()
    {
            // The integer Random.Range excludes its upper bound, so the roll is 1 to 8. Each case
            // returns its package only when the matching PlayerPrefs key equals 1, and otherwise
            // returns "AlternateRotation". For example, a roll of 7 with "Hammer1" unset gives
            // "AlternateRotation". Rolls 1 and 6 always give it.
            randomnum = UnityEngine.Random.Range(1, 9);
            switch (randomnum)
            {
                case 1: return "AlternateRotation";
                case 2: if (PlayerPrefs.GetInt("ScaniaCrane1") == 1) return "ScaniaCrane"; else return "AlternateRotation";
                case 3: if (PlayerPrefs.GetInt("ReciprocatingMotion1") == 1) return "ReciprocatingMotion"; else return "AlternateRotation";
                case 4: if (PlayerPrefs.GetInt("CatapultL11") == 1) return "CatapultL1"; else return "AlternateRotation";
                case 5: if (PlayerPrefs.GetInt("LanternSystem1") == 1) return "LanternSystem"; else return "AlternateRotation";
                case 6: return "AlternateRotation";
                case 7: if (PlayerPrefs.GetInt("Hammer1") == 1) return "Hammer"; else return "AlternateRotation";
                case 8: if (PlayerPrefs.GetInt("MirrorGrinding1") == 1) return "MirrorGrinding"; else return "AlternateRotation";
                default: return "AlternateRotation";
            }
    }
    public void weixinShare(GuiButton gui)
    {
        Plugin_Miririo.Share(2);
    }
    public void duihuanma(GuiButton duihuan)
    {
        Plugin_Miririo.duiHM();
    }
	#endregion // Private methods
}
