/*
 * Starts the faded transition to sceneName whenever this object receives an OnClick message.
 */
using UnityEngine;

public class LoadSceneOnClick : MonoBehaviour
{

	public string sceneName;

	void OnClick ()
	{
		Constants.TransitionScene (sceneName);
	}
}
