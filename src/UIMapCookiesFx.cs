/*
 * Assigns the map's decorative child images to level buttons and throws them off when a level
 * opens. Start walks the buttons in child order and gives each one every unclaimed image with a
 * lower world y. Each group is keyed by its button's indexLevel minus one, and groups keyed below
 * the saved current level are hidden. MapUI's new-level event makes OnNewLevel animate that
 * level's group.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Fx;

public class UIMapCookiesFx : MonoBehaviour 
{
	private class LevelCooki
	{
		public Transform levelBtn;
		public List<GameObject> cookies;
	}

	public Transform levels;
	public Transform CoociPrefabPS;
	public float chancePS = 0.5f;
	private Dictionary<int, LevelCooki> dicLevels = new Dictionary<int, LevelCooki>();
	
	// Use this for initialization
	void Start () 
	{
		MapUI.current.OnNewLevelTriger += OnNewLevel;
		
		Image[] images = GetComponentsInChildren<Image>();
		
		for(int i = 0; i < levels.childCount; i++)
		{
			List<GameObject> los = new List<GameObject>();
			Transform item = levels.GetChild(i);
			
			for(int j = 0; j < images.Length; j++)
			{
				if(images[j] == null) continue;
				
				Transform tr = images[j].transform;
				if(tr.position.y < item.position.y)
				{
					// Nulling the slot keeps an image from joining a later button's group.
					images[j] = null;
					los.Add(tr.gameObject);
				}
			}
			
			if(los.Count > 0)
			{
				// Sorting by y puts the lowest image first, so it gets the shortest delay.
				los.Sort((GameObject tr1, GameObject tr2) =>
				{
					return tr1.transform.position.y.CompareTo(tr2.transform.position.y);
				});
				
				LevelCooki lc = new LevelCooki()
				{
					cookies = los,
					levelBtn = item,
				};
				
				dicLevels.Add(item.GetComponent<UIMapLevel>().indexLevel - 1, lc);
			}
		}
		
		int curLevel = GameSave.inst.currentLevel;
	
		foreach(var lc in dicLevels)
		{
			if(lc.Key < curLevel)
			{
				foreach(GameObject go in lc.Value.cookies)
				{
					go.SetActive(false);
				}
			}
		}
	}
	
	void ShowFx(GameObject go, float delay, float dir)
	{

		float time = 1f;
		go.SetActive(true);
		
		if(CoociPrefabPS != null)
		{
			// Random.value lies in 0..1, so a chancePS of 0.5 spawns particles for about half the
			// images.
			if(chancePS > Random.value)
			{
				
				Transform trPs = Instantiate(CoociPrefabPS);
				trPs.GetComponent<ParticleSystem>().startDelay = delay;
				trPs.SetParent(go.transform, false);
			}
		}
		
		EffectProc ef = FxManager.GetEffectProc(go);
		ef.AddEffect(new Effect(go, delay));
		// Example: dir -1 with randoms 0.5 and 0.75 gives a velocity of (-3.5, 5.25).
		ef.AddEffect(new UIGravityFx(go,time) 
		             {
			velocity = new Vector2(dir * Random.Range(0.2f, 1f), Random.Range(0.5f, 1f)) * 7,
			gravity = Vector2.down * 9,
			isNext = true
		});
		ef.AddEffect(new FxRotateTo(go,time) 
		             {
			to = Vector3.forward * Random.Range(-360f, 360f),
			isNext = true
		});
		ef.AddEffect(new UIImageFadeFx(go,time)
		             {
			alphaMin = 0,
			alphaMax = 1f,
			isNext = true,
			transitionFunction = Transitions.easeIn
		});

	}
	
	public void OnNewLevel(int level)
	{
		LevelCooki lc;
		// Keys are stored minus one, so this finds the button whose indexLevel equals the event's
		// level.
		if(dicLevels.TryGetValue(level - 1, out lc))
		{
			float delay =0;
			foreach(GameObject go in lc.cookies)
			{
				// Images left of the button fly left and the others fly right, each starting 0.05
				// s after the previous one.
				float dir = lc.levelBtn.position.x > go.transform.position.x ? -1 : 1;
				ShowFx(go, delay, dir);
				delay += 0.05f;
			}
		}
	}
}
