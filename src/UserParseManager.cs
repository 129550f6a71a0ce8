using UnityEngine;
using System;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Account requests to Parse. onSuccess and onFail are called on the worker thread the request
/// completes on; onFail gets the backend's message.
/// </summary>
public class UserParseManager : MonoBehaviour
{
	public static UserParseManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public void Login(string user, string pass, Action onSuccess, Action<string> onFail)
	{
		ParseUser.LogInAsync(user, pass).ContinueWith(task => Report(task, onSuccess, onFail));
	}

	/// <summary>
	/// A guest has no account: whoever was logged in is logged out.
	/// </summary>
	public void EnterAsGuest()
	{
		ParseUser.LogOut();
	}

	public void Register(string user, string pass, string email, Action onSuccess, Action<string> onFail)
	{
		ParseUser newUser = new ParseUser { Username = user, Password = pass, Email = email };
		newUser.SignUpAsync().ContinueWith(task => Report(task, onSuccess, onFail));
	}

	public void ForgotPassword(string email, Action onSuccess, Action<string> onFail)
	{
		ParseUser.RequestPasswordResetAsync(email).ContinueWith(task => Report(task, onSuccess, onFail));
	}

	private static void Report(Task task, Action onSuccess, Action<string> onFail)
	{
		if (task.IsFaulted || task.IsCanceled)
		{
			string message = task.Exception == null ? "The request was cancelled." : task.Exception.Flatten().InnerExceptions[0].Message;
			if (onFail != null)
				onFail(message);
		}
		else if (onSuccess != null)
		{
			onSuccess();
		}
	}
}
