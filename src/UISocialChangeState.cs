using UnityEngine;

public class UISocialChangeState : MonoBehaviour {

	public GameObject LoggedState;
	public GameObject SignState;
	// Use this for initialization
	void Start () {
		
	}

	// Update is called once per frame
	void LateUpdate () {

		// Both states are checked every frame, so a login or logout made anywhere shows up at
		// once.
		LoggedState.SetActive(SocialManager.inst.IsLoggedIn);
		SignState.SetActive(!SocialManager.inst.IsLoggedIn);
	}
}
