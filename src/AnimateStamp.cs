/*
 * Pops in five collected stamps, Day_1 to Day_5, one every half second after 3 s. Each stamp grows
 * from 0 to 2, then settles at 1.
 */
using UnityEngine;
using DG.Tweening;

public class AnimateStamp : MonoBehaviour
{
	GameObject[] go = new GameObject[5];

	void Start() {
		for(int i = 0; i < 5; i++) {
			// If a path is missing, .gameObject throws and Start stops.
			go[i] = gameObject.transform.FindChild("Prize_Groups/Day_"+(i+1)+"/Prize/p_collected").gameObject;
			
			
			go[i].SetActive(true);
			go[i].transform.localScale = new Vector3(0, 0, 0);

			// For example, i=2 reaches scale 2 at 4 s and returns to 1 by 4.2 s.
			go[i].transform.DOScale(2, .01f).SetEase(Ease.Linear).SetDelay(.5f * i + 3);
			go[i].transform.DOScale(1, .1f).SetEase(Ease.Linear).SetDelay(.5f * i + 3.1f);
		}
	}
}
