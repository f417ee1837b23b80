/*
 * Waits one frame after Awake, then has Zentrale run newSceneLoaded(false) on itself.
 */
using UnityEngine;
using System.Collections;

public class sceneLoaded : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		StartCoroutine (start ());
	}
	
	IEnumerator start(){
		yield return 0;
		Zentrale.getInstance().StartCoroutine(Zentrale.getInstance().newSceneLoaded(false));
	}
}
