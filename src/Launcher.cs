/*
 * Launches the Bralalor viewer and world editor as separate processes, or starts their download
 * and install when they are missing or out of date. LaunchPlay and LaunchCreate read app entries
 * from ObjectsParseManager and check the installed executable and the download token. They then
 * either start the process with credential and screen arguments or hand off to ManageAppDownload,
 * which shows the install popup, runs the download through WWWFilesServices and writes a token
 * file. LaunchPlayer and LaunchEditor start fixed executables without those checks. Every launch
 * ends in a coroutine that waits for the process and focuses its window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Modules.UISystem;
using Modules.WWWServices;

/// <summary>
/// Launcher
/// </summary>
public class Launcher : MonoBehaviour {

	private static string currentWorldPath = string.Empty;

	/// <summary>
	/// The current user's personal folder plus BralalorContent/AssetBundles; the folder is not
	/// created here.
	/// </summary>
	public static string BralalorAssetBundlesFolder {
		get{ return System.Environment.GetFolderPath (Environment.SpecialFolder.Personal) + "/BralalorContent/AssetBundles"; }
	}

	public static string BralalorGamesFolder {
		get{ return System.Environment.GetFolderPath (System.Environment.SpecialFolder.ProgramFiles) + "/BralalorGames"; }
	}
	/// <summary>
	/// Keys into ObjectsParseManager.instance.allGameInfo that select the editor entry and, for
	/// player_id, the viewer entry.
	/// </summary>
	public const string editor_id = "xZ0I2WgAGa";
	public const string player_id = "Uq6EUb06yy";

	/// <summary>
	/// Launch Viewer request
	/// </summary>
	public int LaunchPlay(string worldID = null) {
		// Returns -1 when data is not loaded, the entry is not initialized or starting fails; 0
		// when the viewer was started or was already running; 1 when a download or install prompt
		// was begun; 2 when a download for this app is already in progress.
		if (ObjectsParseManager.instance.allLoaded) {
			ObjectGameInfo appInfo = ObjectsParseManager.instance.allGameInfo [player_id];
			string versionToken = string.Empty;		
			// Both checks must pass: the executable must exist and the download token must match;
			// the second also yields the version token passed on the command line.
			if (this.CheckMinimumFiles (appInfo)
			    && WWWFilesServices.instance.CheckIfDownloadWasCorrect (appInfo.ObjectId, appInfo.GameVersion, out versionToken)) {
				// Valid files are not enough: an active download for this app also blocks the
				// launch.
				if (!WWWFilesServices.instance.IsADownloadInProgress (appInfo.ObjectId)) {
					bool directMap = !string.IsNullOrEmpty(worldID);				
					try {						
						Process[] pname = Process.GetProcessesByName("BralalorViewer");
						// An already running viewer is not restarted and gets none of these
						// arguments; it is only focused.
						if (pname.Length == 0) {
							Process proc = new Process ();	
							// The three parts are joined with no separator, so installPath and
							// Executable must carry their own slashes.
							proc.StartInfo.FileName = FileManagmentData.installPath+appInfo.ObjectId + appInfo.Executable;
							string paramsLog=" -username=\""+EscapeArgument(BralalorUser.Username)+"\" -password=\""+EscapeArgument(BralalorUser.Password)+"\"";
							// The version token is placed first, before the screen flags, as a bare
							// argument.
							string paramsResolution = versionToken+" -screen-fullscreen 1 -screen-width "+Screen.currentResolution.width.ToString()+" -screen-height "+Screen.currentResolution.height.ToString();
							// The order is version token, screen flags, credentials, then the
							// optional direct-map pair; for example, worldID "w1" appends
							// -viewermode="direct" -worldid="w1".
							proc.StartInfo.Arguments = paramsResolution+paramsLog + (directMap ? " -viewermode=\"direct\" -worldid=\"" + EscapeArgument(worldID) + "\"" : string.Empty);
							proc.StartInfo.CreateNoWindow = false;
							proc.StartInfo.UseShellExecute = false;
							proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
							proc.Start ();
						}

						StartCoroutine (FocusWhenRunning ("BralalorViewer"));
						return 0;
						
					} catch (Exception e) {
						UnityEngine.Debug.LogError (e.Message);		
						return -1;
					}
				} else {
					return 2;
				}
			} else if (appInfo.initialized) {
				if (WWWFilesServices.instance.IsADownloadInProgress (appInfo.ObjectId)) {						
					return 2;
				} else {
					this.ManageAppDownload (appInfo);
					return 1;
				}
			} else {
				return -1;
			}
		}
		return -1;
	}

	/// <summary>
	/// With no download running, an entry flagged NeedUpdate installs at once; otherwise the
	/// install popup decides. If a download for this app is already running, that download is made
	/// the current one instead.
	/// </summary>
	private void ManageAppDownload(ObjectGameInfo appInfo){
		if (!WWWFilesServices.instance.IsADownloadInProgress (appInfo.ObjectId)) {		
		    if (appInfo.NeedUpdate) {
                RunInstallation(appInfo);
            } else {
                InstallPopUp install = UIManager.instance.ShowUI<InstallPopUp>("InstallPopUp");
                // Cancel still queues OnInstallationComplete through CoroutineManager, while
                // accept starts the download.
                install.SetValues (appInfo.AppName, () => {
					CoroutineManager.Instance.AddActions(() =>{
						appInfo.OnInstallationComplete.Invoke ();          
					});			
				},() => {
					RunInstallation (appInfo);
				});
			}
		} else {
			WWWFilesServices.instance.ChangeCurrentDownloadInProgress (appInfo.ObjectId);
		}
	}

	void RunInstallation(ObjectGameInfo appInfo){
		// Cleared as soon as the download starts, so a later call with no download running goes
		// through the install popup.
		appInfo.NeedUpdate = false;
		// The callback receives a zip file path; it prepares the finish popup and writes the token
		// file.
		WWWFilesServices.instance.StartDownload(appInfo.windowsDownloadLink, appInfo.ObjectId, (zipFilePath) => {
			GenericPopUp advice = UIManager.instance.ShowUI<GenericPopUp>("GenericPopUp", true);
			// Listeners are cleared first so a reused popup does not stack completion actions from
			// earlier installs, and the listener removes itself once it has filled the popup, so a
			// later showing of the popup keeps its own values.
			advice.OnInitialize.RemoveAllListeners();
			advice.OnInitialize.AddListener(()=>{
				advice.SetValues("Finished", "The "+appInfo.AppName+" has been installed", "Ok", () =>{
					UIManager.instance.HideUI("GenericPopUp");
					appInfo.OnInstallationComplete.Invoke ();
				});
				advice.OnInitialize.RemoveAllListeners();
			}); 
			Directory.CreateDirectory (FileManagmentData.tokenPath + "/" + appInfo.ObjectId + "/");
			// The token text is the game version plus -OK-RESETALL, so version 1.4 writes
			// 1.4-OK-RESETALL. The directory is created first because WriteAllText does not create
			// folders.
			File.WriteAllText(FileManagmentData.tokenPath + "/" + appInfo.ObjectId + "/" + FileManagmentData.tokenFileName, appInfo.GameVersion+"-OK-RESETALL");
		});
		// Shown right after the download starts; the panel polls progress and hides itself when no
		// download is current.
		UIManager.instance.ShowUI<DownloadPanel>("DownloadPanel");
	}


	/// <summary>
	/// True only when the entry is initialized and the executable exists at installPath + ObjectId
	/// + Executable; the path is logged on each call.
	/// </summary>
	public bool CheckMinimumFiles(ObjectGameInfo appInfo){
		UnityEngine.Debug.Log (FileManagmentData.installPath+appInfo.ObjectId + appInfo.Executable);
		if (File.Exists (FileManagmentData.installPath+appInfo.ObjectId + appInfo.Executable) && appInfo.initialized) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Launch World editor request
	/// </summary> 
	public int LaunchCreate() {		
		// Uses the same checks and return codes as LaunchPlay, for the editor entry. The viewer
		// entry is read too, so its executable path can be passed to the editor.
		if(ObjectsParseManager.instance.allLoaded)
		{
			ObjectGameInfo appInfo = ObjectsParseManager.instance.allGameInfo [editor_id];
			ObjectGameInfo appInfoPlayer = ObjectsParseManager.instance.allGameInfo[player_id];
			string versionToken = string.Empty;		
			if (this.CheckMinimumFiles (appInfo) && WWWFilesServices.instance.CheckIfDownloadWasCorrect (appInfo.ObjectId, appInfo.GameVersion, out versionToken)) {
				if (!WWWFilesServices.instance.IsADownloadInProgress (appInfo.ObjectId)) {
					try {						
						Process[] pname = Process.GetProcessesByName ("BralalorDesktop");
						if (pname.Length == 0) {
							Process proc = new Process ();
							var exePath = FileManagmentData.installPath+appInfo.ObjectId + appInfo.Executable;
							var playerPath = FileManagmentData.installPath+appInfoPlayer.ObjectId + appInfoPlayer.Executable;
							proc.StartInfo.FileName = exePath;
							// The order is credentials, then the version token, then the viewer
							// path as -PlayerPath.
							proc.StartInfo.Arguments = " -username=\"" + EscapeArgument(BralalorUser.Username) + "\" -password=\"" + EscapeArgument(BralalorUser.Password) + "\" "+versionToken+" -PlayerPath=\""+playerPath+"\"";
							proc.StartInfo.CreateNoWindow = false;
							proc.StartInfo.UseShellExecute = false;
							proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
							proc.Start ();
						}

						StartCoroutine (FocusWhenRunning ("BralalorDesktop"));
						return 0;						
					} catch (Exception e) {
						UnityEngine.Debug.LogError (e.Message);	
						return -1;
					}
				} else {
					return 2;
				}
			} else if (appInfo.initialized) {
				if (WWWFilesServices.instance.IsADownloadInProgress (appInfo.ObjectId)) {						
					return 2;
				} else {
					this.ManageAppDownload (appInfo);
					return 1;
				}
			} else {
				return -1;
			}
		}
		return -1;
	}

	/// <summary>
	/// Fixed paths in a Files folder one level above the Unity data folder, used by LaunchPlayer
	/// and LaunchEditor.
	/// </summary>
	private static string PlayerPath {
		get{ return Directory.GetParent (Application.dataPath) + "/Files/BralalorViewer.exe"; }
	}
	private static string EditorPath {
		get{ return Directory.GetParent (Application.dataPath) + "/Files/BralalorDesktop.exe"; }
	}

	/// <summary>
	/// StreamingAssets/DirectMaps, built with Path.Combine.
	/// </summary>
	public static string FeaturedWorldsPath {
		get{ return Path.Combine(Application.streamingAssetsPath, "DirectMaps"); }
	}

	public static Launcher Instance;

	public void Awake() {
		Instance = GetComponent<Launcher>();
	}

	/// <summary>
	/// Launch Viewer request
	/// </summary>
	public void LaunchPlayer(string worldID = null) {		

		bool directMap = !string.IsNullOrEmpty(worldID);
		try {						
			Process[] pname = Process.GetProcessesByName("BralalorViewer");
			if (pname.Length == 0) {
				Process proc = new Process ();	
				proc.StartInfo.FileName = PlayerPath;
				string paramsLog=" -username=\""+EscapeArgument(BralalorUser.Username)+"\" -password=\""+EscapeArgument(BralalorUser.Password)+"\"";
				string paramsResolution = " -screen-fullscreen 1 -screen-width "+Screen.currentResolution.width.ToString()+" -screen-height "+Screen.currentResolution.height.ToString();
				proc.StartInfo.Arguments = paramsResolution+paramsLog + (directMap ? " -viewermode=\"direct\" -worldid=\"" + EscapeArgument(worldID) + "\"" : string.Empty);
				UnityEngine.Debug.LogError(paramsResolution + (directMap ? " -viewermode=\"direct\" -worldid=\"" + worldID + "\"" : string.Empty));
				proc.StartInfo.CreateNoWindow = false;
				proc.StartInfo.UseShellExecute = false;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				proc.Start ();
			}

			StartCoroutine (FocusWhenRunning ("BralalorViewer"));
		} catch (Exception e) {
			UnityEngine.Debug.LogError (e.Message);
		}
	}
	/// <summary>
	/// Launch World editor request
	/// </summary>
	public void LaunchEditor() {		
		// Starts the editor from EditorPath with no arguments, or only focuses it if it is already
		// running.
		try {						
			Process[] pname = Process.GetProcessesByName("BralalorDesktop");
			if (pname.Length == 0) {
				Process proc = new Process ();
				proc.StartInfo.FileName = EditorPath;
				proc.StartInfo.CreateNoWindow = false;
				proc.StartInfo.UseShellExecute = false;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				proc.Start ();
			}

			StartCoroutine (FocusWhenRunning ("BralalorDesktop"));
		} catch (Exception e) {
			UnityEngine.Debug.LogError (e.Message);
		}
	}


	IEnumerator FocusWhenRunning(string processName){
		
		// Polls once per frame with no time limit; the coroutine ends only when the process
		// appears or the behaviour stops.
		while (Process.GetProcessesByName(processName).Length == 0) {			
			yield return null;
		}
		
		WindowHandler wh = new WindowHandler();
		wh.BringProcessToTheFront(processName);
	}

	/// <summary>
	/// Escapes a value so it stays a single quoted command line argument
	/// </summary>
	private static string EscapeArgument(string value) {
		// Escapes for standard Windows command-line parsing: backslashes are counted and doubled
		// only when they come before a double quote or the end of the value, and each quote gets
		// one extra backslash. A null or empty value gives an empty string.
		if (string.IsNullOrEmpty(value)) {
			return string.Empty;
		}
		StringBuilder escaped = new StringBuilder();
		int backslashes = 0;
		foreach (char c in value) {
			if (c == '\\') {
				backslashes++;
				continue;
			}
			if (c == '"') {
				// For example, a\"b becomes a\\\"b: the single backslash doubles to two, and one
				// more escapes the quote.
				escaped.Append('\\', backslashes * 2 + 1);
			} else {
				escaped.Append('\\', backslashes);
			}
			backslashes = 0;
			escaped.Append(c);
		}
		// Trailing backslashes are doubled so the closing quote added by the caller stays
		// unescaped; for example, dir\ becomes dir\\.
		escaped.Append('\\', backslashes * 2);
		return escaped.ToString();
	}

	bool readyToLaunchPlayer = false;
}
