/*
 * Signs the player in to Parse with a locally stored generated username and password, and
 * registers a new account first when the local player details say none exists. Results come back
 * through two events: onLogIn on success, and onLoginDisrupted with a reason when the task is
 * cancelled or faulted. After a successful sign-up, justRegistered stays set for the owner to read
 * and clear. Log lines go into a list handed in by the caller, so both share it. Initialise adds a
 * Facebook init listener at most once, and Destroy removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnionAssets.FLE;
using Parse;

public class AnonymousLoginManager
{
	private bool _FBListening;
	private List<string> _logs = new List<string>();
	public delegate void LoggedIn();
	public event LoggedIn onLogIn;
	
	public delegate void LoginDisrupted(string errorMsg);
	public event LoginDisrupted onLoginDisrupted;
	
	public bool justRegistered = false;
	
	/// <summary>
	/// Keeps the caller's list in place of the one made at the field, so entries show up in the
	/// owner's log.
	/// </summary>
	public AnonymousLoginManager(List<string> logs)
	{
		_logs = logs;
	}

	public bool IsLoggedinStart()
	{		
		return (ParseUser.CurrentUser != null);
	}
	
	private void GenerateLogin()
	{
		SocialPlayerDetails.Instance.GenerateUsername();
		SocialPlayerDetails.Instance.GeneratePassword();
	}
		
	private bool IsRegistered()
	{
		return SocialPlayerDetails.Instance.isRegistered();
	}

	/// <summary>
	/// Either signs in with the stored credentials or registers; both paths end in OnLogin or
	/// onLoginDisrupted inside the task continuation.
	/// </summary>
	public void ParseLogin()
	{
		if(!IsRegistered())
		{
			Debug.Log("NOT REGISTERED... going to register");
			ParseRegisterAndLogin();
		}
		else
		{
			string u = SocialPlayerDetails.Instance.GetUsername();
			string p = SocialPlayerDetails.Instance.GetPassword();

			Debug.Log("SIGNING IN WITH " + u);

			ParseUser.LogInAsync(u, p)
				.ContinueWith(t => {
					if (t.IsCanceled)
					{
						_logs.Add("cancelled");
						onLoginDisrupted("Cancelled");
					} 
					else if (t.IsFaulted) 
					{
						_logs.Add("faulted");	
						onLoginDisrupted(t.Exception.ToString());
					} 
					else 
					{
						OnLogin();
					}
				});
		}
	}
	private void ParseRegisterAndLogin()
	{
		Debug.Log("GENERATING");

		GenerateLogin();
		string u = SocialPlayerDetails.Instance.GetUsername();
		string p = SocialPlayerDetails.Instance.GetPassword();

		Debug.Log("REGISTER WITH " + u);

		ParseUser user = new ParseUser()
		{
			Username = u,
			Password = p
		};

		// Random here is UnityEngine.Random, whose int overload leaves out the upper bound, so
		// names run from Guest100 to Guest998.
		user["Name"] = "Guest"+Random.Range(100, 999);
		user["Score"] = 0;
		
		user.SignUpAsync()
			.ContinueWith(t => {
				if (t.IsCanceled)
				{
					_logs.Add("cancelled");
					onLoginDisrupted("Cancelled");
				} 
				else if (t.IsFaulted) 
				{	
					Debug.Log("REGISTRATION FAILED!");
					_logs.Add("faulted");
					onLoginDisrupted(t.Exception.ToString());
				} 
				else 
				{
					OnLogin();
					Debug.Log("REGISTRATION SUCCEED!");
					// Set after OnLogin has already raised onLogIn; the owner polls this flag in
					// Update to mark the player registered locally.
					justRegistered = true;
				}
			});
	}

	
	public void Initialise()
	{
		// The flag stops repeated Initialise calls from adding the listener twice, while Init
		// still runs each time.
		if(!_FBListening)
		{
			SA_Singleton<SPFacebook>.instance.addEventListener("facebook_inited", OnFacebookInit);
			_FBListening = true;
		}
		SA_Singleton<SPFacebook>.instance.Init();
	}

	public void Destroy()
	{
		SA_Singleton<SPFacebook>.instance.removeEventListener("facebook_inited", OnFacebookInit);
	}
	
	private void OnFacebookInit()
	{
		_logs.Add("Facebook - Initialised");
	}
	
	private void OnLogin()
	{
		// Reads the Name field that sign-up sets to the Guest name.
		_logs.Add(ParseUser.CurrentUser.Get<string>("Name") + " has successfully logged in!");
		onLogIn();
	}
}
