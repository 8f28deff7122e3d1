/*
 * Photo gallery menu: it initializes the first gallery inventory among its children, lets Hub's
 * ShowPhotoAlbum event show or hide it, and refreshes the gallery whenever the menu becomes
 * visible or the photo editor closes.
 */
using System;
using UnityEngine;

public class GuiMenuPhotoGallery : GuiMenu
{
    GuiPhotoGalleryInventory m_PhotoGalleryInventory;

    public GuiMenuPhotoGallery()
    {
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // The back button is optional; its Released handler is assigned only when it exists.
        if (m_buttonBack)
        {
            m_buttonBack.Released = delegate(GuiButton button) { ButtonBack(); };
        }

        var cPhotoGalleryInventory = GetComponentsInChildren<GuiPhotoGalleryInventory>(true);
        m_PhotoGalleryInventory = cPhotoGalleryInventory.Length > 0 ? cPhotoGalleryInventory[0] : null;
        if (null != m_PhotoGalleryInventory)
            m_PhotoGalleryInventory.OnInitialize();

        Hub.Instance.ShowPhotoAlbum += OnShowPhotoAlbum;
        PhotoEditor.Instance.ShowPhotoEditor += OnShowPhotoEditor;
    }

    protected override void OnDeinitialize()
    {
        if (null != PhotoEditor.Instance)
            Hub.Instance.ShowPhotoAlbum -= OnShowPhotoAlbum;
        if (null != PhotoEditor.Instance)
            PhotoEditor.Instance.ShowPhotoEditor -= OnShowPhotoEditor;
        base.OnDeinitialize();
    }

    protected override void OnVisible()
    {
        base.OnVisible();
        m_PhotoGalleryInventory.RefreshItems();
        Hub.Instance.OpenPhotoGallery();
    }

    protected override void OnHidden()
    {
        base.OnHidden();
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
    }

    void OnShowPhotoAlbum(bool show)
    {
        m_PhotoGalleryInventory.Show(show, Frontend);
    }

    void OnShowPhotoEditor(bool show, int modelNameId, string packageName)
    {
        // Only the hide event matters here: closing the editor refreshes the items and reopens the
        // gallery in the hub.
        if (!show && (null != m_PhotoGalleryInventory))
        {
            m_PhotoGalleryInventory.RefreshItems();
            Hub.Instance.OpenPhotoGallery();
        }
    }

    void ButtonBack()
    {
        // The menu closes first, then the album is hidden if one exists, then the hub opens;
        // escape on key-up follows the same path.
        Close(true);
        if (PhotoAlbum.Instance != null)
        {
            PhotoAlbum.Instance.Show(false);
        }
        Hub.Instance.OpenHub();
    }

    protected override bool OnEscape()
    {
        if (GuiEvent.Current.EventType == GuiEvent.Type.KeyUp)
        {
            ButtonBack();
            return true;
        }
        else
        {
            return false;
        }
    }
}
