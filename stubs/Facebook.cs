// Stand-in for the Facebook SDK for Unity. The settings FB_USER_ID and FB_USER_NAME name the account
// signed in on this machine; with none set, sign-in is cancelled and the Graph API answers an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public enum HttpMethod { GET, POST }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }

	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public static class FB
	{
		class Result : ILoginResult, IGraphResult, IShareResult
		{
			public string Error { get; set; }
			public IDictionary<string, object> ResultDictionary { get; set; }
		}
		static string signedIn;
		static string Id => Environment.GetEnvironmentVariable("FB_USER_ID");
		public static bool IsLoggedIn => !string.IsNullOrEmpty(Id) && signedIn == Id;

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null) => onInitComplete();

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			signedIn = Id;
			callback(new Result { Error = IsLoggedIn ? null : "Login cancelled" });
		}

		// Answers the account's id and name.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			// The query, method and form data are ignored, unlike the real Graph API, which
			// answers what the query asks.
			if (string.IsNullOrEmpty(Id))
				callback(new Result { Error = "No account is signed in on this machine" });
			else
				callback(new Result { ResultDictionary = new Dictionary<string, object> { { "id", Id }, { "name", Environment.GetEnvironmentVariable("FB_USER_NAME") } } });
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			// Only logs and answers with an empty result, where the real SDK opens a share dialog.
			Debug.Log("Facebook share by " + toId + ": \"" + linkName + "\" " + link);
			callback?.Invoke(new Result());
		}
	}
}
