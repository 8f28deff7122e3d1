using UnityEngine;
using Xunit;
using static Unity;

// PH3: the photo studio's background from the device's album (the Etcetera stand-in hands over the picture
// that the player's `album` command or the test names), in the building scene (Assets/Scenes/dlc.txt).
public class PhotoStudioAlbumTests
{
	// The tutorial kit in the photo studio, opened from game mode, of a player whose tutorial is done.
	static void OpenPhotoStudio()
	{
		Unity.Start();
		GameSave.TutorialProgress = Tutorial.E_Progress.End.ToString();
		PersistentInfo.Instance.modelInfo = PersistentInfo.Instance.tutorialModelInfo;
		Engine.LoadScene("dlc");
		Assert.True(Host.RunUntil(() => Game.Instance != null && Game.Instance.Model != null && !Game.LoadInProgress && Frontend != null && Frontend.TopView is GuiMenuBox));
		Game.Instance.OpenGameMode();
		Engine.Run(1f);
		Game.Instance.OpenPhotoStudio();
		Engine.Run(1f);
		Assert.IsType<GuiMenuPhotoStudio>(Frontend.TopView);
	}

	// A picture of that size in the album: blue, with green bands of a tenth of its height at top and bottom.
	static void PutInAlbum(int width, int height)
	{
		Texture2D picture = new Texture2D(width, height, TextureFormat.RGB24, false);
		Color[] pixels = new Color[width * height];
		for (int i = 0; i < pixels.Length; i++)
		{
			int y = i / width;
			pixels[i] = y < height / 10 || y >= height - height / 10 ? Color.green : Color.blue;
		}
		picture.SetPixels(pixels);
		string file = Path.Combine(Application.temporaryCachePath, "album.png");
		Directory.CreateDirectory(Application.temporaryCachePath);
		File.WriteAllBytes(file, picture.EncodeToPNG());
		EtceteraAndroid.AlbumPicture = file;
	}

	// A tap on the background list's album entry.
	static void TapAlbumEntry()
	{
		GuiPhotoBackgroudsRenderer entry = UnityEngine.Object.FindObjectsOfType(typeof(GuiPhotoBackgroudsRenderer)).Cast<GuiPhotoBackgroudsRenderer>()
			.Single(r => r.Data != null && r.Data.background.category == BackgroundBase.E_Category.E_CUserImage);
		Touch(entry.GetComponent<GuiTransform>().ScreenPosition.center);
	}

	[Fact]
	public void AlbumPictureIsScaledCroppedAndSetAsTheBackgroundAndAPhotoOnItSaves()
	{
		OpenPhotoStudio();
		try
		{
			PutInAlbum(2400, 1800);
			TapAlbumEntry();
		}
		finally
		{
			EtceteraAndroid.AlbumPicture = null;
		}

		// Scaled to the photos' width, then cut to their aspect: the green bands are gone.
		Texture2D background = (Texture2D)GameCamera.Instance.Background.BackgroundTexture;
		Assert.Equal(ItemPhoto.photoSizeX, background.width);
		Assert.Equal(ItemPhoto.photoSizeY, background.height);
		Assert.Equal(Color.blue, background.GetPixel(0, 0));
		Assert.Equal(Color.blue, background.GetPixel(background.width - 1, background.height - 1));

		int saved = 0;
		PhotoStudio.Instance.SavedPhoto += () => saved++;
		Tap("GuiFrontendMain/Screen_PhotoStudio/button_Shoot");
		Assert.True(Host.RunUntil(() => saved == 1, 3f));
		Assert.Equal(1, PhotoMeta.Load("DodgeViper_prefab").ItemsCount());
	}

	[Fact]
	public void PictureOfEightPixelsOrLessIsRefusedWithAToast()
	{
		OpenPhotoStudio();
		try
		{
			PutInAlbum(8, 8);
			TapAlbumEntry();
		}
		finally
		{
			EtceteraAndroid.AlbumPicture = null;
		}

		Assert.Null(GameCamera.Instance.Background.BackgroundTexture);
		Assert.Equal(1057, Frontend.GetView<GuiViewPopupToast>().Text.TextID);
	}
}
