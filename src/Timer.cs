/*
 * Counts down from a given time while draining a foreground Image's fill from 1 to 0 and showing
 * the remaining seconds. It needs children named Background, Foreground and Text. InitTimer looks
 * them up and colours them, leaving the timer paused, and StartTimer then loads the time and
 * unpauses it. Update ticks only while unpaused, and on reaching zero marks the timer finished and
 * paused.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Timer : MonoBehaviour 
{
	private TextMeshProUGUI 	text;
	private Image 				foreground;
	private Image 				background;

	private bool				finished = false;
	private bool				paused = true;
	private bool				showing = true;
	private float				timeMax;
	private float				currentTime;
	private int					dpToShow = 0;

	private void Start () {
		// Start calls InitTimer, which pauses the timer, unless the timer was already initialised
		// (for example by a StartTimer call made earlier in the same frame).
		if(this.foreground == null)
			this.InitTimer( new Color(255f/255f, 105f/255f, 105f/255f, 255f/255f), Color.grey );
	}

	public void InitTimer(Color color, Color bgColor){
		GameObject bg				= this.transform.Find("Background").gameObject;
		GameObject fg				= this.transform.Find("Foreground").gameObject;
		GameObject textObj			= this.transform.Find("Text").gameObject;

		this.background				= bg.GetComponent<Image>();
		this.foreground				= fg.GetComponent<Image>();
		this.text					= textObj.GetComponent<TextMeshProUGUI>();

		background.color 			= bgColor;
		text.color					= color;
		foreground.color			= color;

		this.paused					= true;
		this.showing				= true;
		this.finished				= false;
		this.SetShowTimer(this.showing);
	}

	private void TimerFinished() {
		this.finished				= true;
		this.paused					= true;
		this.currentTime			= 0;
	}

	private void Update () {
		if(!this.paused) {
			this.currentTime		-= Time.deltaTime;
			// Fill is the fraction of time that remains. For example, with timeMax 10 and
			// currentTime 2.5 the fill is 0.25, and with dpToShow 1 the text reads "2.5".
			float progress			= this.currentTime / this.timeMax;

			// This also catches an overshoot below zero. TimerFinished sets currentTime to 0
			// before the text is written, so the last frame shows zero rather than a negative
			// value.
			if(progress <= 0) {
				this.TimerFinished();
				progress			= 0;
			}

			this.foreground.fillAmount		= progress;
			// The format is "F" plus the decimal count, so 0 decimals gives "F0" and whole
			// seconds.
			this.text.text					= this.currentTime.ToString("F"+ this.dpToShow);

			this.SetShowTimer(this.showing);
		}
	}

	public void StartTimer(float _time, int _decimalPoints) {
		// Calling Start here makes StartTimer usable before Unity's own Start has run. That path
		// applies the default colours, and the existing-foreground check then prevents a second
		// InitTimer.
		if(this.foreground == null)
			this.Start();
		this.timeMax		= _time;
		this.currentTime	= this.timeMax;

		this.dpToShow 		= _decimalPoints;

		this.foreground.fillAmount		= 1;
		this.text.text					= this.currentTime.ToString("F"+ this.dpToShow);

		this.paused			= false;
	}

	public void StartTimer(int _time) {
		this.StartTimer((float)_time, 0);
	}

	public void SetShowTimer(bool _showTimer) {
		this.showing					= _showTimer;

		if(this.showing){
			this.foreground.enabled		= true;
			this.background.enabled		= true;
			this.text.enabled			= true;
		} else {
			this.foreground.enabled		= false;
			this.background.enabled		= false;
			this.text.enabled			= false;
		}
	}

	public void PauseTimer(bool _pause) {
		this.paused			= _pause;
	}

	public void TogglePauseTimer() {
		// Unpausing a finished timer leaves currentTime at 0, so the next Update finishes it again
		// straight away.
		this.paused			= !this.paused;
	}

	public bool IsPaused() {
		return this.paused;
	}

	public bool IsFinished() {
		return this.finished;
	}
}
