/*
 * Fills a container with UITaskItem entries for level goals. Inside a running level, it lists
 * Level.current requirements with unfinished ones first and marks the finished ones done.
 * Otherwise, it previews the selected level's requirement data, skipping steps. Items are rebuilt
 * on Start and on each later enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITaskBar : MonoBehaviour
{

    [SerializeField]
    private UITaskItem TaskPrefab;
    [SerializeField]
    private Transform container;
    private Assets assets;
    private bool isStart;

    private void Awake()
    {
        // Falls back to this object's own transform as the container.
        if (container == null)
            container = transform;

        assets = GameController.inst.GetComponent<Assets>();
    }

    void Start()
    {
        isStart = true;
        Init();
    }

    private void OnEnable()
    {
        // The first OnEnable runs before Start; isStart leaves the initial build to Start.
        if (isStart)
            Init();
    }

    private void Init()
    {
        ClearContainer();
        Level lvl = Level.current;
        if (lvl != null)
        {
            List<Requirement> list = new List<Requirement>();
            foreach (var req in lvl.requirements)
            {
                // Unfinished goals go to the front and finished ones to the back: A done, B, C
                // gives C, B, A.
                if (req.isComplete)
                {
                    list.Add(req);
                }
                else
                {
                    list.Insert(0, req);
                }
            }

            foreach (Requirement req in list)
            {
                // The score goal is listed only when it is the level's sole requirement.
                if (req.statName == "t_score" && lvl.requirements.Count > 1)
                    continue;
                AddItem(req.statName, (int)req.needVal, req.isComplete);
            }
        }
        else
        {
            container.GetComponent<GridLayoutGroup>().enabled = true;
            LevelManager.LevelData levelData = LevelManager.inst.selectLevelData;
            foreach (var elementData in levelData.requirements)
            {
                if (elementData.stat == "t_steps")
                    continue;
                // In preview, stars are skipped when there are more than two requirements.
                if (elementData.stat == "t_stars" && levelData.requirements.Count > 2)
                    continue;
                AddItem(elementData.stat, elementData.need, false);
            }
        }
    }

    /// <summary>
    /// Waits a frame so the grid has placed items; with exactly three, it disables the grid and
    /// shifts the third item 65 units right.
    /// </summary>
    IEnumerator ShiftThirdItemAfterLayout()
    {
        yield return new WaitForEndOfFrame();
        if (container.childCount == 3)
        {
            container.GetComponent<GridLayoutGroup>().enabled = false;
            (container.GetChild(2) as RectTransform).anchoredPosition += (Vector2.right * 65);
        }
    }


    private UITaskItem AddItem(string statName, int need, bool isDone)
    {
        UITaskItem task = Instantiate(TaskPrefab);
        task.transform.SetParent(container, false);
        // The icon sprite is looked up by stat name.
        task.icon.sprite = assets.GetSprite(statName);
        task.Init(statName, need, isDone);
        if (statName == "t_bag")
            UIRequirement.AddBugIcons(task.icon);
        return task;
    }

    private void ClearContainer()
    {
        for (int i = 0; i < container.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during this
            // loop.
            Destroy(container.GetChild(i).gameObject);
        }
    }

}
