using UnityEngine;
using System.Collections;
using Parse;

/// <summary>
/// One installable app on the "GameInfo" server class. It is installed under installPath + ObjectId,
/// and Executable is appended to that folder, so it starts with "/".
/// </summary>
[ParseClassName("GameInfo")]
public class ObjectGameInfo : ParseObject
{
	/// <summary>
	/// Set once the record has loaded from the server.
	/// </summary>
	public bool initialized;

	public System.Action<bool> OnUpdateChanged;
	public System.Action OnInstallationComplete;

	private bool needUpdate;

	[ParseFieldName("AppName")]
	public string AppName
	{
		get { return Get<string>("AppName"); }
		set { SetProperty<string>(value, "AppName"); }
	}

	[ParseFieldName("GameVersion")]
	public string GameVersion
	{
		get { return Get<string>("GameVersion"); }
		set { SetProperty<string>(value, "GameVersion"); }
	}

	[ParseFieldName("windowsDownloadLink")]
	public string windowsDownloadLink
	{
		get { return Get<string>("windowsDownloadLink"); }
		set { SetProperty<string>(value, "windowsDownloadLink"); }
	}

	[ParseFieldName("Executable")]
	public string Executable
	{
		get { return Get<string>("Executable"); }
		set { SetProperty<string>(value, "Executable"); }
	}

	/// <summary>
	/// Kept locally, never saved; every set is reported to OnUpdateChanged.
	/// </summary>
	public bool NeedUpdate
	{
		get { return needUpdate; }
		set
		{
			needUpdate = value;
			if (OnUpdateChanged != null)
				OnUpdateChanged(value);
		}
	}
}
