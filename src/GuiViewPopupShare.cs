/*
 * Share popup for the photo selected in PhotoEditor. OnVisible fills in the caption, a default
 * message with hashtags, a thumbnail fitted to the photo's aspect ratio, and the analytics names;
 * it also adds or removes the Contest option depending on whether a contest is active. The view is
 * its own GuiList data provider, so each entry in availableShareOptions becomes a button whose
 * release calls ButtonShare. ButtonShare re-renders the photo when its shape differs, encodes it
 * as PNG or JPEG, and passes it to ButtonShare_Android, which writes it to disk and hands it to
 * Plugin_Miririo or MFImageSharing. Static fields carry the Facebook upload state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class GuiViewPopupShare : GuiView, IGuiListDataProvider
{
    //----------------------------------------------------------------------------------------------
    private struct ShareOptionInfo
    {
        public E_ShareOption option;
        public int textID;
        /// <summary>
        /// The default, int.MaxValue, means PNG. Any other value selects JPEG at that quality, for
        /// example 90 for Facebook and Contest.
        /// </summary>
        public int imageQuality;

        //----------------------------------------------------------------------------------------------
        public ShareOptionInfo(E_ShareOption option, int textID, int imageQuality = int.MaxValue)
        {
            this.option = option;
            this.textID = textID;
            this.imageQuality = imageQuality;
        }
    }

    //----------------------------------------------------------------------------------------------
    private struct AnalyticsInfo
    {
        /// <summary>
        /// Filled in OnVisible. While a Facebook upload is running, a copy of it is held in
        /// m_AnalyticsInfoUploading.
        /// </summary>
        public string productId;
        public string effectName;
        public string borderName;
    }

    //----------------------------------------------------------------------------------------------
    private enum E_ShareOption
    {
        Facebook,
        Instagram,
        Twitter,
        GooglePlus,
        Tumblr,
        Pinterest,
        SystemDialog,
        PhotoGallery,

        /// <summary>
        /// Not in the default list; OnVisible inserts or removes it each time the view is shown,
        /// following Contest.Instance.IsActiveNow.
        /// </summary>
        Contest,

        Share
    }

    //----------------------------------------------------------------------------------------------
    #region Private data members

    //----------------------------------------------------------------------------------------------
    private GuiText m_Caption;

    //----------------------------------------------------------------------------------------------
    private GuiImage m_ImageThumbnail;

    //----------------------------------------------------------------------------------------------
    private GuiTextInput m_TextInputMessage;

    /// <summary>
    /// Each row of this list is a share button filled in by UpdateRenderer.
    /// </summary>
    private GuiList m_ShareButtonGuiList;
    
    //----------------------------------------------------------------------------------------------
    private Rect m_ImageThumbnailRect;

    //----------------------------------------------------------------------------------------------
    private bool m_ImageThumbnailRectDirty = true;
    
    //----------------------------------------------------------------------------------------------
    private string m_ModelName;

    //----------------------------------------------------------------------------------------------
    private string m_HashTag;

    //----------------------------------------------------------------------------------------------
    private AnalyticsInfo m_AnalyticsInfo;

    //----------------------------------------------------------------------------------------------
    private static AnalyticsInfo m_AnalyticsInfoUploading;

    //----------------------------------------------------------------------------------------------
    private static bool m_UploadingToFB = false;

    //----------------------------------------------------------------------------------------------
    private List<ShareOptionInfo> availableShareOptions;

    #endregion


    #region IGuiListDataProvider implementation

    //----------------------------------------------------------------------------------------------
    void IGuiListDataProvider.UpdateRenderer(int index, GuiBehaviour renderer)
    {
        var button = renderer as GuiButton;
        // Renderers whose index is past the end of the list are left untouched.
        if (button != null && index < availableShareOptions.Count)
        {
            var soi = availableShareOptions[index];
            // soi is a fresh local on each call, so each button's lambda keeps its own option.
            button.Released = (_) => ButtonShare(_, soi.option);
            button.TextID = soi.textID;
            var iconObjName = "Icon_" + soi.option;
            // The icon child is named Icon_ followed by the option's enum name, for example
            // Icon_PhotoGallery. A button without such a child gets no icon change.
            var icon = button.GetChild<GuiImage>(iconObjName, includeInvisible: false);
            if (icon != null)
            {
                icon.IsVisible = true;
            }
            // The Facebook button's text and enabled state follow m_UploadingToFB, so the list is
            // invalidated whenever that flag changes.
            if (soi.option == E_ShareOption.Facebook)
            {
                if (m_UploadingToFB)
                {
                    button.TextID = 1066;
                    button.IsEnabled = false;
                }
                else
                {
                    button.IsEnabled = true;
                }
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    int IGuiListDataProvider.ItemsCount
    {
        get
        {
            return availableShareOptions.Count;
        }
    }

    #endregion

    #region Overriden Frontend.View methods

    //----------------------------------------------------------------------------------------------
    protected override void OnInitialize()
    {
        base.OnInitialize();

        m_Caption = GetChild<GuiText>("CaptionLabel");
        m_ImageThumbnail = GetChild<GuiImage>("ImageThumbnail");
        m_TextInputMessage = GetChild<GuiTextInput>("ShareTextInput");
        m_ShareButtonGuiList = GetChild<GuiList>("ShareButtonList");
        // ItemsCount and UpdateRenderer read availableShareOptions, which is filled a few lines
        // below in GetAvailableShareOptions.
        m_ShareButtonGuiList.DataProvider = this;
        m_ShareButtonGuiList.IsFocusable = false;

        // Paired with MFImageSharing.Close in OnDeinitialize.
        MFImageSharing.Init();

        GetAvailableShareOptions();
    }

    //----------------------------------------------------------------------------------------------
    protected override void OnDeinitialize()
    {
        MFImageSharing.Close();

        base.OnDeinitialize();
    }

    //----------------------------------------------------------------------------------------------
    protected override void OnVisible()
    {
        base.OnVisible();
        var modelName = PhotoEditor.Instance.selectedItemPhoto.modelName;
        // When no ModelInfo is found, the raw model name is used for the caption and for
        // analytics, and no model hashtag is added.
        var modelInfo = GetModelInfo(modelName);
        if (modelInfo != null)
        {
            m_ModelName = TextDatabase.Localize[modelInfo.DisplayNameId];
            m_HashTag = AddHashSymbol(modelInfo.HashTag);
            m_AnalyticsInfo.productId = modelInfo.ProductId;
        }
        else
        {
            m_ModelName = modelName;
            m_HashTag = null;
            m_AnalyticsInfo.productId = modelName;
        }
        m_Caption.Text = string.Format(TextDatabase.Localize[1067], m_ModelName);
        // checkIfContains is false because the freshly formatted text cannot already hold the
        // tags, so both tags are appended directly.
        m_TextInputMessage.Text = AddHashtags(string.Format(TextDatabase.Localize[1068], m_ModelName), checkIfContains: false);

        m_ImageThumbnail.Material = PhotoEditor.Instance.selectedItemPhoto.materialRender;

        if (m_ImageThumbnailRectDirty)
        {
            m_ImageThumbnailRectDirty = false;
            m_ImageThumbnailRect = m_ImageThumbnail.GuiTransform.LocalPosition;
        }

        var position = m_ImageThumbnailRect;
        // Photos narrower than 3:2 get a narrower thumbnail that stays centred. For example, a
        // square photo in a stored 300x200 rect becomes 200 wide and moves right by 50. A ratio of
        // 1.5 or more keeps the stored rect.
        var textureRatio = (float)(PhotoEditor.Instance.selectedItemPhoto.textureFull.width) / PhotoEditor.Instance.selectedItemPhoto.textureFull.height;
        if (1.5f > textureRatio)
        {
            var oldWidth = position.width;
            position.width = position.height * textureRatio;
            position.x += (oldWidth - position.width) * 0.5f;
        }
        m_ImageThumbnail.GuiTransform.LocalPosition = position;

        int effectId = PhotoEditor.Instance.selectedItemPhoto.effectIdDesire;
        m_AnalyticsInfo.effectName = PhotoEditor.Instance.photoEffectManager.FindPhotoEffect(effectId).photoEffect.name;
        int borderId = PhotoEditor.Instance.selectedItemPhoto.borderIdDesire;
        m_AnalyticsInfo.borderName = PhotoEditor.Instance.photoEffectManager.FindPhotoBorder(borderId).photoBorder.name;

        // A new Contest option is appended at the end with JPEG quality 90, and is removed again
        // once the contest is no longer active.
        int ind = availableShareOptions.FindIndex(item => (item.option == E_ShareOption.Contest));
        if (Contest.Instance.IsActiveNow)
        {
            if (ind < 0)
            {
                availableShareOptions.Insert(availableShareOptions.Count, new ShareOptionInfo(E_ShareOption.Contest, 1085, 90));
            }
        }
        else if(ind >= 0)
        {
            availableShareOptions.RemoveAt(ind);
        }
    }

    #endregion


    #region Private

    //----------------------------------------------------------------------------------------------
    private static ModelInfo GetModelInfo(string packageName)
    {
        // Sources are tried in order: the full product index, then the running game's model, then
        // the tutorial model. The game's model is returned without comparing package names, and
        // the as cast yields null when the index match is not a ModelInfo.
        if(SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.isFullyLoaded)
        {
            return SingletonMonoBehaviourPersistent<ProductIndexLoader>.Instance.productInfo.Find(mi => (mi.PackageName == packageName)) as ModelInfo;
        }
        else
        {
            if(Game.Instance != null && Game.Instance.Model != null)
            {
                return Game.Instance.Model.AssetBundleInfo;
            }
            else
            {
                if(PersistentInfo.Instance.tutorialModelInfo != null && PersistentInfo.Instance.tutorialModelInfo.PackageName == packageName)
                {
                    return PersistentInfo.Instance.tutorialModelInfo;
                }                
            }
        }
        return null;
    }

    //----------------------------------------------------------------------------------------------
    private void GetAvailableShareOptions ()
    {
        // Facebook uses JPEG at quality 90; the gallery and system dialog use the PNG default.
        availableShareOptions = new List<ShareOptionInfo> { new ShareOptionInfo(E_ShareOption.Facebook, 1060, 90), 
                                                                new ShareOptionInfo(E_ShareOption.PhotoGallery, 1061),
                                                                new ShareOptionInfo(E_ShareOption.SystemDialog, 1062)

                                                                };
    }

    //----------------------------------------------------------------------------------------------
    private void ButtonShare(GuiButton button, E_ShareOption shareOption)
    {
        // Facebook gets the message exactly as typed. Every other option gets the model and fixed
        // hashtags appended if they are missing.
        var message = (shareOption == E_ShareOption.Facebook ? m_TextInputMessage.Text : AddHashtags(m_TextInputMessage.Text));

        var imageQuality = availableShareOptions.Find(soi => soi.option == shareOption).imageQuality;
        // Quality int.MaxValue selects PNG encoding and a .png path; any other value selects JPEG
        // and .jpg.
        bool useDefaultQuality = (imageQuality == int.MaxValue);

        float texDisplayedRatio = (float)(PhotoEditor.Instance.selectedItemPhoto.textureFull.width) / PhotoEditor.Instance.selectedItemPhoto.textureFull.height;
        // The full texture's ratio is the photo's real shape, while the render texture's ratio is
        // the shape of the image currently available for sharing.
        float texRenderedRatio = PhotoEditor.Instance.selectedItemPhoto.textureRender.width / (float)PhotoEditor.Instance.selectedItemPhoto.textureRender.height;
        RenderTexture texture = PhotoEditor.Instance.selectedItemPhoto.textureRender;        

        if (shareOption == E_ShareOption.Instagram)
        {
            // Instagram renders into a temporary square texture whose side equals the photo's
            // height.
            texture = RenderTexture.GetTemporary(PhotoEditor.Instance.selectedItemPhoto.textureFull.height, PhotoEditor.Instance.selectedItemPhoto.textureFull.height);
            PhotoEditor.Instance.RenderPhoto(true, PhotoEditor.Instance.selectedItemPhoto, PhotoEditor.Instance.selectedPhotoEffect, PhotoEditor.Instance.selectedPhotoBorder, texture);
        }
        else if (0.05f < Mathf.Abs(texDisplayedRatio - texRenderedRatio))
        {
            // When the two ratios differ by more than 0.05, for example 1.333 against 1.5, the
            // photo is rendered again at full size so the shared image keeps its real shape.
            texture = RenderTexture.GetTemporary(PhotoEditor.Instance.selectedItemPhoto.textureFull.width, PhotoEditor.Instance.selectedItemPhoto.textureFull.height);
            PhotoEditor.Instance.RenderPhoto(true, PhotoEditor.Instance.selectedItemPhoto, PhotoEditor.Instance.selectedPhotoEffect, PhotoEditor.Instance.selectedPhotoBorder, texture);
        }
        var image = (useDefaultQuality ? RenderUtils.RenderTextureToPngImage(texture) : RenderUtils.RenderTextureToJpegImage(texture, imageQuality));
        // Every share reuses the same file under persistentDataPath, overwriting the previous
        // image.
        var photoToSharePath = Application.persistentDataPath + @"/Telrotro_photo" + (useDefaultQuality ? ".png" : ".jpg");

        // Only temporary textures are released, and only after encoding. The photo's own
        // textureRender stays owned by PhotoEditor.
        if (texture != PhotoEditor.Instance.selectedItemPhoto.textureRender)
        {
            RenderTexture.ReleaseTemporary(texture);
            texture = null;
        }
		
		
        ButtonShare_Android(shareOption, message, image, photoToSharePath);
        System.GC.Collect();
    }

    //----------------------------------------------------------------------------------------------
    private string AddHashtags(string message, bool checkIfContains = true)
    {
        if (!string.IsNullOrEmpty(m_HashTag))
        {
            // The check ignores case. For example, with m_HashTag "#Car", the message "nice #car"
            // is left unchanged.
            if (!checkIfContains || !message.ToLower().Contains(m_HashTag.ToLower()))
            {
                message += (" " + m_HashTag);
            }
        }
        if (!checkIfContains || !message.ToLower().Contains("#模型世界"))
        {
            message += " #模型世界";
        }
        // The final message is also stored in Plugin_Miririo.Sharemessage as a side effect.
        Plugin_Miririo.Sharemessage = message;
        return message;
    }

    //----------------------------------------------------------------------------------------------
    private static string AddHashSymbol(string hashTag)
    {
        // "car" becomes "#car". Null, empty and already prefixed tags are returned unchanged.
        if (!string.IsNullOrEmpty(hashTag) && ('#' != hashTag[0]))
        {
            return "#" + hashTag;
        }
        else
        {
            return hashTag;
        }
    }

    //----------------------------------------------------------------------------------------------
    private static bool WriteImage(string path, byte[] bytes)
    {
        // Any write failure is reported as false instead of an exception, so callers can skip the
        // share step.
        try
        {
            System.IO.File.WriteAllBytes(path, bytes);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    //----------------------------------------------------------------------------------------------
    #region Share - platform specific

    //----------------------------------------------------------------------------------------------
    private bool IsShareAppAvailable(E_ShareOption app)
    {
        return IsShareAppInstalledAndroid(app);
    }

    //----------------------------------------------------------------------------------------------
    private void SaveImageToPhotoAlbumSucceeded()
    {
        // The toast is checked with FastIsNull before use, so a missing toast view only means no
        // message is shown.
        var toast = Frontend.GetView<GuiViewPopupToast>(true);
        if(!toast.FastIsNull())
        {
           toast.ShowToast(1070);        
        }        
    }

    //----------------------------------------------------------------------------------------------
    private void SaveImageToPhotoAlbumFailed(string error)
    {
        var toast = Frontend.GetView<GuiViewPopupToast>(true);
        if(!toast.FastIsNull())
        {
            toast.ShowToast(string.Format(TextDatabase.Localize[1071], error));
        }
    }

    //----------------------------------------------------------------------------------------------
    private void ButtonShare_Android(E_ShareOption shareOption, string message, byte[] image, string photoToSharePath)
    {
        switch (shareOption)
        {
            case E_ShareOption.Facebook:
            {
                // Facebook goes through Plugin_Miririo: the file path and message are set as
                // static fields before Share is called.
                WriteImage(photoToSharePath, image);
                Plugin_Miririo.filepath = photoToSharePath;
                Plugin_Miririo.Sharemessage = message;
                Plugin_Miririo.Share(1);
                break;
            }
            case E_ShareOption.Instagram:
            case E_ShareOption.Twitter:
            case E_ShareOption.GooglePlus:
            case E_ShareOption.Tumblr:
            case E_ShareOption.Pinterest:
            case E_ShareOption.SystemDialog:
            {
                if (WriteImage(photoToSharePath, image))
                {
                    // The subject is the fixed hashtag followed by the model name; the chooser
                    // title is localized text 1069.
                    ShareDialogAndroidPlugin(message, "#模型世界 " + m_ModelName, TextDatabase.Localize[1069], photoToSharePath, shareOption);
                }
                break;
            }
            case E_ShareOption.PhotoGallery:
            {                
                    try
                    {
                        // The name carries a timestamp down to hundredths of a second, so repeated
                        // saves do not overwrite each other. The media scanner call makes the new
                        // file visible to gallery apps.
                        string pathToImage = MFImageSharing.GetExternalStoragePicturesFilepath("Telrotro", m_ModelName + " " + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss_ff") + ".png");
                        System.IO.File.WriteAllBytes(pathToImage, image);
                        MFImageSharing.InvokeMediaScanner(pathToImage);
                        SaveImageToPhotoAlbumSucceeded();
                    }
                    catch (Exception ex)
                    {
                        // Any exception from locating, writing or scanning is shown in a toast
                        // built from its message.
                        SaveImageToPhotoAlbumFailed(ex.Message);
                    }                
                break;
            }
            case E_ShareOption.Contest:
            {
                if (WriteImage(photoToSharePath, image))
                {
                    // Sends the image by email to the configured contest address, with the model
                    // name as subject.
                    MFImageSharing.NativeIntentEmail(GameSettings.Generic.EmailContest, m_ModelName, message, photoToSharePath, TextDatabase.Localize[1092]);
                }
                break;
            }
        }
    }

    //----------------------------------------------------------------------------------------------
    private void ShareDialogAndroidPlugin(string text, string subject, string chooserText, string pathToImage, E_ShareOption option)
    {
        // SystemDialog opens a chooser, PhotoGallery does nothing here, and every other option
        // targets an app named by its enum value.
        if (option == E_ShareOption.SystemDialog)
        {
            MFImageSharing.NativeIntentWithoutUsedApps(pathToImage, text, subject, chooserText);
            return;
        }
        if (option == E_ShareOption.PhotoGallery)
        {
            return;
        }
        MFImageSharing.NativeIntentSpecificApp(option.ToString(), pathToImage, text, subject, chooserText);
    }

    //----------------------------------------------------------------------------------------------
    private bool IsShareAppInstalledAndroid(E_ShareOption app)
    {
        // Gallery and system dialog are not apps, so they report false. Other options are checked
        // as share targets for image/jpeg under their enum name.
        if (app == E_ShareOption.PhotoGallery || app == E_ShareOption.SystemDialog)
        {
            return false;
        }
        return MFImageSharing.IsShareTargetAvailable(app.ToString(), "image/jpeg");
    }

    #endregion
    //----------------------------------------------------------------------------------------------

    #region Post Image FB
    
	//-----------------------------------------------------------------
    private IEnumerator PostImageFB_Coroutine(string text, byte[] image, string target)
    {
        // If posting is not possible, this logs in asking for publish_actions and checks again. If
        // posting is still not possible, the coroutine ends without posting or any message.
        if(!CanPostToFB())
        {
            yield return StartCoroutine(LoginFB_Coroutine("publish_actions"));
            if(!CanPostToFB())
            {
                yield break;
            }
        }
		
		m_UploadingToFB = true;
        // The analytics info is copied before posting, and the list is invalidated so the Facebook
        // button turns disabled right away.
        m_AnalyticsInfoUploading = m_AnalyticsInfo;
        m_ShareButtonGuiList.Invalidate();
		yield return FacebookPlugin.Instance.PostImage(text, image, target, OnFBPostResult);
    }

    //-----------------------------------------------------------------
    private IEnumerator LoginFB_Coroutine(string scopes = null )
    {    	
    	// Input stays disabled across both the init and login waits and is enabled again only
    	// after login returns.
    	InputManager.Enabled = false;
		yield return FacebookPlugin.Instance.Init(null);
    	yield return FacebookPlugin.Instance.Login(scopes, null);
    	InputManager.Enabled = true;
    	
    	if(!FacebookPlugin.Instance.IsLoggedIn)
    	{
    		var toast = Frontend.GetView<GuiViewPopupToast>(true);
			
			// A user cancel shows text 1091. Any other failure shows text 1074 with the plugin
			// state and last error.
			if(FacebookPlugin.Instance.PluginState == SocialPlugin.State.USER_CANCELED)
			{
				if (!toast.FastIsNull())
            	{
                	toast.ShowToast(1091);
            	}
			}
			else
			{
	        	if (!toast.FastIsNull())
	        	{
	            	toast.ShowToast(string.Format(TextDatabase.Localize[1074], FacebookPlugin.Instance.PluginState, FacebookPlugin.Instance.LastError));
	        	}
        	}
    		yield break;
    	}    	
	}

    //-----------------------------------------------------------------
    private static bool CanPostToFB()
    {    	
    	const bool canPublish = true;
		// Comparing with the constant true means HasPermission must return true.
		return FacebookPlugin.Instance.IsLoggedIn && (FacebookPlugin.Instance.HasPermission("publish_actions") == canPublish);
    }

    //-----------------------------------------------------------------
    private static void OnFBPostResult(SocialPlugin.State state, string error)
    {
    	// Static, so it can run as the post callback on its own: it shows the result toast, clears
    	// the upload state, and refreshes any open share popup.
    	var uploadToast = GuiFrontendTelrotro.GetScreen<GuiViewPopupToast>();
		if (state == SocialPlugin.State.SUCCEEDED)
        {
			if (!uploadToast.FastIsNull())
        	{
			    uploadToast.ShowToast(1073);
			}
        }
        else
        {
			if (!uploadToast.FastIsNull())
            {
                uploadToast.ShowToast(string.Format(TextDatabase.Localize[1072], state, error));
            }
        }
		m_UploadingToFB = false;
        m_AnalyticsInfoUploading.productId = null;
        m_AnalyticsInfoUploading.effectName = null;
        m_AnalyticsInfoUploading.borderName = null;

        var screen = GuiFrontendTelrotro.GetScreen<GuiViewPopupShare>();
        if (!screen.FastIsNull())
        {
            // Invalidating the list re-runs UpdateRenderer, which re-enables the Facebook button
            // now that m_UploadingToFB is false.
            screen.GetChild<GuiList>().Invalidate();
        }
    }

    #endregion
    //-----------------------------------------------------------------

    #endregion

}
