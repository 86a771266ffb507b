using UnityEngine;

/// <summary>
/// Follows the target from behind and above, looking at it.
/// </summary>
public class CameraControl : MonoBehaviour {
	public Transform target;

	void LateUpdate() {
		if (target == null) {
			return;
		}
		transform.position = target.position - target.forward * 25f + Vector3.up * 10f;
		transform.LookAt(target);
	}
}
