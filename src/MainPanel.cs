/*
 * Builds the main launcher screen once: featured-world tabs from a server fetch, video tabs from a
 * fixed URL-to-title table, and the two launch buttons for the creator and player apps.
 * SetListeners wires each GameButtons to its ObjectGameInfo and flags it for update when its
 * installed files fail the download check. It also maps the launcher's numeric result to logging,
 * to disabling the button with a tinted download bar, or to a wait popup. Every call to Initialize
 * also shows the user top bar and resets the resolution.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Modules;
using Modules.WWWServices;
using Modules.UISystem;

public class MainPanel : CanvasInterface
{
    private const string CREATOR_APP_ID = Launcher.editor_id;
    private const string PLAYER_APP_ID = Launcher.player_id;

    [SerializeField] private GridLayoutGroup featuredMapsLayout;
    [SerializeField] private GridLayoutGroup videosLayout;

    [SerializeField] private VideosTabs tabPrefab;
    
    /// <summary>
    /// Keys are URLs and values are titles; InitVideo receives the title as name and the URL as
    /// url.
    /// </summary>
    private readonly Dictionary<string,string> VideosURL = new Dictionary<string, string>
    {
         {"https://vimeo.com/142322553", "Placement Modes"},
         {"https://vimeo.com/144294865", "Uploading A World"}
    };
    [Header("BUTTONS")]
	[SerializeField] private GameButtons startViewerBtn;
	[SerializeField] private GameButtons startCreatorBtn;
    
	public Material downloadBarColor;

	private bool initialized = false;
    
    void SetListeners()
    {
		startCreatorBtn.SetObjectGameInfo(ObjectsParseManager.instance.allGameInfo[CREATOR_APP_ID]);
		string errorMessage = string.Empty;
		// The download check for the info's current GameVersion runs only when CheckMinimumFiles
		// passes, so a missing install is not marked as needing an update here.
		if(Launcher.Instance.CheckMinimumFiles(ObjectsParseManager.instance.allGameInfo[CREATOR_APP_ID]) && 
			!WWWFilesServices.instance.CheckIfDownloadWasCorrect(CREATOR_APP_ID, ObjectsParseManager.instance.allGameInfo[CREATOR_APP_ID].GameVersion, out errorMessage))
		{
			ObjectsParseManager.instance.allGameInfo[CREATOR_APP_ID].NeedUpdate = true;
		}
        startCreatorBtn.button.onClick.AddListener(()=>
        {
			int result = Launcher.Instance.LaunchCreate();
			// 0 only logs, 1 disables the button and recolors the shared download bar, 2 shows a
			// popup asking to wait for the running download, and -1 logs that data is not loaded.
			switch(result)
			{
			case 0:
				Debug.Log("Executing...");
				break;
			case 1:
				Debug.Log("Download is about to start");
                // The button stays disabled until GameButtons.GameReadyToPlay, hooked to
                // OnInstallationComplete, makes it interactable again.
                startCreatorBtn.button.interactable = false;
				downloadBarColor.SetColor("_Color",startCreatorBtn.button.colors.normalColor);
				// The stripe is the button's normal color moved 30% toward black: a normal color
				// of (1, 0.5, 0) gives (0.7, 0.35, 0).
				downloadBarColor.SetColor("_StripColor",Color.Lerp(startCreatorBtn.button.colors.normalColor, Color.black, 0.3f));
				break;
			case 2:
				Debug.LogError("Please Wait until the other download finish before start this one.");
				UIManager.instance.ShowUI<GenericPopUp>("GenericPopUp", true).SetValues("Advice","Please wait until the other download finishes before starting this one.", "Accept", ()=>
				{
					UIManager.instance.HideUI("GenericPopUp");
				});
				break;
			case -1:
				Debug.LogError("Parse is not loaded!");
				break;
			}
		});

		// Same wiring as the creator button, but clicking launches the player with no world id.
		startViewerBtn.SetObjectGameInfo(ObjectsParseManager.instance.allGameInfo[PLAYER_APP_ID]);
		errorMessage = string.Empty;
		if(Launcher.Instance.CheckMinimumFiles(ObjectsParseManager.instance.allGameInfo[PLAYER_APP_ID]) && 
			!WWWFilesServices.instance.CheckIfDownloadWasCorrect(PLAYER_APP_ID, ObjectsParseManager.instance.allGameInfo[PLAYER_APP_ID].GameVersion, out errorMessage))
		{
			ObjectsParseManager.instance.allGameInfo[PLAYER_APP_ID].NeedUpdate = true;
		}
        startViewerBtn.button.onClick.AddListener(()=>
        {
			int result = Launcher.Instance.LaunchPlay(null);
			switch(result)
			{
			case 0:
				Debug.Log("Executing...");
				break;
			case 1:
				Debug.Log("Download is about to start");
                startViewerBtn.button.interactable = false;
				downloadBarColor.SetColor("_Color", startViewerBtn.button.colors.normalColor);
				downloadBarColor.SetColor("_StripColor",Color.Lerp(startViewerBtn.button.colors.normalColor, Color.black, 0.3f));
				break;
			case 2:
				Debug.LogError("Please Wait until the other download finish before start this one.");
				UIManager.instance.ShowUI<GenericPopUp>("GenericPopUp", true).SetValues("Advice","Please wait until the other download finishes before starting this one.", "Accept", ()=>
				{
					UIManager.instance.HideUI("GenericPopUp");
				});
				break;
			case -1:
				Debug.LogError("Parse is not loaded!");
				break;
			}
		});
    }
    
    public override void Initialize ()
    {	
        // The guard keeps tabs and click listeners from being added again each time the panel is
        // shown; the top bar and resolution below run every time.
        if (!initialized)
        {   
			initialized = true;
            ObjectsParseManager.instance.FetchFeaturedWorlds (0, 6,
                delegate (ObjectWorld[] worlds) {
                // Each returned world gets a tab with a 50x50 play icon; the tab becomes clickable
                // only after its screenshot loads.
                CoroutineManager.Instance.AddActions (() => {
                        foreach (ObjectWorld world in worlds) {
                            VideosTabs tab = Instantiate (tabPrefab);
                            tab.transform.SetParent (featuredMapsLayout.transform, false);
                            GameObject playIcon = new GameObject ("playimg");
                            Image playImage = playIcon.AddComponent<Image> ();
                            playImage.sprite = Resources.Load<Sprite> ("LauncherUI/PlayBTN");
                            playImage.rectTransform.sizeDelta = new Vector2 (50, 50);
                            playIcon.transform.SetParent (tab.transform, false);
                            StartCoroutine (InitFeaturedWorldsButtons (world, tab));
                        }
                    });
            },
                delegate (string message) {
                    Debug.LogError (message);
            });

            foreach (var url in VideosURL) 
            {
                VideosTabs tab = Instantiate (tabPrefab);
                tab.transform.SetParent (videosLayout.transform, false);
                GameObject cameraIcon = new GameObject ("cameraimg");
                Image cameraImage = cameraIcon.AddComponent<Image> ();
                cameraImage.sprite = Resources.Load<Sprite> ("LauncherUI/CameraBTN");
                cameraImage.rectTransform.sizeDelta = new Vector2 (50, 50);
                cameraIcon.transform.SetParent (tab.transform, false);

                InitVideo(tab, url.Value, url.Key);
            }
			SetListeners ();
        }
		UIManager.instance.ShowSubUI<UserTopbarPanel>("UserTopBarPanel");
        ResolutionManager.SetResolution();
    }

    /// <summary>
    /// Downloads the world's screenshot and only then gives the tab its click action, which
    /// launches the player with the world's ObjectId, and enables it. On a request error it logs
    /// and returns, so the tab gets no listener or image.
    /// </summary>
    IEnumerator InitFeaturedWorldsButtons (ObjectWorld world, VideosTabs tab)
    {
        string imageURL = world.screenshot.Url.AbsoluteUri;
        string worldName = world.name;
        WWW imageRequest = new WWW (imageURL);
        yield return imageRequest;

        if (!string.IsNullOrEmpty (imageRequest.error)) {
            Debug.LogError ("Request Error: " + imageRequest.error);
            imageRequest.Dispose ();
            yield break;
        }

        tab.GetComponent<Button> ().onClick.AddListener (delegate
            {
                Launcher.Instance.LaunchPlay (world.ObjectId);
            });
        tab.GetComponent<Button> ().interactable = true;
        // The sprite covers the whole texture with its pivot at the center.
        Sprite sprite = Sprite.Create (imageRequest.texture, new Rect (0, 0, imageRequest.texture.width, imageRequest.texture.height), new Vector2 (0.5f, 0.5f));
        tab.SetMainImage (sprite);
        tab.SetTitle (worldName);
        tab.ShowTitle ();
        imageRequest.Dispose ();
    }

    void InitVideo(VideosTabs tab, string name, string url)
    {
        tab.GetComponent<Button> ().onClick.AddListener
        (
            delegate
            {
                Application.OpenURL (url);
            }
        );
        // Removes spaces from the title to build the resource path, so "Placement Modes" loads
        // "TabVideosImages/PlacementModes".
        var imgRef = "TabVideosImages/" + name.Replace(" ", string.Empty);
        Sprite tabSprite = Resources.Load<Sprite> (imgRef);
        // A missing image only logs; the tab still gets its title and URL action.
        if (tabSprite != null)
        {
            tab.SetMainImage (tabSprite);
        }
        else
        {
            Debug.LogError("Image not found.");
        }
        tab.SetTitle (name);
        tab.ShowTitle ();
    }
}
