/*
 * Shows up to three expert stars based on VoucherManager.Instance.AchievedStars, plus an about
 * panel that the stars button opens and its close button hides. OnInitialize must run first. It
 * resolves every child under either the hub path set or the grouped path set, hides them all, and
 * subscribes to the voucher sync and update events, which OnDeinitialize removes. OnOpen shows the
 * achieved stars, OnClosed hides them, and each voucher data event runs both. In hub mode,
 * OnActivated plays the stars' interpolators the first time it runs.
 */
using UnityEngine;

public sealed class GuiFakeExpertStars : MonoBehaviour
{
	public const string EXPERT_STARS_BT = "/Group/ExpertStarsButton";
	public const string EXPERT_STARS_BT_HUB = "/ExpertStarsButton";
	private const string EXPERT_STARS_IMG = "/Group/ExpertStarsButton/About";
	private const string EXPERT_STAR_FIRST = "/Group/ExpertStarsButton/Star1";
	private const string EXPERT_STAR_SECOND = "/Group/ExpertStarsButton/Star2";
	private const string EXPERT_STAR_THIRD = "/Group/ExpertStarsButton/Star3";
	private const string EXPERT_STARS_IMG_CLOSE = "/Group/ExpertStarsButton/About/Close";


	private GuiButton m_ExpertStarsButton = null;
	private GuiButton m_ExpertStarsClose = null;
	private GuiImage  m_ExpertStarsImage = null;

	private const string EXPERT_STARS_IMG_HUB = "/ExpertStarsButton/About";
	private const string EXPERT_STAR_FIRST_HUB = "/ExpertStarsButton/Star1";
	private const string EXPERT_STAR_SECOND_HUB = "/ExpertStarsButton/Star2";
	private const string EXPERT_STAR_THIRD_HUB = "/ExpertStarsButton/Star3";
	private const string EXPERT_STARS_IMG_CLOSE_HUB = "/ExpertStarsButton/About/Close";

	private const int STARS_COUNT = 3;
	
	private GuiImage [] m_ExpertStars = null;
	private GuiTransformInterpolator [] m_Animations = null;
	/// <summary>
	/// Set by the first OnActivated that plays the animations, so later activations never replay
	/// them.
	/// </summary>
	private bool m_WasActivatedOnce = false;

	public void OnInitialize (GuiView parent, bool hub = false)
	{
		// image
		m_ExpertStarsImage           = parent.GetChild<GuiImage>(hub?EXPERT_STARS_IMG_HUB:EXPERT_STARS_IMG);
		m_ExpertStarsImage.IsVisible = false;

		// stars
		m_ExpertStars = new GuiImage[STARS_COUNT];
		m_ExpertStars[2]           = parent.GetChild<GuiImage>(hub ? EXPERT_STAR_THIRD_HUB : EXPERT_STAR_THIRD);
		m_ExpertStars[2].IsVisible = false;
		m_ExpertStars[1]           = parent.GetChild<GuiImage>(hub ? EXPERT_STAR_SECOND_HUB : EXPERT_STAR_SECOND);
		m_ExpertStars[1].IsVisible = false;
		m_ExpertStars[0]           = parent.GetChild<GuiImage>(hub ? EXPERT_STAR_FIRST_HUB : EXPERT_STAR_FIRST);
		m_ExpertStars[0].IsVisible = false;

		// Only hub mode collects interpolators; elsewhere m_Animations stays null and OnActivated
		// returns without doing anything.
		if (hub == true)
		{
			m_Animations = new GuiTransformInterpolator[STARS_COUNT];
			m_Animations[2] = m_ExpertStars[2].GetComponent<GuiTransformInterpolator>();
			m_Animations[1] = m_ExpertStars[1].GetComponent<GuiTransformInterpolator>();
			m_Animations[0] = m_ExpertStars[0].GetComponent<GuiTransformInterpolator>();
		}

		// button
		m_ExpertStarsButton = parent.GetChild<GuiButton>(hub?EXPERT_STARS_BT_HUB:EXPERT_STARS_BT);
		m_ExpertStarsButton.Released += (bt) => {
			m_ExpertStarsImage.IsVisible = true;
		};

		// close button
		m_ExpertStarsClose = parent.GetChild<GuiButton>(hub?EXPERT_STARS_IMG_CLOSE_HUB:EXPERT_STARS_IMG_CLOSE);
		m_ExpertStarsClose.Released += (bt) => {
			m_ExpertStarsImage.IsVisible = false;
		};

		// register to cloud sync for statuses reload
		VoucherManager.Instance.DataSynced  += OnCloudData;
		VoucherManager.Instance.DataUpdated += OnCloudData;
	}

	public void OnDeinitialize ()
	{
		// unregister when deactivated
		if(VoucherManager.Instance != null) {
			VoucherManager.Instance.DataSynced  -= OnCloudData;
			VoucherManager.Instance.DataUpdated -= OnCloudData;
		}
	}

	public void OnOpen ()
	{
		ChangeStatuses(true);
	}

	public void OnClosed ()
	{
		ChangeStatuses(false);
	}

	public void OnActivated()
	{
        if (m_WasActivatedOnce == true) {
            return;
        }

		if(m_Animations == null) {
            return;
		}

		// play animations
        for (int i = 0; i < STARS_COUNT; i++) {
			m_Animations[i].Play(false, false);
		}
        
		// set once
        m_WasActivatedOnce = true;
	}

	/// <summary>
	/// Hides all three stars before showing the achieved ones, so a star shown earlier disappears
	/// when the new count is lower; e.g. dropping from 3 to 1 leaves only star 0 visible.
	/// </summary>
	private void OnCloudData (bool synced)
	{
		// refresh
		OnClosed();
		OnOpen();
	}

	private void ChangeStatuses (bool visib)
	{
		// Showing uses the achieved count, capped at 3 by the loop; e.g. 2 shows stars 0 and 1,
		// and 0 or less shows none. Hiding always covers all three.
		int N = visib == true ? VoucherManager.Instance.AchievedStars : 3;
		for(int i=0; i< N && i < 3; i++) {
			m_ExpertStars[i].IsVisible = visib;
		}
	}
}
