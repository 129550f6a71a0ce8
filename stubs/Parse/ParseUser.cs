// Stand-in for the Parse SDK's ParseUser: sign-up, log-in and password reset against the "_User"
// records of the stand-in's data (see ParseStore), with the messages and codes the Parse server gives.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	[ParseClassName("_User")]
	public class ParseUser : ParseObject
	{
		private static volatile ParseUser currentUser;

		/// <summary>
		/// Kept only in memory, so each run starts with no user, while the Parse SDK keeps the
		/// current user on disk between runs.
		/// </summary>
		public static ParseUser CurrentUser
		{
			get { return currentUser; }
		}

		[ParseFieldName("username")]
		public string Username
		{
			get { return Has("username") ? Get<string>("username") : null; }
			set { SetProperty<string>(value, "Username"); }
		}

		[ParseFieldName("password")]
		public string Password
		{
			get { return Has("password") ? Get<string>("password") : null; }
			set { SetProperty<string>(value, "Password"); }
		}

		[ParseFieldName("email")]
		public string Email
		{
			get { return Has("email") ? Get<string>("email") : null; }
			set { SetProperty<string>(value, "Email"); }
		}

		/// <summary>
		/// The new user is written into the data's "_User" records, and becomes the current user.
		/// </summary>
		public Task SignUpAsync()
		{
			string username = Username;
			string password = Password;
			string email = Email;
			return Task.Run(() =>
			{
				if (string.IsNullOrEmpty(username))
					throw new ParseException(200, "bad or missing username");
				if (string.IsNullOrEmpty(password))
					throw new ParseException(201, "password is required.");
				lock (ParseStore.Writing)
				{
					List<JsonElement> users = ParseStore.Records("_User");
					foreach (JsonElement user in users)
					{
						if (ParseStore.Text(user, "username") == username)
							throw new ParseException(202, "Account already exists for this username.");
					}
					foreach (JsonElement user in users)
					{
						if (!string.IsNullOrEmpty(email) && string.Equals(ParseStore.Text(user, "email"), email, StringComparison.OrdinalIgnoreCase))
							throw new ParseException(203, "Account already exists for this email address.");
					}
					ObjectId = ParseStore.NewObjectId();
					Dictionary<string, string> record = new Dictionary<string, string>();
					record["objectId"] = ObjectId;
					record["username"] = username;
					record["password"] = password;
					record["email"] = email;
					ParseStore.Add("_User", record);
				}
				currentUser = this;
			});
		}

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			return Task.Run(() =>
			{
				if (string.IsNullOrEmpty(username))
					throw new ParseException(200, "username/email is required.");
				if (string.IsNullOrEmpty(password))
					throw new ParseException(201, "password is required.");
				foreach (JsonElement record in ParseStore.Records("_User"))
				{
					if (ParseStore.Text(record, "username") == username && ParseStore.Text(record, "password") == password)
					{
						ParseUser user = new ParseUser();
						user.Load(record);
						currentUser = user;
						return user;
					}
				}
				throw new ParseException(101, "Invalid username/password.");
			});
		}

		public static void LogOut()
		{
			currentUser = null;
		}

		/// <summary>
		/// No mail is sent: a request that matches a user is printed instead.
		/// </summary>
		public static Task RequestPasswordResetAsync(string email)
		{
			return Task.Run(() =>
			{
				foreach (JsonElement record in ParseStore.Records("_User"))
				{
					// A null email is not refused here: it matches the first user that has no
					// email, while the Parse server refuses a reset request that gives no email.
					if (string.Equals(ParseStore.Text(record, "email"), email, StringComparison.OrdinalIgnoreCase))
					{
						Console.WriteLine("[parse] password reset requested for " + email);
						return;
					}
				}
				throw new ParseException(205, "No user found with email " + email + ".");
			});
		}
	}
}
