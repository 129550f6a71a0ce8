/*
 * Downloads game files from an FTP server as jobs, one per app ID, each built from a checksum
 * list. DownloadByChecksum parses the list, queues only files that are missing or whose local MD5
 * differs, and makes the job current. The ManageDownloads coroutine, started in Start, opens FTP
 * responses ahead and releases their reads one at a time through each entry's wait handle. Reads
 * run on FTP callback threads in HandShakeComplete, which hands the bytes to a callback that
 * writes them to disk. The job table and the current job key are static and shared.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using Modules.FTPServices;
using System.Diagnostics;
using System.Text;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace Modules.FTPServices
{
	public class DownloadManager : MonoBehaviour 
	{
		#region Constante
		/// <summary>
		/// Server root, user and password come from environment variables; only the URL has a
		/// fallback when its variable is unset.
		/// </summary>
		private static readonly string FTPUrl = System.Environment.GetEnvironmentVariable("BRALALOR_FTP_URL") ?? "ftp://203.0.113.10:21/";
		private static readonly string FTPUser = System.Environment.GetEnvironmentVariable("BRALALOR_FTP_USER");
		private static readonly string FTPPass = System.Environment.GetEnvironmentVariable("BRALALOR_FTP_PASSWORD");

		/// <summary>
		/// Built once and attached to every FTP request this class creates.
		/// </summary>
		private static readonly System.Net.NetworkCredential credentials = new System.Net.NetworkCredential(FTPUser, FTPPass);

		#endregion

		#region Fields

		public static DownloadManager instance;

		private Download currentDownloadInProgress;
		/// <summary>
		/// Key of the job ManageDownloads works on; empty means no job is current.
		/// </summary>
		private static string currentDownloadJobKey = String.Empty;

		/// <summary>
		/// Matches one Unix-style line of a detailed FTP listing into the named groups that
		/// ParseDetail reads; it is compiled into ftpListDetailRegex in Start.
		/// </summary>
		private static string regex = @"^(?<dir>[\-ld])(?<permission>[\-rwx]{9})\s+(?<filecode>\d+)\s+(?<owner>\w+)\s+(?<group>\w+)\s+(?<size>\d+)\s+(?<month>\w{3})\s+(?<day>\d{1,2})\s+(?<timeyear>[\d:]{4,5})\s+(?<filename>(.*))$";

		private string fileVersion = "0.1";

		/// <summary>
		/// En este diccionario se aniden
		/// </summary>
		/// <typeparam name="System.String">Nombre de la Aplicacion</typeparam>
		/// <typeparam name="Download">DescargaEnProceso</typeparam>
		private Dictionary<string, Download> downloadsInProgress = new Dictionary<string, Download>();

		#endregion

		#region MonoBehaviour Methods

		/// <summary>
		/// The regex must be built before ParseDetail runs. The coroutine polls for a current job
		/// every frame for the component's lifetime.
		/// </summary>
		public void Start()
		{
			instance = this;
			ftpListDetailRegex = new Regex(regex, RegexOptions.Compiled | RegexOptions.IgnoreCase);

			this.StartCoroutine(ManageDownloads());
		}

		/// <summary>
		/// Aborts the request of every queued entry and of every connection already opened ahead,
		/// so pending transfers are cancelled.
		/// </summary>
		private void OnDestroy()
		{
			UnityEngine.Debug.Log("CLEANING OPEN REQUESTS");
			foreach (DownloadJob job in downloadJobs.Values)
			{
				DownloadEntry[] entries = job.GetAllEntries();
				for (int i = 0; i < entries.Length; i++)
				{
					entries[i].request.Abort();
				}

				DownloadEntry[] activeEntries = job.handshakedConnections.ToArray();
				for (int i = 0; i < activeEntries.Length; i++)
				{
					activeEntries[i].request.Abort();
				}
			}
			downloadJobs = null;
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Revisar si el checksum es igual al servidor para evitar ddescargar desde este.
		/// </summary>
		public static void CheckServerIntegrety()
		{
			// For each line of one fixed folder's checksum list, compares the listed size with the
			// size the server reports, and only logs the outcome.
			DownloadChecksum("Windows/Editor/", (checksum) =>
			{
				string testUrl = FTPUrl + "Windows/Editor/";
				string[] lines = checksum.Trim().Split('\n');
				for (int i = 0; i < lines.Length; i++)
				{
					if (string.IsNullOrEmpty(lines[i]))
					{
						continue;
					}

					Checksum currentChecksum = new Checksum();
					// A line holds a relative path, a size and an MD5 separated by "|-|"; a size
					// that does not parse becomes -1.
					string[] parsedLine = lines[i].Split(new string[] { "|-|" }, StringSplitOptions.RemoveEmptyEntries);
					currentChecksum.path = parsedLine[0].Trim();
					if (!long.TryParse(parsedLine[1].Trim(), out currentChecksum.filesize))
					{
						currentChecksum.filesize = -1;
					}
					currentChecksum.checksum = parsedLine[2].Trim();
					UnityEngine.Debug.Log(testUrl + currentChecksum.path);
					// Sends a synchronous SIZE request per line on the thread that delivered the
					// list.
					long serverFileSize = GetFileDetail( testUrl + currentChecksum.path );

					UnityEngine.Debug.Log(currentChecksum.filesize == serverFileSize ? currentChecksum.path + "SUCESS!" : currentChecksum.path + "WRONG");
				} 
			} );
		}

		/// <summary>
		/// Description of Checksum.
		/// </summary>
		public struct Checksum
		{
			public string path;
			public long filesize;
			public string checksum;
		}

		#endregion
		#region MultipleDownloadsManager

		/// <summary>
		/// A job is added before its list is read and removed once it is done or found empty.
		/// </summary>
		private static Dictionary<string, DownloadJob> downloadJobs = new Dictionary<string, DownloadJob>();
		public static int bufferLimit = 3;
		public delegate void DownloadComplete(string gameID);
		public delegate void UpdateDownloadProgress(float progress, string fileName);
		public static DownloadJob GetCurrentDownloadJob()
		{
			if (!string.IsNullOrEmpty(currentDownloadJobKey) && downloadJobs.ContainsKey(currentDownloadJobKey))
			{
				return downloadJobs[currentDownloadJobKey];
			}
			return null;
		}

		public static bool IsDownloadInProgress(string new_id)
		{
			// True from the moment DownloadByChecksum registers the ID, even while its list is
			// still being read, until the job is removed.
			return downloadJobs.ContainsKey(new_id);
		}

		public static bool ArePendingDownloads()
		{
			return downloadJobs.Count > 0;
		}

		public static void ChangeCurrentJob(string new_id)
		{
			// The previous job is not stopped at once. Its finalizedEntry is replaced, so once its
			// file in progress is written it marks itself paused, which ends ManageDownloads'
			// inner loop and lets the new key be picked up.
			if (downloadJobs.ContainsKey(currentDownloadJobKey))
			{
				DownloadJob previousJob = downloadJobs[currentDownloadJobKey];
				previousJob.finalizedEntry = () =>
				{
					previousJob.isPaused = true;
				};
			}

			currentDownloadJobKey = new_id;
		}

		private IEnumerator ManageDownloads()
		{
			DownloadJob downloadJob;
			DownloadEntry downloadEntry;

			while (true)
			{
				if (downloadJobs.Count > 0 && !String.IsNullOrEmpty( currentDownloadJobKey ) && downloadJobs.ContainsKey( currentDownloadJobKey ))
				{
					downloadJob = downloadJobs[currentDownloadJobKey];
					// Clearing both flags lets a job paused by ChangeCurrentJob resume when it
					// becomes current again.
					downloadJob.isPaused = false;
					downloadJob.isBusy = false;

					while (downloadJob != null && !downloadJob.isPaused)
					{
						// Yields frames while the job is busy and AreHandShakesReady holds;
						// otherwise the loop goes on to open another connection ahead.
						while (downloadJob.isBusy && downloadJob.AreHandShakesReady())
						{
							yield return new WaitForEndOfFrame();
						}

						if (!downloadJob.IsJobDone())
						{
							downloadEntry = downloadJob.GetDownloadEnqueued();

							if (downloadEntry != null)
							{
								// Copies are captured because downloadJob and downloadEntry are
								// reassigned while the callback is still pending on another
								// thread.
								DownloadJob job = downloadJob;
								DownloadEntry entry = downloadEntry;
								// Runs on the FTP callback thread after HandShakeComplete has read
								// the data. Write errors, including the null data a failed read
								// delivers, are caught and logged.
								PrepareHandShake( downloadEntry, (data) =>
								{
									try
									{
										File.WriteAllBytes( job.downloadDirectory + entry.relativePath, data );
									}
									catch (System.Exception e)
									{
										UnityEngine.Debug.Log( e.ToString() );
									}
									// Clearing busy lets the coroutine release the next queued
									// read.
									job.isBusy = false;

									// Reads and clears the hook in one step, so a pause set by
									// ChangeCurrentJob fires once, after the file in progress.
									DownloadJob.FinalizedEntry finalizedEntry = Interlocked.Exchange( ref job.finalizedEntry, null );
									if (finalizedEntry != null)
									{
										finalizedEntry();
									}
								} );

								// The response is already requested; its read stays held until the
								// coroutine sets the entry's wait handle.
								downloadJob.handshakedConnections.Enqueue( downloadEntry );
							}
						}
						else
						{
							// Lets the last read finish and its file be written before the job is
							// removed.
							while (downloadJob.isBusy)
							{
								yield return new WaitForEndOfFrame();
							}
							downloadJob = null;
							downloadJobs.Remove(currentDownloadJobKey);

							// A job whose checksum list is still being read becomes current itself once
							// its list is read.
							if (downloadJobs.Values.Any(j => j.isListed))
							{
								// ChangeCurrentJob finds no job under the removed key, so here it
								// only switches the key.
								ChangeCurrentJob(downloadJobs.First(j => j.Value.isListed).Key);
							}
							else
							{
								currentDownloadJobKey = String.Empty;
							}
							// The outer loop yields a frame, then looks up the new current key.
							break;
						}

						if (!downloadJob.isBusy)
						{
							downloadJob.isBusy = true;
							// Sets busy before releasing the held read of the entry
							// GetDownloadEntryReady returns; until the write callback clears busy,
							// no other read of this job is released.
							downloadJob.GetDownloadEntryReady().state.Wait.Set();
						}
					}
				}

				yield return new WaitForEndOfFrame();
			}
		}

		#endregion

		#region Downloader Methods

		/// <summary>
		/// Downloads the checksum of a specific folder form the ftp server.
		/// </summary>
		/// <param name="parentFolder">Parent folder.</param>
		/// <param name="SetChecksum">Set checksum.</param>
		public static void DownloadChecksum(string parentFolder, System.Action<string> SetChecksum)
		{
			DownloadEntry checksumDownload = new DownloadEntry();
			// An expected size of -1 makes DownloadFtpFileAsync ask the server for the list's size
			// first.
			checksumDownload.relativePath = "/" + parentFolder + "/";
			checksumDownload.checksum = string.Empty;
			checksumDownload.expectedFileSize = -1;

			string serverFolder = FTPUrl + parentFolder;
			checksumDownload.request = PrepareDownloadRequest(serverFolder + "/" + FileManagmentData.checksumFileName);

			DownloadFtpFileAsync(checksumDownload, (checksumdata) =>
			{
				if (checksumdata != null)
				{
					// Decoded with the platform's default encoding; when the read failed and data
					// is null, SetChecksum is never called.
					SetChecksum(System.Text.Encoding.Default.GetString(checksumdata));
				}
			});
		}

		/// <summary>
		/// Yields a frame after each line, so hashing existing files is spread over frames. It
		/// registers the job under appID first, so a call with an ID still registered throws from
		/// Dictionary.Add.
		/// </summary>
		public static IEnumerator DownloadByChecksum(string appID, string parentFolder, string downloadPath, string checksumdata)
		{
			string downloadUrl = FTPUrl + parentFolder;

			System.IO.Directory.CreateDirectory(downloadPath + "/");
			UnityEngine.Debug.Log(checksumdata);
			string[] lines = checksumdata.Trim().Split('\n');
			DownloadJob newDownloadJob = new DownloadJob();
			newDownloadJob.downloadDirectory = downloadPath;
			newDownloadJob.job_id = appID;
			downloadJobs.Add( appID, newDownloadJob );

			for (int i = 0; i < lines.Length; i++)
			{
				if (string.IsNullOrEmpty(lines[i]))
				{
					continue;
				}

				try
				{
					DownloadEntry entry = new DownloadEntry();
					string[] parsedLine = lines[i].Split( new string[] { "|-|" }, StringSplitOptions.RemoveEmptyEntries );
					entry.relativePath = parsedLine[0].Trim();
					// Skips paths that resolve outside downloadPath, such as those containing
					// "..".
					if (!IsInsideDirectory(downloadPath, entry.relativePath))
					{
						UnityEngine.Debug.Log("Skipping entry outside of download directory: " + entry.relativePath);
						continue;
					}
					if (!long.TryParse(parsedLine[1].Trim(), out entry.expectedFileSize))
					{
						entry.expectedFileSize = -1;
					}
					entry.checksum = parsedLine[2].Trim();
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(downloadPath + entry.relativePath) + "/");
					// Queues a file when it is missing or when its local MD5 differs from the
					// listed one; matching files are left untouched.
					if (!File.Exists(downloadPath + entry.relativePath))
					{
						entry.request = DownloadManager.PrepareDownloadRequest(downloadUrl + entry.relativePath);
						newDownloadJob.AddDownloadEntry( entry );
					}
					else
					{
						string localChecksum = FileManagmentData.CreateMd5ForFile(downloadPath + entry.relativePath);
						if (!localChecksum.Equals(entry.checksum))
						{
							entry.request = DownloadManager.PrepareDownloadRequest(downloadUrl + entry.relativePath);
							newDownloadJob.AddDownloadEntry( entry );
						}
					}
				}
				catch (System.Exception e)
				{
					// A malformed line, such as one with fewer than three fields, is logged and
					// skipped without stopping the job.
					UnityEngine.Debug.Log( e.ToString() );
				}

				yield return new WaitForEndOfFrame();
			}

			// Marks the list as read, so ManageDownloads can pick this job after the current one
			// ends.
			newDownloadJob.isListed = true;
			// A job with nothing to fetch is removed at once rather than made current.
			if (newDownloadJob.totalDownloads > 0f)
			{
				ChangeCurrentJob( appID );
			}
			else
			{
				downloadJobs.Remove( appID );
			}

			newDownloadJob.isBusy = false;
		}

		/// <summary>
		/// With base C:/dl, the path /../dl2/a resolves to C:\dl2\a, which does not start with
		/// C:\dl\ and is rejected.
		/// </summary>
		private static bool IsInsideDirectory(string baseDirectory, string relativePath)
		{
			string root = Path.GetFullPath(baseDirectory + "/");
			// Ensures a trailing separator; without one, C:\dl would also be a prefix of C:\dl2.
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			string target = Path.GetFullPath(baseDirectory + relativePath);
			return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		#region FTP REGEX
		/// <summary>
		///Example Lists :: drwxrwxr-x    2 1001     1001         4096 May 18  2017 caca
		///4096
		///1001
		///1001
		///May 18  2017
		///caca
		///drwxrwxr-x
		/// </summary>
		private static Regex ftpListDetailRegex;
		private struct FtpDetail
		{
			public bool isDirectory { set; get; }
			public string permissions { set; get; }
			public int filecode { set; get; }
			public int owner { set; get; }
			public int group { set; get; }
			public int filesize { set; get; }
			public string month { set; get; }
			public string day { set; get; }
			public string timeyear { set; get; }
			public string filename { set; get; }

		}

		private static FtpDetail ParseDetail(string detail)
		{
			// If the line does not match, the groups are empty and int.Parse throws
			// FormatException.
			Match detailMatch = ftpListDetailRegex.Match( detail );
			return new FtpDetail
			{
				isDirectory = detailMatch.Groups["dir"].Value.Equals( "d" ),
				permissions = detailMatch.Groups["permission"].Value,
				filecode = int.Parse( detailMatch.Groups["filecode"].Value ),
				owner = int.Parse( detailMatch.Groups["owner"].Value ),
				group = int.Parse( detailMatch.Groups["group"].Value ),
				filesize = int.Parse( detailMatch.Groups["size"].Value ),
				month = detailMatch.Groups["month"].Value,
				day = detailMatch.Groups["day"].Value,
				timeyear = detailMatch.Groups["timeyear"].Value,
				filename = detailMatch.Groups["filename"].Value.Trim()
			};
		}

		#endregion
		/// <summary>
		/// Gets the size of a determined file.
		/// </summary>
		/// <returns>The file detail.</returns>
		/// <param name="url">URL.</param>
		public static long GetFileDetail(string url)
		{
			// Sends the FTP SIZE command synchronously and returns the length the response
			// reports, blocking the caller.
			FtpWebRequest request = (FtpWebRequest)WebRequest.Create( url );
			request.Method = WebRequestMethods.Ftp.GetFileSize;
			request.Credentials = credentials;

			FtpWebResponse response = (FtpWebResponse)request.GetResponse();
			response.Close();

			return response.ContentLength;
		}

		/// <summary>
		/// List the files and folders of a determined FTP url.
		/// </summary>
		/// <param name="url">URL.</param>
		/// <param name="listComplete">List complete.</param>
		public static void ListFtpFilesAsync( string url, System.Action<string> listComplete )
		{
			FtpWebRequest listRequest = (FtpWebRequest)WebRequest.Create( url );
			listRequest.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
			listRequest.Credentials = credentials;

			System.AsyncCallback callback = new System.AsyncCallback( ListFilesComplete );
			FtpState state = new FtpState();
			state.TextCallback = listComplete;
			state.Request = listRequest;
			listRequest.BeginGetResponse( callback, state );
		}

		private static void ListFilesComplete(System.IAsyncResult ar)
		{
			FtpState state = ( FtpState )ar.AsyncState;
			try
			{
				// listComplete is called only on success; a WebException is logged, along with the
				// server's status line when a response exists.
				FtpWebResponse response = (FtpWebResponse)state.Request.EndGetResponse( ar );
				Stream responseStream = response.GetResponseStream();
				StreamReader reader = new StreamReader( responseStream );
				string data = reader.ReadToEnd();
				reader.Close();
				response.Close();
				state.TextCallback( data );
			}
			catch (WebException e)
			{
				UnityEngine.Debug.Log( e.ToString() );
				if (e.Response != null)
				{
					UnityEngine.Debug.Log( ( (FtpWebResponse)e.Response ).StatusDescription );
				}
			}
		}

		private static FtpWebRequest PrepareDownloadRequest(string url)
		{
			FtpWebRequest downloadRequest = (FtpWebRequest)WebRequest.Create( url );
			downloadRequest.Method = WebRequestMethods.Ftp.DownloadFile;
			downloadRequest.Credentials = credentials;
			return downloadRequest;
		}

		/// <summary>
		/// Downloads the FTP file.
		/// </summary>
		/// <returns>The FTP file.</returns>
		/// <param name="request">Request.</param>
		public static byte[] DownloadFtpFile(FtpWebRequest request)
		{
			using (WebResponse response = request.GetResponse())
			using (MemoryStream data = new MemoryStream())
			{
				response.GetResponseStream().CopyTo( data );
				return data.ToArray();
			}
		}

		/// <summary>
		/// Downloads the FTP file async.
		/// </summary>
		/// <param name="downloadRequest">Download request.</param>
		/// <param name="downloadComplete">Download complete.</param>
		public static void DownloadFtpFileAsync( DownloadEntry downloadRequest, System.Action<byte[]> downloadComplete )
		{
			System.AsyncCallback callback = new System.AsyncCallback( HandShakeComplete );
			FtpState state = new FtpState();
			state.DataCallback = downloadComplete;
			state.DownloadEntry = downloadRequest;
			downloadRequest.state = state;
			// Lets HandShakeComplete read as soon as the response arrives, without waiting for
			// ManageDownloads.
			state.instant = true;

			// -1 means the size is unknown, so a synchronous SIZE request runs first; the size
			// decides how HandShakeComplete reads.
			if (downloadRequest.expectedFileSize == -1)
			{
				FtpWebRequest filesize = (FtpWebRequest)WebRequest.Create( state.DownloadEntry.request.RequestUri );
				filesize.Method = WebRequestMethods.Ftp.GetFileSize;
				filesize.Credentials = credentials;
				FtpWebResponse response = (FtpWebResponse)filesize.GetResponse();
				state.Filesize = response.ContentLength;
				response.Close();
			}
			else
			{
				state.Filesize = downloadRequest.expectedFileSize;
			}
			UnityEngine.Debug.Log( state.Filesize );
			state.DownloadEntry.request.BeginGetResponse( callback, state );
		}

		/// <summary>
		/// Prepares the handshake, or whats the same gets the initial response for the server before downloading the specified file.
		/// </summary>
		/// <param name="downloadRequest">DownloadEntry.</param>
		/// <param name="downloadComplete">Downloadcomplete callback</param>
		public static void PrepareHandShake( DownloadEntry downloadRequest, System.Action<byte[]> downloadComplete )
		{
			// Same as DownloadFtpFileAsync except instant is not set, so the response is opened
			// ahead and the read waits on state.Wait until the coroutine sets it.
			System.AsyncCallback callback = new System.AsyncCallback( HandShakeComplete );
			FtpState state = new FtpState();
			state.DataCallback = downloadComplete;
			state.DownloadEntry = downloadRequest;
			downloadRequest.state = state;

			if (downloadRequest.expectedFileSize == -1)
			{
				FtpWebRequest filesize = (FtpWebRequest)WebRequest.Create( state.DownloadEntry.request.RequestUri );
				filesize.Method = WebRequestMethods.Ftp.GetFileSize;
				filesize.Credentials = credentials;
				FtpWebResponse response = (FtpWebResponse)filesize.GetResponse();
				state.Filesize = response.ContentLength;
				response.Close();
			}
			else
			{
				state.Filesize = downloadRequest.expectedFileSize;
			}
			UnityEngine.Debug.Log( state.Filesize + " " + state.FileName );
			state.DownloadEntry.request.BeginGetResponse( callback, state );
		}

		/// <summary>
		/// Handshakes the complete.
		/// </summary>
		/// <param name="ar">Ar.</param>
		public static void HandShakeComplete( System.IAsyncResult ar )
		{
			FtpState state = ( FtpState )ar.AsyncState;

			if (!state.instant)
			{
				// Blocks this callback thread until ManageDownloads releases the entry.
				state.Wait.WaitOne();
			}

			DownloadEntry downloadedRequest = state.DownloadEntry;
			FtpWebResponse response = null;
			byte[] data = null;

			try
			{
				response = (FtpWebResponse)downloadedRequest.request.EndGetResponse( ar );
				Stream responseStream = response.GetResponseStream();
				// Sizes above 256 bytes are read in 256-byte chunks with progress, smaller ones in
				// one call; a negative size ends here with no callback.
				if (state.Filesize > 256)
				{
					data = GetContentWithProgressReporting( responseStream, state.Filesize, downloadedRequest );
				}
				else if (state.Filesize >= 0)
				{
					BinaryReader reader = new BinaryReader( responseStream );
					data = reader.ReadBytes( ( int )state.Filesize );
					reader.Close();
				}
				else
				{
					response.Close();
					return;
				}

				response.Close();
				responseStream.Close();
				// The wait handle is closed once the read is done, before the data is handed on.
				state.Wait.Close();
				state.DataCallback( data );
			}
			catch (System.Exception e)
			{
				UnityEngine.Debug.Log( e );
				if (response != null)
				{
					response.Close();
				}
				// A download that failed before its data was read still gets its callback, with
				// no data, so whoever waits on it goes on.
				if (data == null)
				{
					state.DataCallback( null );
				}
			}
		}

		/// <summary>
		/// Gets the content with progress reporting.
		/// </summary>
		/// <returns>The content with progress reporting.</returns>
		/// <param name="responseStream">Response stream.</param>
		/// <param name="contentLength">Content length.</param>
		private static byte[] GetContentWithProgressReporting( Stream responseStream, long contentLength, DownloadEntry downloadEntry )
		{
			// Progress is amountRead over the expected length: after three full reads of a
			// 1000-byte file, 768 / 1000 gives 0.768.
			byte[] totalBuffer = new byte[contentLength];
			int amountRead = 0;
			int numBytesRead = 0;
			byte[] internalBuffer = new byte[256];
			do
			{
				try
				{
					numBytesRead = responseStream.Read( internalBuffer, 0, internalBuffer.Length );
					// A read of 0 means the stream has ended, so the loop stops even if fewer
					// bytes than expected arrived.
					if (numBytesRead == 0)
					{
						break;
					}
					System.Array.Copy( internalBuffer, 0, totalBuffer, amountRead, numBytesRead );
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.Log( downloadEntry.state.FileName + " " + e );
					// Rethrown so HandShakeComplete closes the response and passes null to the
					// callback.
					throw;
				}

				amountRead += numBytesRead;
				downloadEntry.progress = ( float )amountRead / contentLength;
			}
			while (amountRead < contentLength);

			return totalBuffer;
		}

		#endregion
	}
}
