/*
 * Counts the battle timer down while the S_Controller on "Game" reports round 3 and the timer is
 * not paused, showing one decimal. Below 5 seconds the text is tinted red once. Time can be added
 * at once through AddTime or in five steps after a delay with a pulse through AddMinionTime; both
 * then set maxTime to the new total.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class TimerController : MonoBehaviour 
{
	private float time;
	private float maxTime;
	private Text textTimer;

	private Image imageTimer;

	private S_Controller s_controller;
	private bool pause = false;
	
	/// <summary>
	/// Guards SetTimeWarning so the red fade starts only once.
	/// </summary>
	private bool timeWarningSet = false;
	
	#region Getter / Setter
	
	public bool Pause 
	{
		get { return pause; }
		set { pause = value; }
	}
	
	public bool TimeWarningSet 
	{
		get { return timeWarningSet; }
		set { timeWarningSet = value; }
	}
	
	public float Time 
	{
		get { return time; }
		set { time = value; }
	}
	
	public float MaxTime 
	{
		get { return maxTime; }
		set { maxTime = value; }
	}
	
	public Text TextTimer 
	{
		get { return textTimer; }
		set { textTimer = value; }
	}   
	
	
	#endregion
	// Use this for initialization
	void Start () 
	{
		imageTimer = transform.FindChild ("UICanvas/Timer/Clock").GetComponent <Image> ();
		textTimer = transform.FindChild ("UICanvas/Timer/TimeText").GetComponent <Text> ();
		s_controller = GameObject.Find ("Game").GetComponent <S_Controller> ();
		
		// "F01" gives one decimal, so 12.34 shows as "12.3".
		textTimer.text = time.ToString ("F01");
	}

	void Update ()
	{
		// The clock only runs during round 3.
		if (!pause && s_controller.Round == 3)
		{
			time -= UnityEngine.Time.deltaTime;
			
			textTimer.text = time.ToString ("F01");
			
			if (time < 5 && !TimeWarningSet)
			{
				SetTimeWarning ();
			}
		}
	}

	#region Public Methods
	/** Added directly to the time variable */
	public void AddTime(float _time)
	{
		time += _time;
		// maxTime follows the new total, not the amount added.
		maxTime = time;
		textTimer.text = time.ToString ("F01");
	}
	
	/** Added to the time variable gradually. Supposed to be used to add time when minions die below 50% of hp */
	public IEnumerator AddMinionTime(float _time)
	{
		// Example: adding 10 seconds waits 1.5s, pulses the clock, then adds 2 five times 0.05s
		// apart.
		int steps = 5;
		float stepTime = _time / steps;


		yield return new WaitForSeconds (1.5f);

		AnimateTimer ();

		for (int i = 0; i < steps; i++)
		{
			time += stepTime;
			textTimer.text = time.ToString ("F01");
			yield return new WaitForSeconds (0.05f);



		}
		
		maxTime = time;
	}
	
	/** Hides the timer */
	public void HideTimer()
	{
		textTimer.transform.parent.gameObject.SetActive (false);
	}
	
	/** Notifies to the player that he/she has 5s left */
	public void SetTimeWarning()
	{
		TimeWarningSet = true;
		// Fades to red over 0.5s, ignoring time scale and including alpha.
		textTimer.CrossFadeColor (Color.red, 0.5f, true, true);
	}
	#endregion

	#region Private Methods
	private void AnimateTimer ()
	{
		// Killing running tweens and resetting the scale keeps repeated pulses from stacking.
		imageTimer.transform.DOKill ();
		textTimer.transform.DOKill ();
		
		imageTimer.transform.localScale = new Vector3 (1f, 1f, 1f);
		textTimer.transform.localScale = new Vector3 (1f, 1f, 1f);
		
		// Four yoyo loops of 0.1s go up, down, up, down, ending back at scale 1 after 0.4s.
		imageTimer.transform.DOScale (1.5f, 0.1f).SetLoops (4, LoopType.Yoyo);
		textTimer.transform.DOScale (1.5f, 0.1f).SetLoops (4, LoopType.Yoyo);
	}
	#endregion
}
