/*
 * Finds an executable by name anywhere under the install folder, starts it and blocks until it
 * exits, returning its exit code. Start publishes the component as the shared instance.
 */
using System.Diagnostics;
using System;
using System.IO;

public class ExecutionManager : UnityEngine.MonoBehaviour
{
	public static ExecutionManager instance;

	private void Start()
	{
		instance = this;
	}

	public int RunExecutables(string exeName, string arguments = null)
	{
		string exeFolder = string.Empty;
		string[] exePaths = System.IO.Directory.GetFiles(FileManagmentData.installPath, "*.exe", SearchOption.AllDirectories);

		foreach (string path in exePaths)
		{
			if (Path.GetFileName(path) == exeName + ".exe")
			{
				// Removes the file name, which leaves the folder. If several files match, the last
				// one listed wins. With no match, the bare name is started.
				exeFolder = path.Replace(path.Split('\\', '/')[path.Split('\\', '/').Length - 1], string.Empty);
			}
		}

		ProcessStartInfo startInfo = new ProcessStartInfo(exeFolder + exeName + ".exe");
		startInfo.UseShellExecute = true;
		startInfo.Arguments = arguments;
		startInfo.WindowStyle = ProcessWindowStyle.Normal;
		startInfo.CreateNoWindow = false;

		// Stays -1 when starting or waiting throws.
		int exitCode = -1;
		try
		{
			using (Process process = Process.Start(startInfo))
			{
				process.WaitForExit();
				exitCode = process.ExitCode;
			}
		}
		catch(System.Exception e)
		{
			UnityEngine.Debug.Log(e.ToString());
		}
		return exitCode;
	}
}
