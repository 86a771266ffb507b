/*
 * Loops a 25-frame flame sprite sequence, "Blue Flame_00000" to "Blue Flame_00024", showing each
 * frame for two rendered frames.
 */
using UnityEngine;
using System.Collections;

public class GoldMedalAnimator : MonoBehaviour {
	void Start() {
		StartCoroutine(AnimateCoroutine());
	}

	private IEnumerator AnimateCoroutine() {
		int i = 0;
		while(true) {
			GetComponent<UISprite>().spriteName = "Blue Flame_" + i.ToString("00000");
			i++;
			if(i > 24) {
				i = 0;
			}
			yield return 0;
			yield return 0;
		}
	}
}
