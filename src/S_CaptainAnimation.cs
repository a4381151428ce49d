using UnityEngine;
using Spine;
using Spine.Unity;
using System.Collections.Generic;

public class S_CaptainAnimation : MonoBehaviour {
	
	private bool attacking = false;
	private bool changeToIdle;
	private bool alreadyTapped = false;
	private int attackNumber;
	public float tapsPerSecond = 0;

	private SkeletonAnimation skelAnim;
	public GameObject slashGO;
	private SkeletonAnimation slashAnim;
	private List<float> taps = new List<float> ();
	S_Controller s_controller;
	[SpineAnimation ("","")]
	public string a_idle;
	
	[SpineAnimation ("","")]
	public string a_attack_1;
	
	[SpineAnimation ("","")]
	public string a_attack_2;
	
	[SpineAnimation ("","")]
	public string a_attack_3;
	
	[SpineAnimation ("","")]
	public string a_attack_4;
	
	[SpineAnimation ("","")]
	public string a_attack_5;
	
	// Use this for initialization
	void Start () {
		s_controller = GameObject.Find ("Game").GetComponent<S_Controller> ();
		attacking = false;
		changeToIdle = true;
		alreadyTapped = false;
		attackNumber = 1;

		skelAnim = GetComponent<SkeletonAnimation> ();
		slashAnim = slashGO.GetComponent<SkeletonAnimation> ();
		skelAnim.state.SetAnimation (0, a_idle, true);
		EliminateAttachments ();
		skelAnim.state.Start += AnimStarted;
		skelAnim.state.Complete += AnimCompleted;
		slashAnim.state.Complete += SetToSetupPose;

	}

	void AnimStarted(Spine.AnimationState state, int trackIndex) {
		EliminateAttachments ();
	}

	void AnimCompleted(Spine.AnimationState state, int trackIndex, int loopCount) {
		skelAnim.Reset ();
		skelAnim.skeleton.SetToSetupPose ();
		EliminateAttachments ();
	}
	void SetToSetupPose(Spine.AnimationState state, int trackIndex, int loopCount) {
		slashAnim.skeleton.SetToSetupPose ();
	}

	// Update is called once per frame
	void Update () {
		CountTaps ();
		if (tapsPerSecond == 0 && alreadyTapped) {
			attacking = false;
			Change ();
		}
		if (s_controller.PlayerCanAttack) {
			CheckMobileInput();
		}

	}

	void Change() {
	 	if (changeToIdle) {
			slashAnim.state.ClearTracks();
			slashAnim.skeleton.SetToSetupPose();
			skelAnim.Reset ();
			EliminateAttachments ();
			skelAnim.state.AddAnimation (0, a_idle, true, 0.3f);
			skelAnim.enabled = true;
			changeToIdle = false;
			attackNumber = 1;
		}
	}

	void CheckMobileInput() {
		int max = Input.touchCount;
		for (int i = 0; i < max; i++) {
			if (Input.GetTouch (i).phase == TouchPhase.Began) {
				changeToIdle = true;			
				alreadyTapped = true;
				AudioManager.instance.RandomizeSfx (AudioManager.instance.s_tap1,
				                                    AudioManager.instance.s_tap2,
				                                    AudioManager.instance.s_tap3,
				                                    AudioManager.instance.s_tap4);
				AddTap ();
				ChangeAttackAnim ();
				Touch t = Input.GetTouch (i);
				Vector3 mousePosition = new Vector3 (t.position.x, t.position.y, 2);
				slashAnim.gameObject.transform.position = Camera.main.ScreenToWorldPoint (mousePosition);

				if (slashAnim.state.GetCurrent (0) == null) {
					slashAnim.state.SetAnimation (0, "Idle", true);
				}
				if (attackNumber == 1) {
					if (!attacking) {
						skelAnim.state.SetAnimation (0, a_attack_1, false);
					} else {
						skelAnim.state.AddAnimation (0, a_attack_1, false, 0.01f);
					}
				} else if (attackNumber == 2) {
					skelAnim.state.AddAnimation (0, a_attack_2, false, 0);
				} else if (attackNumber == 3) {
					skelAnim.state.AddAnimation (0, a_attack_3, false, 0);
				} else if (attackNumber == 4) {
					skelAnim.state.AddAnimation (0, a_attack_4, false, 0);
				} else if (attackNumber == 5) {
					skelAnim.state.AddAnimation (0, a_attack_5, false, 0);
				}
				if (attackNumber < 5) {
					attackNumber++;
				} else {
					attackNumber = 1;
				}
				attacking = true;
			}
		}
	}

	//For testing purposes only
	void CheckInput() {
		if (Input.GetMouseButtonDown (0)) {
			changeToIdle = true;			
			alreadyTapped = true;
			AudioManager.instance.RandomizeSfx (AudioManager.instance.s_tap1,
			                                    AudioManager.instance.s_tap2,
			                                    AudioManager.instance.s_tap3,
			                                    AudioManager.instance.s_tap4);
			Vector3 mousePosition = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 2);
			slashAnim.gameObject.transform.position = Camera.main.ScreenToWorldPoint (mousePosition);

			if (slashAnim.state.GetCurrent (0) == null) {
				slashAnim.state.SetAnimation (0, "Idle", true);
			}
			if (attackNumber == 1) {
				if (!attacking) {
					skelAnim.state.SetAnimation (0, a_attack_1, false);
				} else {
					skelAnim.state.AddAnimation (0, a_attack_1, false, 0.01f);
				}
			} else if (attackNumber == 2) {
				skelAnim.state.AddAnimation (0, a_attack_2, false, 0);
			} else if (attackNumber == 3) {
				skelAnim.state.AddAnimation (0, a_attack_3, false, 0);
			} else if (attackNumber == 4) {
				skelAnim.state.AddAnimation (0, a_attack_4, false, 0);
			} else if (attackNumber == 5) {
				skelAnim.state.AddAnimation (0, a_attack_5, false, 0);
			}
			if (attackNumber < 5) {
				attackNumber++;
			} else {
				attackNumber = 1;
			}
			attacking = true;
		}
	}

	public void ChangeAttackAnim() {		
		changeToIdle = true;			
		alreadyTapped = true;
		if (attackNumber == 1) {
			if (!attacking) {
				skelAnim.state.SetAnimation (0, a_attack_1, false);
			} else {
				skelAnim.state.AddAnimation (0, a_attack_1, false, 0);
			}
		} else if (attackNumber == 2) {
			skelAnim.state.AddAnimation (0, a_attack_2, false, 0);
		} else if (attackNumber == 3) {
			skelAnim.state.AddAnimation (0, a_attack_3, false, 0);
		} else if (attackNumber == 4) {
			skelAnim.state.AddAnimation (0, a_attack_4, false, 0);
		} else if (attackNumber == 5) {
			skelAnim.state.AddAnimation (0, a_attack_5, false, 0);
		}
		if (attackNumber < 5) {
			attackNumber++;
		} else {
			attackNumber = 1; 
		}
		attacking = true;
	}

	public void AddTap() {
		taps.Add (Time.timeSinceLevelLoad);   
	}

	private void CountTaps() {     
		for(int i = taps.Count - 1; i >= 0; i--) {
			if (taps[i] <= Time.timeSinceLevelLoad - 0.5f) {        
				taps.RemoveAt (i);
			}
		}
		tapsPerSecond = taps.Count * 2;
		if (tapsPerSecond < 6f) {
			skelAnim.timeScale = 1;
		} else if (tapsPerSecond < 12) {
			skelAnim.timeScale = 1.6f;
		} else if (tapsPerSecond < 20) { 
			skelAnim.timeScale = 2.3f;
		} else if (tapsPerSecond < 30) {
			skelAnim.timeScale = 3f;
		} else if (tapsPerSecond < 40) {
			skelAnim.timeScale = 3.5f;
		} else if (tapsPerSecond < 50) {
			skelAnim.timeScale = 4.5f;
		}
	}

	private void EliminateAttachments() {		
		skelAnim.skeleton.SetAttachment ("loro", null);
		skelAnim.skeleton.SetAttachment ("barba", null);
	}

	public void OnDestroy() {
		skelAnim.state.Start -= AnimStarted;
		skelAnim.state.Complete -= AnimCompleted;
		slashAnim.state.Complete -= SetToSetupPose;
	}

}
