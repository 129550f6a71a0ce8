using UnityEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Loads the records the launcher needs from Parse. The callbacks and the field updates happen on
/// the worker thread the query completes on.
/// </summary>
public class ObjectsParseManager : MonoBehaviour
{
	public static ObjectsParseManager instance;

	/// <summary>
	/// Replaced whole once a fetch succeeds, so it is never seen half filled.
	/// </summary>
	public Dictionary<string, ObjectGameInfo> allGameInfo = new Dictionary<string, ObjectGameInfo>();

	/// <summary>
	/// Volatile, so a thread that reads it true also sees the allGameInfo assigned before it.
	/// </summary>
	public volatile bool allLoaded;

	void Awake()
	{
		instance = this;
	}

	public void FetchAllGameInfo()
	{
		new ParseQuery<ObjectGameInfo>().FindAsync().ContinueWith(task =>
		{
			if (task.IsFaulted || task.IsCanceled)
			{
				Debug.LogError("Could not load the game info: " + ErrorMessage(task));
				return;
			}
			Dictionary<string, ObjectGameInfo> loaded = new Dictionary<string, ObjectGameInfo>();
			foreach (ObjectGameInfo gameInfo in task.Result)
			{
				gameInfo.initialized = true;
				loaded[gameInfo.ObjectId] = gameInfo;
			}
			allGameInfo = loaded;
			allLoaded = true;
		});
	}

	public void FetchFeaturedWorlds(int skip, int limit, Action<ObjectWorld[]> onSuccess, Action<string> onFail)
	{
		new ParseQuery<ObjectWorld>().WhereEqualTo("featured", true).Skip(skip).Limit(limit).FindAsync().ContinueWith(task =>
		{
			if (task.IsFaulted || task.IsCanceled)
			{
				onFail(ErrorMessage(task));
				return;
			}
			onSuccess(new List<ObjectWorld>(task.Result).ToArray());
		});
	}

	/// <summary>
	/// The backend's own message, taken out of the AggregateException the task wraps it in.
	/// </summary>
	private static string ErrorMessage(Task task)
	{
		if (task.Exception == null)
			return "The request was cancelled.";
		return task.Exception.Flatten().InnerExceptions[0].Message;
	}
}
