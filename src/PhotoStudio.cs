using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The photo stage of the kit scene: its backgrounds (the children), the background picked, and the
// shot: the photo camera's picture of the kit saved with its thumbnail and its entry in the kit's
// photo list.
public class PhotoStudio : MonoBehaviour
{
	// The names of the GUI interpolators that hide the studio's controls and show the live
	// background's controls.
	public const string HIDE_GUI_INTERPOLATOR_NAME = "HideGui";
	public const string SWITCH_TO_LIVE_BCKG_INTERPOLATOR_NAME = "SwitchToLiveBackground";

	private const int ThumbnailDivider = 4;
	private const float FlashTime = 0.2f;

	public delegate void SavedPhotoDelegate();
	public delegate void PhotoRenderTargetIsReadyDelegate(Texture texture);
	public delegate void HideGuiOnPhotoStudioDelegate(bool hide);

	// The photo is saved.
	public SavedPhotoDelegate SavedPhoto;
	// The new photo, to show while it is being saved.
	public PhotoRenderTargetIsReadyDelegate PhotoRenderTargetIsReady;
	public HideGuiOnPhotoStudioDelegate HideGuiOnPhotoStudio;

	private Texture2D m_LastPhoto;

	public static PhotoStudio Instance { get; private set; }

	public bool isShown { get; private set; }

	public ItemBackground selectedBackground { get; set; }

	public BackgroundManager backgroundManager { get; private set; }

	// The GUI's field of view slider, 0 .. 1.
	public float fovSliderValue { get; set; }

	// The photos of the current kit.
	public int modelPhotosCounter { get; private set; }

	private void Awake()
	{
		Instance = this;
		fovSliderValue = 0.5f;
		backgroundManager = new BackgroundManager(new List<BackgroundBase>(GetComponentsInChildren<BackgroundBase>(true)));
	}

	private void OnDestroy()
	{
		Destroy(m_LastPhoto);
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void Show(bool show)
	{
		isShown = show;
		if (show)
		{
			UpdatePhotosCountByModel();
		}
	}

	public void HideGui(bool hide)
	{
		if (HideGuiOnPhotoStudio != null)
		{
			HideGuiOnPhotoStudio(hide);
		}
	}

	public void UpdatePhotosCountByModel()
	{
		Model model = Game.Instance != null ? Game.Instance.Model : null;
		modelPhotosCounter = model != null ? PhotoMeta.Load(PhotosName(model)).ItemsCount() : 0;
	}

	// The shot runs on this object, which the GUI puts away once it has shown the new photo.
	public void CreatePhoto(GuiImage flash, GuiFrontend frontend)
	{
		gameObject.SetActive(true);
		StartCoroutine(_CreatePhoto(flash, frontend));
	}

	private IEnumerator _CreatePhoto(GuiImage flash, GuiFrontend frontend)
	{
		// The world is drawn first, so the shot shows this frame's scene.
		yield return new WaitForEndOfFrame();

		Model model = Game.Instance.Model;
		int width = ItemPhoto.photoSizeX;
		int height = ItemPhoto.photoSizeY;

		RenderTexture target = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.Default);
		bool photoCamera = GameCamera.Instance.PhotoCamera != null;
		if (photoCamera)
		{
			GameCamera.Instance.ChangeActiveStateOfPhotoCamera(true);
		}
		GameCamera.Instance.RenderScreenPhoto(target);
		if (photoCamera)
		{
			GameCamera.Instance.ChangeActiveStateOfPhotoCamera(false);
		}

		Destroy(m_LastPhoto);
		m_LastPhoto = RenderUtils.RenderTextureToTexture2D(target, TextureFormat.RGB24);
		Texture2D thumbnail = new Texture2D(width / ThumbnailDivider, height / ThumbnailDivider, TextureFormat.RGB24, false);
		ItemPhoto.DuplicateRenderTextureToThumbnail(thumbnail, target);
		RenderTexture.ReleaseTemporary(target);

		if (PhotoRenderTargetIsReady != null)
		{
			PhotoRenderTargetIsReady(m_LastPhoto);
		}

		string name = PhotosName(model);
		PhotoMeta meta = PhotoMeta.Load(name);
		PhotoMeta.ItemData item = meta.GetNewItem();
		GameSave.SavePhoto(name, item.Guid, m_LastPhoto);
		GameSave.SavePhotoThumbnail(name, item.Guid, thumbnail, false, 100);
		meta.Save();
		Destroy(thumbnail);

		modelPhotosCounter = meta.ItemsCount();
		ReportPhotoAchievements(frontend);

		yield return Flash(flash);

		if (SavedPhoto != null)
		{
			SavedPhoto();
		}
	}

	private IEnumerator Flash(GuiImage flash)
	{
		if (flash == null)
		{
			yield break;
		}

		flash.IsVisible = true;
		for (float time = 0f; time < FlashTime; time += Time.deltaTime)
		{
			flash.FadeAlpha = 1f - time / FlashTime;
			yield return null;
		}
		flash.FadeAlpha = 0f;
		flash.IsVisible = false;
	}

	// Each photo adds 5% to twenty photos and 1% to a hundred.
	private static void ReportPhotoAchievements(GuiFrontend frontend)
	{
		GameAchievements achievements = GameAchievements.Instance;
		if (!achievements.IsAchievementUnlocked(E_AchievementID.CreateTwentyPhotos))
		{
			achievements.ReportAchievement(E_AchievementID.CreateTwentyPhotos, achievements.GetAchievementProgress(E_AchievementID.CreateTwentyPhotos) + 5f, frontend, true);
		}

		if (!achievements.IsAchievementUnlocked(E_AchievementID.CreateHundredPhotos))
		{
			achievements.ReportAchievement(E_AchievementID.CreateHundredPhotos, achievements.GetAchievementProgress(E_AchievementID.CreateHundredPhotos) + 1f, frontend, true);
		}
	}

	// A kit's photos are kept under its package, as its saves are.
	private static string PhotosName(Model model)
	{
		return string.IsNullOrEmpty(model.AssetBundleInfo.PackageName) ? model.name : model.AssetBundleInfo.PackageName;
	}
}
