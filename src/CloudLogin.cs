using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one of six promo panels at start, hides share and support buttons per stored flags, and
/// hands connection requests to a remote service.
/// </summary>
public class CloudLogin : MonoBehaviour {
    public GameObject tuisong;
    public GameObject tuisong1;
	public GameObject tuisong2;

	public GameObject tuisong3;
	
	public GameObject tuisong4;
	public GameObject tuisong5;

    private IRemoteService remoteService;

    public bool hide = true;
    
    public static CloudLogin Instance = null;

    /// <summary>
    /// The first instance to wake becomes Instance; later ones leave it unchanged.
    /// </summary>
    void Awake () {
        if (null == Instance)
        {
            Instance = this;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
        // Runs every frame. GetInt returns 0 for a missing key, so each button is hidden unless
        // its flag is exactly 1, and nothing here turns it back on.
        if (PlayerPrefs.GetInt("hideshare") != 1)
        {
            this.transform.FindChild("button_FBPage").GetComponent<Transform>().gameObject.SetActive(false);
        }
        if (PlayerPrefs.GetInt("hideemail") != 1)
        {
            this.transform.FindChild("TopGroup/button_Support").GetComponent<Transform>().gameObject.SetActive(false);
        }
    }

    void Start()
    {
		// Later flags override earlier ones, so the highest set flag wins: with showV3 and showV5
		// both 1, only tuisong4 stays active, and showV7 leaves all six hidden.
		this.tuisong.SetActive (true);
		if(PlayerPrefs.GetInt("showV2") == 1)
        {
			this.tuisong.SetActive (false);	
			this.tuisong1.SetActive (true);
        }
		
		if(PlayerPrefs.GetInt("showV3") == 1)
        {
			this.tuisong.SetActive (false);	
			this.tuisong1.SetActive (false);
			this.tuisong2.SetActive (true);
		}

		if (PlayerPrefs.GetInt ("showV4") == 1) {
			this.tuisong.SetActive (false);	
			this.tuisong1.SetActive (false);
			this.tuisong2.SetActive (false);

			this.tuisong3.SetActive (true);
		}
		if (PlayerPrefs.GetInt ("showV5") == 1) {
			this.tuisong.SetActive (false);	
			this.tuisong1.SetActive (false);
			this.tuisong2.SetActive (false);
			this.tuisong3.SetActive (false);

			this.tuisong4.SetActive (true);
		}

		if (PlayerPrefs.GetInt ("showV6") == 1) {
			this.tuisong.SetActive (false);	
			this.tuisong1.SetActive (false);
			this.tuisong2.SetActive (false);
			this.tuisong3.SetActive (false);
			this.tuisong4.SetActive (false);

			this.tuisong5.SetActive (true);
        }
		if (PlayerPrefs.GetInt ("showV7") == 1) {
			this.tuisong.SetActive (false);	
			this.tuisong1.SetActive (false);
			this.tuisong2.SetActive (false);
			this.tuisong3.SetActive (false);
			this.tuisong4.SetActive (false);
			this.tuisong5.SetActive (false);

        }
    }

	public void Connect(System.Action<bool> callback)
    {
        // A service is fetched on every call and replaces the stored one; the callback goes
        // straight to its Connect.
        remoteService = RemoteServiceAbstractfactory.GetService();
        remoteService.Connect(callback);
    }

    void OnDestroy()
    {
    }
}
