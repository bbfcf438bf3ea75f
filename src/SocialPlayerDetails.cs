/*
 * Keeps one persistent component for player identity and play counts, with most state in
 * PlayerPrefs so it survives restarts. Getters and setters pair up on the same keys, the Generate
 * methods fill the stored credentials with random strings, and SubmitName writes a name to the
 * current Parse user.
 */
using UnityEngine;
using System.Text;
using Parse;

public class SocialPlayerDetails : MonoBehaviour
{
	public bool submittedName;
	
	private static SocialPlayerDetails instance;
	
	public static SocialPlayerDetails Instance
	{
	  get 
	  {
		// The first access creates a GameObject and adds this component; its Awake runs during
		// AddComponent and stores the instance, so later calls get that same object from the
		// static field.
		if( !SocialGlobalVar.isSocialPlayerDetailsInstantiated ) {
			SocialGlobalVar.isSocialPlayerDetailsInstantiated = true;
			return new GameObject("GLOBAL_SocialPlayerDetails").AddComponent<SocialPlayerDetails>();
		}
		return instance;
	  }
	}

	private void Awake() {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	private string RandomString(int size)
	{
	    StringBuilder builder = new StringBuilder();
	    for(int i = 0; i < size; i++) {
			// Maps a draw r in 0..1 to character code floor(26r + 65); for example, r = 0.5 gives
			// 78, which is 'N'.
			char ch = System.Convert.ToChar(System.Convert.ToInt32(Mathf.Floor(26 * Random.Range(0f, 1f) + 65)));
			builder.Append(ch);
		}
	
	    return builder.ToString();
	}
	
	public bool hasPlayedBefore() { return PlayerPrefs.GetInt("PlayedBefore", 0) == 1; }
	public void SetPlayedBefore() { PlayerPrefs.SetInt("PlayedBefore", 1); }
	
	public bool isRegistered() { return PlayerPrefs.GetInt("Registered", 0) == 1; }
	public void SetRegistered() { PlayerPrefs.SetInt("Registered", 1); }
	
	public string GetUsername() {
        return PlayerPrefs.GetString("Username", string.Empty);
    }

    public string GetPassword() {
        return PlayerPrefs.GetString("Password", string.Empty);
    }
	
	public void GenerateUsername() {
        PlayerPrefs.SetString("Username", RandomString(32));
    }

    public void GeneratePassword() {
        PlayerPrefs.SetString("Password", RandomString(32));
    }
	
	/// <summary>
	/// The default -1 means nothing was ever stored; any other stored number counts as submitted.
	/// </summary>
	public bool HasSubmittedName() { return PlayerPrefs.GetInt("SubmittedName", -1) != -1; }
	public void SubmittedName() { PlayerPrefs.SetInt("SubmittedName", 1); }
	
	public void SubmitName(string name)
	{
		var user = ParseUser.CurrentUser;
	  user["Name"] = name;
 
	  user.SaveAsync().ContinueWith(t => 
	  {
	    // submittedName only becomes true after a save that neither faulted nor was cancelled, so
	    // it stays false on failure and callers can poll it.
	    if (!t.IsCanceled && !t.IsFaulted)
	    {
	      // the object has been saved.
			submittedName = true;
	    }
	  });
	}
	
	public void AddNewGame() {
		int timesPlayed = GetGamesPlayed();
		timesPlayed++;
		PlayerPrefs.SetInt("TimesPlayed", timesPlayed);
	}
	
	public int GetGamesPlayed() { return PlayerPrefs.GetInt("TimesPlayed", 0); }
}
