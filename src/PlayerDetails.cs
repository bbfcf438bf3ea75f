/*
 * Persistent singleton for local player data. Instance creates it on first access, and Awake keeps
 * it across scene loads. Flags, credentials and the games-played count live in PlayerPrefs.
 * Username and password are random 32-letter strings. SubmitName saves a display name to the
 * current Parse user.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using Parse;

public class PlayerDetails : MonoBehaviour {
	
	private static PlayerDetails instance;
	
	public static PlayerDetails Instance
    {
        get
        {
          // Creation is tracked by a GlobalVar flag, not a null check. Awake runs inside
          // AddComponent, so instance is already set when the new component is returned.
          if(GlobalVar.isPlayerDetailsInstantiated == false)
          {
            GlobalVar.isPlayerDetailsInstantiated = true;
            GameObject obj = new GameObject("GLOBAL_PlayerDetails");
            PlayerDetails comp = obj.AddComponent<PlayerDetails>();
            return comp;
          }
          else
            return instance;
        }
     }
	 
	 public bool submittedName = false;
	
	private void Awake(){
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	private string RandomString(int size) {
		char ch;
		StringBuilder builder = new StringBuilder();
		RandomNumberGenerator rng = new RNGCryptoServiceProvider();
		byte[] data = new byte[1];
		for (int i = 0; i < size; i++) {
			// Bytes 234 and above are redrawn. 234 = 9 × 26, so the value mod 26 stays even over
			// the 26 letters, and adding 65 gives A–Z.
			do {
				rng.GetBytes(data);
			} while (data[0] >= 234);
			ch = Convert.ToChar(data[0] % 26 + 65);
			builder.Append(ch);
		}
		return builder.ToString();
	}
	
	public bool hasPlayedBefore(){
		return PlayerPrefs.GetInt("PlayedBefore", 0) == 1;
	}
	
	public void SetPlayedBefore(){
		PlayerPrefs.SetInt("PlayedBefore", 1);
	}
	
	public bool isFirstLogin(){
		string username = GetUsername();
		// True until GenerateUsername has stored a name.
		return (username == string.Empty);
	}
	
	public string GetUsername(){
		return PlayerPrefs.GetString("Username", string.Empty);
	}
	
	public string GetPassword(){
		return PlayerPrefs.GetString("Password", string.Empty);
	}
	
	public void GenerateUsername(){
		PlayerPrefs.SetString("Username", RandomString(32));
	}
	
	public void GeneratePassword(){
		PlayerPrefs.SetString("Password", RandomString(32));
	}
	
	public bool HasSubmittedName(){
		// -1 marks "never set", so any stored value counts as submitted.
		return PlayerPrefs.GetInt("SubmittedName", -1) != -1;
	}
	
	public void SubmittedName(){
		PlayerPrefs.SetInt("SubmittedName", 1);
	}
	
	public void SubmitName(string name){
		ParseUser user = ParseUser.CurrentUser;
		user["Name"] = name;
		user.SaveAsync().ContinueWith(t => {
			// The flag is set only when the save completed without cancel or fault. A failed save
			// leaves it false.
			if(!t.IsCanceled && !t.IsFaulted){
				submittedName = true;
			}
		});
	}
	
	public void AddNewGame(){
		int gamesPlayed = GetGamesPlayed();
		gamesPlayed++;
		PlayerPrefs.SetInt("TimesPlayed", gamesPlayed);
	}
	
	public int GetGamesPlayed(){
		return PlayerPrefs.GetInt("TimesPlayed", 0);
	}
}
