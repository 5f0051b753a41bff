/*
 * Moves a bucket on a rope between its starting anchored position and a fixed lower point,
 * shortening the rope by the distance covered.
 */
using UnityEngine;

using Match3;

public class UIRockLogic : MonoBehaviour {

  public RectTransform rope;
  public RectTransform bucket;
  public RectTransform ropeBucket;

  public GameObject ground;

  Vector2 start;
  Vector2 end;

  Vector2 sizeRope;

	void Awake()
  {
    start = bucket.anchoredPosition;
    end = start;
    end.y = -353;

    sizeRope = ropeBucket.sizeDelta;
  }

  void Start()
  {
    if(ground)
    {
      ground.SetActive(false);
    }
  }

  public void SetHeaght(float value)
  {
    // Vector2.Lerp clamps value to 0..1. Example: a rope 400 high with the bucket 150 below start
    // becomes 250.
    bucket.anchoredPosition = Vector2.Lerp(start, end, value);

    var size = ropeBucket.sizeDelta;
    size.y = sizeRope.y - Vector2.Distance(bucket.anchoredPosition, start);
    ropeBucket.sizeDelta = size;
  }

}
