/*
 * Each frame moves this rect halfway toward the target's anchored position times parallax, after
 * copying the target's scale once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParallax : MonoBehaviour 
{
	public RectTransform target;
	
	RectTransform thisTransform;
	
	public float parallax = 0.5f;

	void Awake()
	{
		thisTransform = transform as RectTransform;
		thisTransform.localScale = target.localScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
		thisTransform.anchoredPosition = (thisTransform.anchoredPosition + target.anchoredPosition * parallax) * 0.5f;
	}
}
