/*
 * Holds the data for downloads run over FTP: FtpState carries one request's callbacks, result and
 * wait handle; DownloadEntry describes one file; DownloadJob queues a job's entries and reports
 * its progress; Download pairs a coroutine with its status. Entries enter a job through
 * AddDownloadEntry. They are then expected in the public handshakedConnections queue, which
 * nothing here fills. GetDownloadEntryReady then makes one the currentDownload.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net;
using System;
using System.Collections;
using UnityEngine.Networking;

namespace Modules.FTPServices
{
	// ftp state object
	public class FtpState
	{
		// constructor
		public FtpState()
		{
			// Starts unsignaled; being auto-reset, each Set releases one waiter and then resets.
			wait = new System.Threading.AutoResetEvent(false);
		}

		// accessors
		public FtpWebRequest Request { get { return request; } set { request = value; } }
		/// <summary>
		/// Returns the same field as Wait, so replacing it through Wait changes what this returns.
		/// </summary>
		public System.Threading.AutoResetEvent OperationComplete { get { return wait; } }
		public string FileName { get { return fileName; } set { fileName = value; } }
		public long Filesize { get { return filesize; } set { filesize = value; } }
		public Exception OperationException { get { return operationException; } set { operationException = value; } }
		public string StatusDescription { get { return status; } set { status = value; } }
		public Action<string> TextCallback { get { return textCallback; } set { textCallback = value; } }
		public Action<byte[]> DataCallback { get { return dataCallback; } set { dataCallback = value; } }
		public DownloadEntry DownloadEntry { get { return downloadEntry; } set { downloadEntry = value; } }
		public System.Threading.AutoResetEvent Wait { get { return wait; } set { wait = value; } }

		// fields
		private System.Threading.AutoResetEvent wait;
		private DownloadEntry downloadEntry;
		private Action<string> textCallback;
		private Action<byte[]> dataCallback;
		private String fileName;
		private long filesize;
		private Exception operationException;
		private FtpWebRequest request;
		private string status;

		public bool instant;
	}

	// Contains info in how many files are left to download + how many files are done
	public class DownloadJob
	{
		public delegate void FinalizedEntry();

		public string job_id;
		public volatile bool isPaused;
		// Set once every line of the job's checksum list is read.
		public bool isListed;
		public float totalDownloads;
		public DownloadEntry currentDownload;
		public FinalizedEntry finalizedEntry;
		public bool handShakedReady;

		public string downloadDirectory = string.Empty;
		public Queue<DownloadEntry> handshakedConnections = new Queue<DownloadEntry>();

		private Queue<DownloadEntry> toDownload = new Queue<DownloadEntry>();

		public DownloadJob()
		{
		}

		public void AddDownloadEntry(DownloadEntry entry)
		{
			toDownload.Enqueue(entry);
			// Never decremented, so it counts every entry ever added and serves as the progress
			// denominator.
			totalDownloads++;
		}

		public DownloadEntry GetDownloadEnqueued()
		{ 	// Gets the next entry to process, When no more package need to be processed -> null

			if (toDownload.Count > 0)
			{
				return toDownload.Dequeue();
			}
			// An empty queue gives null instead of the exception Queue.Dequeue would throw.
			return null;
		}

		public float GetProgress()
		{
			if (currentDownload == null)
				return 0;
			// The +1 counts currentDownload as unfinished. With 4 total, 1 queued and 1
			// handshaked, this is (4-3)/4 = 0.25; a current progress of 0.5 adds 0.5/4 for 0.375.
			float finishedShare = (totalDownloads - (toDownload.Count + handshakedConnections.Count + 1)) / totalDownloads;
			return (finishedShare + (currentDownload.progress / totalDownloads));
		}

		public DownloadEntry[] GetAllEntries()
		{
			return toDownload.ToArray();
		}

		public volatile bool isBusy = true;

		public bool IsJobDone()
		{
			// currentDownload is not counted, so this is true while the last entry is still being
			// taken.
			return toDownload.Count == 0 && handshakedConnections.Count == 0;
		}

		public DownloadEntry GetDownloadEntryReady()
		{
			// Dequeue throws InvalidOperationException when no handshaked entry is waiting.
			currentDownload = handshakedConnections.Dequeue();
			return currentDownload;
		}

		public bool AreHandShakesReady()
		{
			// True only at exactly bufferLimit, not above it.
			return handshakedConnections.Count == DownloadManager.bufferLimit;
		}
	}

	// Contains information about the file downloaded and the connection to the Server
	public class DownloadEntry
	{
		public string relativePath;
		public string checksum;
		public long expectedFileSize;
		public float progress;
		public FtpWebRequest request;
		public FtpState state;
	}

	public class Download
	{
		public WWW downloadConnection;
		public Coroutine downloadJob;
		public float progress;
		public string status;

		public Download(Coroutine job)
		{
			downloadJob = job;
		}
	}
}
