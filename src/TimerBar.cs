using UnityEngine;

/// <summary>
/// The round's clock: a full bar holds 30 seconds, counts down with scaled time and raises
/// onTimeOver once when it runs out. The bar's x scale shows the part left.
/// </summary>
public class TimerBar : MonoBehaviour {
	public delegate void TimeOver();
	public event TimeOver onTimeOver;
	
	private const float maxTime = 30f;
	
	[SerializeField] private Transform bar;
	private float timeLeft = 0f;
	private bool running = false;
	
	public void Initialise(){
		timeLeft = maxTime;
		running = true;
		UpdateBar();
	}
	
	private void Update(){
		if(running){
			timeLeft -= Time.deltaTime;
			UpdateBar();
			if(timeLeft <= 0f){
				Stop();
			}
		}
	}
	
	/// <summary>
	/// A negative amount takes time away; the bar never holds more than it does when full.
	/// </summary>
	public void AddTime(float amount){
		timeLeft = Mathf.Min(timeLeft + amount, maxTime);
		UpdateBar();
	}
	
	public void InstantGameOver(){
		timeLeft = 0f;
		UpdateBar();
		Stop();
	}
	
	private void Stop(){
		if(running){
			running = false;
			if(onTimeOver != null)
				onTimeOver();
		}
	}
	
	private void UpdateBar(){
		bar.localScale = new Vector3(Mathf.Max(timeLeft, 0f) / maxTime, bar.localScale.y, bar.localScale.z);
	}
}
