using UnityEngine;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;
using System.Collections.Generic;
using Modules.FTPServices;

namespace Modules.WWWServices
{
	/// <summary>
	/// Downloads an app's zip over WWW and unpacks it into installPath + appId. Several downloads can
	/// run at once, one per app; the current one is the one the download panel shows.
	/// </summary>
	public class WWWFilesServices : MonoBehaviour
	{
		public static WWWFilesServices instance;

		public Download currentDownloadInProgress;

		private Dictionary<string, Download> downloads = new Dictionary<string, Download>();

		void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// The download is registered and current before its coroutine starts, so it already is when
		/// this returns. onComplete gets the path of the saved zip once it is unpacked.
		/// </summary>
		public void StartDownload(string url, string appId, Action<string> onComplete)
		{
			Download download = new Download(null);
			download.status = "Starting download...";
			downloads[appId] = download;
			currentDownloadInProgress = download;
			download.downloadJob = StartCoroutine(DownloadRoutine(url, appId, download, onComplete));
		}

		public bool IsADownloadInProgress(string appId)
		{
			return downloads.ContainsKey(appId);
		}

		public void ChangeCurrentDownloadInProgress(string appId)
		{
			Download download;
			if (downloads.TryGetValue(appId, out download))
				currentDownloadInProgress = download;
			else
				Debug.LogError("No download in progress for " + appId);
		}

		/// <summary>
		/// True when the app's token holds exactly version + "-OK-RESETALL" (Launcher writes it after an
		/// install). text is then the token as read, otherwise why the check failed.
		/// </summary>
		public bool CheckIfDownloadWasCorrect(string appId, string version, out string text)
		{
			string tokenFile = FileManagmentData.tokenPath + appId + "/" + FileManagmentData.tokenFileName;
			if (!File.Exists(tokenFile))
			{
				text = "No download token for " + appId + ": it has not been installed.";
				return false;
			}
			string token;
			try
			{
				token = File.ReadAllText(tokenFile);
			}
			catch (Exception e)
			{
				text = "Could not read the download token of " + appId + ": " + e.Message;
				return false;
			}
			if (token != version + "-OK-RESETALL")
			{
				text = "The download token of " + appId + " was written for another version (" + token + "), not " + version + ".";
				return false;
			}
			text = token;
			return true;
		}

		IEnumerator DownloadRoutine(string url, string appId, Download download, Action<string> onComplete)
		{
			WWW www = new WWW(url);
			download.downloadConnection = www;
			while (!www.isDone)
			{
				download.progress = www.progress;
				download.status = "Downloading " + appId + "...";
				yield return null;
			}

			string error = www.error;
			string zipPath = FileManagmentData.downloadPath + appId + ".zip";
			if (string.IsNullOrEmpty(error))
			{
				download.progress = 1f;
				download.status = "Installing...";
				try
				{
					Directory.CreateDirectory(FileManagmentData.downloadPath);
					File.WriteAllBytes(zipPath, www.bytes);
					ZipFile.ExtractToDirectory(zipPath, FileManagmentData.installPath + appId, true);
				}
				catch (Exception e)
				{
					error = e.Message;
				}
			}
			www.Dispose();

			if (!string.IsNullOrEmpty(error))
			{
				Debug.LogError("Download of " + appId + " from " + url + " failed: " + error);
				download.status = "Error: " + error;
				Drop(appId, download);
				yield break;
			}

			download.status = "Finished";
			download.progress = 1f;
			Drop(appId, download);
			onComplete(zipPath);
		}

		/// <summary>
		/// Unregisters a download that has ended; if it was current, another running one takes its place.
		/// </summary>
		void Drop(string appId, Download download)
		{
			Download registered;
			if (downloads.TryGetValue(appId, out registered) && registered == download)
				downloads.Remove(appId);
			if (currentDownloadInProgress == download)
			{
				currentDownloadInProgress = null;
				foreach (Download running in downloads.Values)
				{
					currentDownloadInProgress = running;
					break;
				}
			}
		}
	}
}
