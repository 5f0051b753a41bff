/*
 * Displays one level requirement as an icon plus a counter that updates and plays a "Jump"
 * animation on each change. Init binds to the Requirement's OnChange and OnComplete events, which
 * OnDestroy unbinds. Completion either destroys the item or swaps the counter for a tick. A
 * "t_bag" requirement gets a row of bug icons built from the selected level's bug types instead of
 * a single sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIRequirement : MonoBehaviour
{
    public GameObject PrefabFx;
    public bool isResidue;
    
    public Requirement requirement;
    [SerializeField]
    private Text label;
    [SerializeField]
    private Image icon;
    private bool destroyOnComplete;

    public GameObject tick;

    Animator animator;

    public void Init(Requirement req, bool destroyOnComplete)
    {
        this.requirement = req;
        if (icon)
        {
            var asset = GameController.inst.GetComponent<Assets>();
            if(req != null && req.statName == "t_bag")
            {
                AddBugIcons(this.icon);
            }
            else if(req != null)
            {
                icon.sprite = asset.GetSprite(req.statName);
            }
        }
        this.destroyOnComplete = destroyOnComplete;
        if (this.requirement != null)
        {
            this.requirement.OnChange += OnChangeStat;
            this.requirement.OnComplete += OnComplete;
        }
        if (this.tick != null) tick.SetActive(false);
        if (this.label == null)
            this.label = GetComponent<Text>();
        // The animator is fetched only after this refresh, so the label's first fill on a first
        // Init plays no animation.
        Refresh();

        animator = GetComponent<Animator>();

        // A requirement that is already complete gets its completion handling right away.
        if (this.requirement != null && this.requirement.isComplete)
            OnComplete(this.requirement);
    }

    void OnDestroy()
    {
        if (this.requirement != null)
        {
            this.requirement.OnChange -= OnChangeStat;
            this.requirement.OnComplete -= OnComplete;
        }
    }

    void OnChangeStat(Requirement req)
    {
        if (this.label != null && req != null)
        {
            if(isResidue)
            {
                // Residue mode shows what is left; otherwise progress reads val / needVal, e.g. 3
                // and 10 give "3 / 10".
                this.label.text = string.Format("{0}", req.leftVal);
            }
            else
            {
                this.label.text = string.Format("{0} / {1}", req.val, req.needVal);
            }
        }
        if (animator != null)
        {
            animator.Play("Jump");
        }
    }

    void OnComplete(Requirement req)
    {
        if (this.destroyOnComplete)
        {
            Destroy(this.gameObject);
        }
        else
        {
            if (this.tick != null)
            {
                this.label.gameObject.SetActive(false);
                tick.SetActive(true);
            }
        }
    }

    public void Refresh()
    {
        this.OnChangeStat(this.requirement);
    }

    public static void AddBugIcons(Image icon)
    {
        var asset = GameController.inst.GetComponent<Assets>();
        // The original image is hidden and the prefab's children act as icons in its place.
        icon.enabled = false;
        var root = Instantiate<GameObject>(asset.GetPrefab("BugTaskIcons"));
        root.transform.SetParent(icon.transform, false);

        var allBugs = new List<int>();
        if(string.IsNullOrEmpty(LevelManager.inst.selectLevelData.bugs.types) == false)
        {
            // Types come as a ';'-separated number list, and a non-numeric entry makes int.Parse
            // throw. Example: "3;1" sorts to 1, 3, so child 0 shows BugIcon1, child 1 shows
            // BugIcon3 and the rest hide.
            var bugTypes = LevelManager.inst.selectLevelData.bugs.types.Split(';');
            foreach(var t in bugTypes)
            {
                allBugs.Add(int.Parse(t));
            }
            allBugs.Sort();
        }

        for (int i = 0; i < root.transform.childCount; i++)
        {
            var child = root.transform.GetChild(i);
            child.gameObject.SetActive(i < allBugs.Count);
            if(child.gameObject.activeSelf)
            {
                var img = child.GetComponent<Image>();
                if(img)
                {
                    img.sprite = asset.GetSprite("BugIcon" + allBugs[i]);
                }
            }
        }
    }
}
