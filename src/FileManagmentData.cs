using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System;
using Modules.FTPServices;

public class FileManagmentData : UnityEngine.MonoBehaviour
{
	#region Constantes
	public const string checksumFileName = "chks.md5";
	#endregion
	#region Methods
	/// <summary>
	/// String to get full downloadPath
	/// </summary>
	/// <value>The download path.</value>
	public static string downloadPath
	{
		get
		{
			return System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/BralalorGames/Downloads/";
		}
	}

	/// <summary>
	/// Gets the install path.
	/// </summary>
	/// <value>The install path.</value>
	public static string installPath
	{
		get
		{
			return System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "/BralalorGames/";
		}
	}
	/// <summary>
	/// Gets the token path to login.
	/// </summary>
	/// <value>The token path.</value>
	public static string tokenPath
	{
		get
		{
			return System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/BralalorGames/";
		}
	}

	public static string tokenFileName = "dTkn.tkn";
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// Creates the md5 for folder.
	/// </summary>
	/// <returns>The md5 for folder.</returns>
	/// <param name="path">Path.</param>
	public static string CreateMd5ForFolder(string path)
	{
		// assuming you want to include nested folders
		List<string> files = Directory.GetFiles(path, "*.*", System.IO.SearchOption.AllDirectories).OrderBy(p => p).ToList();

		// Files are sorted by path first, so the same folder always feeds its files to the hash in
		// the same order.
		using (MD5 md5 = MD5.Create())
		{
			for (int i = 0; i < files.Count; i++)
			{
				string file = files[i];

				// hash path
				string relativePath = file.Substring(path.Length + 1);
				// The relative path is lower-cased, so a difference only in name case gives the
				// same hash. File contents are hashed as they are.
				byte[] pathBytes = Encoding.UTF8.GetBytes(relativePath.ToLower());
				// Path bytes and then content bytes go into one running hash. The output buffer of
				// TransformBlock is not used.
				md5.TransformBlock(pathBytes, 0, pathBytes.Length, pathBytes, 0);

				// hash contents
				byte[] contentBytes = File.ReadAllBytes(file);
				// The last file's contents close the hash. md5.Hash can only be read after
				// TransformFinalBlock.
				if (i == files.Count - 1)
					md5.TransformFinalBlock(contentBytes, 0, contentBytes.Length);
				else
					md5.TransformBlock(contentBytes, 0, contentBytes.Length, contentBytes, 0);
			}
			// A folder with no files still gets a hash: that of no data.
			if (files.Count == 0)
				md5.TransformFinalBlock(new byte[0], 0, 0);

			// Gives 32 lowercase hex digits, for example bytes AB 01 become "ab01".
			return BitConverter.ToString(md5.Hash).Replace("-", String.Empty).ToLower();
		}
	}

	/// <summary>
	/// Creates the md5 from a determined file path.
	/// </summary>
	/// <returns>The md5 for file.</returns>
	/// <param name="filePath">File path.</param>
	public static string CreateMd5ForFile(string filePath)
	{
		using (MD5 md5 = MD5.Create())
		{
			using (var stream = File.OpenRead(filePath))
			{
				// Same lowercase hex form as CreateMd5ForFolder. DownloadByChecksum compares it
				// with the checksum list using a case-sensitive Equals.
				return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty).ToLower();
			}
		}
	}
	#endregion
}
