/*
 * Brings an application window to the front by running an AppleScript file from StreamingAssets
 * through osascript, passing the process name. The Process overload only extracts the name. The
 * string overload checks that the script exists, runs it and reports success as a bool, keeping
 * the last failure output in LogError.
 */
using System.IO;
using System.Diagnostics;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;
using System;

public class WindowHandler {
	string focusHandlerPath=string.Empty;
	public string LogError = string.Empty;
	
	public WindowHandler(){
		// Resolved once per instance to StreamingAssets/WindowHandlerFiles/FocusHandler.scpt.
		focusHandlerPath = Path.Combine (Path.Combine (Application.streamingAssetsPath, "WindowHandlerFiles"), "FocusHandler.scpt");
	}




	public bool BringProcessToTheFront(Process process)
	{
		var processName = process.ProcessName;
		// An empty process name cannot be matched by the script, so the call fails early.
		if (string.IsNullOrEmpty(processName))
		{
			UnityEngine.Debug.LogError ("Process is broken");
			return false;
		}

		return BringProcessToTheFront(processName);
	}

	public bool BringProcessToTheFront(string processName){
		return RunScript (focusHandlerPath, processName);
	}

	private bool ScriptExist(string scriptPath)
	{
		if (!File.Exists(scriptPath))
		{
			UnityEngine.Debug.LogError("Script doesn't exist: " + scriptPath);
			return false;
		}

		return true;
	}
	private bool RunScript(string scriptPath, string processName)
	{
		if (!ScriptExist(scriptPath))
		{
			return false;
		}

		try
		{
			using Process proc = new Process();

			proc.StartInfo.FileName = "osascript";
			// Both values are wrapped in double quotes, with any inner quotes backslash-escaped;
			// for example, BralalorViewer becomes the second argument "BralalorViewer".
			proc.StartInfo.Arguments = "\"" + scriptPath.Replace("\"", "\\\"") + "\" \"" + (processName ?? string.Empty).Replace("\"", "\\\"") + "\"";
			proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.CreateNoWindow = true;
			proc.StartInfo.RedirectStandardOutput = true;
			proc.StartInfo.RedirectStandardError = true;

			proc.Start();

			// Both pipes are read fully before WaitForExit so a full pipe cannot block the child.
			var proc_errors = proc.StandardError.ReadToEndAsync();
			string proc_output = proc.StandardOutput.ReadToEnd();
			proc.WaitForExit();

			// A failure shows as a non-zero exit code, with osascript's message on standard
			// error, or as the word "Error" in standard output.
			if (proc_output.Contains("Error") || proc.ExitCode != 0)
			{
				// LogError keeps the combined output of the latest failure and is not cleared on
				// success.
				LogError = proc_output + proc_errors.Result;
				UnityEngine.Debug.LogError(LogError);
				return false;
			}
		}
		catch (Exception e)
		{
			// A start failure, such as osascript not being found, is logged and reported as false.
			UnityEngine.Debug.LogError(e.Message);
			return false;
		}

		return true;
	}
}
