/*
 * A persistent component that logs out any cached Parse user, then logs in or registers through
 * AnonymousLoginManager and starts the store restore. After a login failure, Update retries once;
 * a second failure marks the game offline and treats the player as logged in anyway. Update also
 * copies the manager's justRegistered flag into the local player details and clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnionAssets.FLE;
using Parse;

namespace Soomla.Store.Example
{
	public class AnonymousLogin : MonoBehaviour
	{		
		
		private AnonymousLoginManager _loginManager;
		private bool _loggedIn;
		[SerializeField]
		private GameStore store;

		private List<string> _logs = new List<string>();
		private bool _loginInPoppedOut = false;

		private bool forceLogin = false;
		private bool forceLoginAttempted = false;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}
		
		// Use this for initialization
		void Start ()
		{
			// Logging out first makes IsLoggedinStart false below, so ParseLogin runs on every
			// Start.
			ParseUser.LogOut();

			_loginManager = new AnonymousLoginManager(_logs);
			_loginManager.onLogIn += OnLogin;
			_loginManager.onLoginDisrupted += OnLoginDisrupted;

			_loginManager.Initialise();

			if(_loginManager.IsLoggedinStart())
			{
				OnLogin();
			}
			else
			{
				_loginManager.ParseLogin();
			}

			store.StartRestore();
		}
		
		// Update is called once per frame
		void Update ()
		{
			if(_loggedIn && !_loginInPoppedOut)
			{	
				_loginInPoppedOut = true;
			}

			if(!_loggedIn && forceLogin && !forceLoginAttempted)
			{
				_loginManager.ParseLogin();
				forceLogin = false;
				forceLoginAttempted = true;
			}

			if(_loginManager != null)
			{
				if(_loginManager.justRegistered)
				{	
					SocialPlayerDetails.Instance.SetRegistered();
					Debug.Log("Player marked as registered locally!");
					_loginManager.justRegistered = false;
				}
			}

		}

		private void OnLogin()
		{
			_logs.Add("Successful Login!");
			_loggedIn = true;
			SocialGlobalVar.isLoggedIn = true;
			_loginInPoppedOut = false;
		}

		private void OnLoginDisrupted(string errorMsg)
		{
			_logs.Add("Login Disrupted! (" + errorMsg + ")");
			// The first failure only sets forceLogin; Update then retries once and sets
			// forceLoginAttempted, so the next failure takes the offline branch.
			if(!forceLoginAttempted)
			{
				forceLogin = true;
			}
			else
			{
				Debug.Log("OFFLINE LOG IN");
				SocialGlobalVar.isOffline = true;
				OnLogin();
			}
		}

		private void Logout()
		{
			ParseUser.LogOut();
			_logs.Add("Logged out!");
			_loggedIn = false;
			SocialGlobalVar.isLoggedIn = false;

			_loginManager.onLogIn -= OnLogin;
			_loginManager.onLoginDisrupted -= OnLoginDisrupted;
			_loginManager.Destroy();

			// Unhooks the old manager, then reruns the whole login flow with a fresh one.
			Start();
		}
	}
}
