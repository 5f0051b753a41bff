/*
 * Builds one UIRequirement item under this transform for each requirement of the current level,
 * keeping completed items so they show their tick.
 */
using UnityEngine;
using UnityEngine.UI;
using Fx;

public class UIRequirementBar : MonoBehaviour
{
  public UIRequirement ReqItemPrefab;

  void Start()
  {
    Level level = Level.current;
    if (level == null)
    {
      Debug.LogError("UIRequirementBar.Start() - level == null");
      return;
    }
    foreach (Requirement req in level.requirements)
    {
      // The score requirement is listed only when it is the level's sole requirement.
      if (req.statName == "t_score" && level.requirements.Count > 1) continue;
      AddRequirementItem(req, ReqItemPrefab);
    }
  }

  UIRequirement AddRequirementItem(Requirement req, UIRequirement Prefab)
  {
    UIRequirement reqItem = Instantiate(Prefab);
    reqItem.transform.SetParent(transform, false);

    reqItem.Init(req, false);

    return reqItem;
  }
}
