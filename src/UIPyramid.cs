/*
 * Keeps a stack of child images, all hidden at Awake. Init reveals those already used, ShowNext
 * flies the next hidden one to a point with a new sprite, and ShowLast flies the last child.
 */
using UnityEngine;
using UnityEngine.UI;

using Fx;

public class UIPyramid : MonoBehaviour {

  [SerializeField]
  Transform container;

  void Awake()
  {
    if (container == null)
    {
      container = transform;
    }
    foreach (Transform child in container)
    {
      child.gameObject.SetActive(false);
    }
  } 

	public void Init(int count, float coef = 1)
  {
    // Example: 10 children, coef 1 and count 3 give diff 7, so children 0 to 6 show.
    int all = (int)(container.childCount * coef);
    int diff = all - count;
    for(int i = 0; i < container.childCount; i++)
    {
      container.GetChild(i).gameObject.SetActive(i < diff);
    }
  }

  public void ShowNext(Vector3 pos, Sprite sprite)
  {
    foreach (Transform child in container)
    {
      if (child.gameObject.activeSelf == false)
      {
        child.GetComponent<Image>().sprite = sprite;
        FxManager.PartFlyTo(child.gameObject, pos);
        break;
      }
    }
  }

  public void ShowLast(Vector3 pos)
  {
    var child = container.GetChild(container.childCount - 1);
    FxManager.PartFlyTo(child.gameObject, pos);
  }
}
