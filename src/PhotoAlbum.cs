/*
 * Starts inactive in Awake; Show activates or deactivates the game object to match its flag.
 */
using UnityEngine;

public class PhotoAlbum : MonoBehaviour
{
    public static PhotoAlbum Instance
    {
        get;
        private set;
    }

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    public void Show( bool show )
    {
        gameObject.SetActive(show);
    }
}
