/*
 * Plays the 25 "logo_" sprite frames, one per rendered frame, and holds the last frame seven
 * seconds before looping.
 */
using UnityEngine;
using System.Collections;

public class LogoAnimator : MonoBehaviour {
	void Start() {
		StartCoroutine(AnimateCoroutine());
	}
	
	private IEnumerator AnimateCoroutine() {
		int i = 0;
		while(true) {
			GetComponent<UISprite>().spriteName = "logo_" + i.ToString("00000");
			i++;
			if(i > 24) {
				i = 0;
				// At this point frame 24 has just been set, so that frame stays visible through
				// the wait.
				yield return new WaitForSeconds(7f);
			}
			yield return 0;
		}
	}
}
