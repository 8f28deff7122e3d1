/*
 * Keeps one collection object per scene and destroys duplicates in Awake, where it also starts
 * hidden; Show records the state in isShown and activates the object.
 */
using UnityEngine;

public class ModelCollection : MonoBehaviour
{
    public static ModelCollection Instance
    {
        get;
        private set;
    }

    public bool isShown
    {
        get;
        private set;
    }

    private void Awake()
    {
        if (Instance)
        {
            Destroy( gameObject );

            return;
        }

        Instance = this;

        Show( false );
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Show(bool show)
    {
        isShown = show;

        gameObject.SetActive( show );
    }
}
