/*
 * Toggles the Light on the same GameObject on and off forever, waiting a random time between
 * minWaitTime and maxWaitTime before each toggle.
 */
using UnityEngine;
using System.Collections;

public class FlickeringLight : MonoBehaviour {
	private Light flickeringLight;
	public float minWaitTime;
	public float maxWaitTime;
	
	void Start() {
		flickeringLight = GetComponent<Light>();
		StartCoroutine(Flashing());
	}
	
	private IEnumerator Flashing() {
		while(true) {
			yield return new WaitForSeconds(Random.Range(minWaitTime, maxWaitTime));
			flickeringLight.enabled = !flickeringLight.enabled;
		}
	}
}
