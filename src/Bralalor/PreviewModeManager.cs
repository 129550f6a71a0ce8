/*
 * Starts a viewer executable found in a Files folder two directory levels above the Unity data
 * folder, but only when no process named BralalorViewer is running. It then waits in a coroutine
 * for that process to exist and asks WindowHandler to focus its window. A static Instance is set
 * in Awake.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


namespace Bralalor {
	public class PreviewModeManager : MonoBehaviour {
		private static string PlayerPath {
			get{ return Directory.GetParent (Directory.GetParent (Application.dataPath).ToString ()) + "/Files/BralalorViewer.exe"; }
		}

		public static PreviewModeManager Instance;

		public void Awake() {
			Instance = GetComponent<PreviewModeManager>();
		}

		private void LaunchPlayer() {		
			try {		
				Process[] pname = Process.GetProcessesByName ("BralalorViewer");
				if (pname.Length == 0) {
					Process proc = new Process ();
					proc.StartInfo.FileName = PlayerPath;
					proc.StartInfo.CreateNoWindow = false;
					proc.StartInfo.UseShellExecute = false;
					proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
					proc.Start ();
				}

				// Runs even when the viewer was already open, so an existing window is focused as
				// well.
				StartCoroutine (FocusViewerWhenRunning ());
			} catch (Exception e) {
				UnityEngine.Debug.LogError (e.Message);
			}
		}

		IEnumerator FocusViewerWhenRunning(){
			while (Process.GetProcessesByName("BralalorViewer").Length == 0) {						
				yield return null;
			}

			WindowHandler wh = new WindowHandler();
			wh.BringProcessToTheFront("BralalorViewer");
		}
	}
}
