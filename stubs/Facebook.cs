// Stand-ins for the Facebook plug-in (SPFacebook, FB, FBResult), its event dispatcher
// (UnionAssets.FLE, SA_Singleton) and the native popups (MNP preloader, MobileNativeMessage,
// MobileNativeRateUs). Nothing reaches a network or a device: each prints what a player would see.
using System;
using System.Collections.Generic;

namespace UnionAssets.FLE {
	public class EventDispatcher {
		readonly Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

		public void addEventListener(string eventName, Action handler) {
			if (!listeners.ContainsKey(eventName)) listeners[eventName] = new List<Action>();
			listeners[eventName].Add(handler);
		}

		public void removeEventListener(string eventName, Action handler) {
			if (listeners.ContainsKey(eventName)) listeners[eventName].Remove(handler);
		}

		public void dispatch(string eventName) {
			if (listeners.ContainsKey(eventName))
				foreach (Action handler in listeners[eventName].ToArray()) handler();
		}
	}
}

public class SA_Singleton<T> : UnionAssets.FLE.EventDispatcher where T : SA_Singleton<T>, new() {
	static T _instance;

	public static T instance {
		get {
			if (_instance == null) _instance = new T();
			return _instance;
		}
	}
}

public class SPFacebook : SA_Singleton<SPFacebook> {
	public Action<FBResult> OnPostingCompleteAction;

	public void Init() {
		FB.IsInitialized = true;
		dispatch("facebook_inited");
	}

	public void PostWithAuthCheck(string toId, string link, string linkName, string linkCaption, string linkDescription,
			string picture, string actionName, string actionLink, string reference) {
		Console.WriteLine("[facebook] post \"" + linkName + "\": " + linkDescription + " (" + link + ", picture " + picture + ")");
		// Nothing is posted, and success, as a null error, comes back at once; the plug-in reports
		// only after its network request ends.
		if (OnPostingCompleteAction != null) OnPostingCompleteAction(new FBResult(null));
	}
}

public static class FB {
	public static bool IsInitialized { get; internal set; }
}

public class FBResult {
	public FBResult(string error) { Error = error; }
	public string Error { get; private set; }
}

public static class MNP {
	static bool showing;

	public static void ShowPreloader(string title, string message) {
		showing = true;
		Console.WriteLine("[popup] " + title + ": " + message);
	}

	public static void HidePreloader() {
		if (showing) Console.WriteLine("[popup] preloader hidden");
		showing = false;
	}
}

public class MobileNativeMessage {
	public MobileNativeMessage(string title, string message) { Console.WriteLine("[popup] " + title + ": " + message); }
}

public class MobileNativeRateUs {
	readonly string title, message;

	public MobileNativeRateUs(string title, string message) {
		this.title = title;
		this.message = message;
	}

	/// <summary>
	/// The store ids are ignored here, while on a device the popup uses them to open the app's
	/// store page for rating.
	/// </summary>
	public void SetAppleId(string appleId) { }
	public void SetAndroidAppUrl(string url) { }
	public void Start() { Console.WriteLine("[popup] " + title + ": " + message + " [Rate] [Later] [No, thanks]"); }
}
