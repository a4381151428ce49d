/*
 * Pops in five collected stamps, Day_1 to Day_5, one every half second after 3 s. Each stamp grows
 * from 0 to 2, then settles at 1.
 */
using UnityEngine;
using DG.Tweening;

public class AnimateStamp : MonoBehaviour
{
	GameObject[] stamps = new GameObject[5];

	void Start() {
		for(int i = 0; i < stamps.Length; i++) {
			// If a path is missing, .gameObject throws and Start stops.
			stamps[i] = gameObject.transform.FindChild("Prize_Groups/Day_"+(i+1)+"/Prize/p_collected").gameObject;
			
			
			stamps[i].SetActive(true);
			stamps[i].transform.localScale = new Vector3(0, 0, 0);

			// For example, i=2 reaches scale 2 at 4 s and returns to 1 by 4.2 s.
			stamps[i].transform.DOScale(2, .01f).SetEase(Ease.Linear).SetDelay(.5f * i + 3);
			stamps[i].transform.DOScale(1, .1f).SetEase(Ease.Linear).SetDelay(.5f * i + 3.1f);
		}
	}
}
