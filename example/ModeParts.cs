/*
 * Builds the game screen's mode parts and boosters and adds more jewel prefabs to the spawner.
 * BuildModeParts must run after the Spawner root is active, because it reads Spawner.inst and
 * edits the Jewel9 and Jewel10 prefabs already in its list. A local part helper makes a UI object
 * with its scripts and a number of numbered Image children, and a local jewel helper makes a Jewel
 * prefab with numbered sprites and adds it to the spawner. DropBooster plays a drag from the first
 * booster of a type onto a cell and reports whether the drop worked.
 */
using System;
using Match3;
using UnityEngine;
using UnityEngine.UI;
using Index = Match3.Index;

/// <summary>
/// The level modes' screen parts, the boosters, and the jewels the modes swap in.
/// </summary>
public static partial class Host
{
    static partial void BuildModeParts(Transform gameCanvas)
    {
        var root = Add("ModeParts", gameCanvas, typeof(RectTransform)).transform;
        // The helper returns the new object's transform, with count Images named name0, name1 and
        // so on.
        Transform part(string name, Transform parent, int count, params Type[] components)
        {
            var go = Add(name, parent, typeof(RectTransform));
            foreach (var t in components) go.AddComponent(t);
            for (int i = 0; i < count; i++) Add<Image>(name + i, go.transform);
            return go.transform;
        }
        part("Pyramid", root, 6, typeof(UIPyramid));
        // Find looks only at direct children of root by name, so the container is the Sfinks
        // object itself.
        part("Sfinks", root, 4, typeof(UISfinksLogic)).GetComponent<UISfinksLogic>().container = root.Find("Sfinks");

        var rock = part("Rock", root, 0, typeof(UIRockLogic)).GetComponent<UIRockLogic>();
        rock.rope = (RectTransform)Add<Image>("rope", rock.transform).transform;
        rock.bucket = (RectTransform)Add<Image>("bucket", rock.transform).transform;
        rock.ropeBucket = (RectTransform)Add<Image>("ropeBucket", rock.transform).transform;
        rock.ropeBucket.sizeDelta = new Vector2(8, 353);
        rock.ground = Add<Image>("ground", rock.transform).gameObject;

        var totem = part("Totem", root, 0, typeof(UITotemLogic)).GetComponent<UITotemLogic>();
        totem.totems = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            // Each totem is a bare part with no scripts. It holds eyes and a key that starts
            // hidden.
            totem.totems[i] = part("totem" + i, totem.transform, 0);
            Add<Image>("eyes", totem.totems[i]);
            Add<Image>("key", totem.totems[i]).gameObject.SetActive(false);
        }
        var india = part("IndiaMan", root, 0, typeof(UIIndiaManLogic)).GetComponent<UIIndiaManLogic>();
        india.handPoint = Add("handPoint", india.transform, typeof(RectTransform)).transform;

        // The boosters hang from the game canvas directly, beside ModeParts rather than inside it.
        var boosters = Add("Boosters", gameCanvas, typeof(RectTransform)).transform;
        // Boer, Claw and Broom match the tool prefabs BuildGame creates. Bailer and Mix get a null
        // toolName.
        foreach (var (type, tool) in new[] { (ItemManager.ItemType.Boer, "Boer"), (ItemManager.ItemType.Del, "Claw"),
            (ItemManager.ItemType.Broom, "Broom"), (ItemManager.ItemType.Bailer, null), (ItemManager.ItemType.Mix, null) })
        {
            var booster = part(type.ToString(), boosters, 0, typeof(UIBonusDragAndDrop)).GetComponent<UIBonusDragAndDrop>();
            booster.itemType = type;
            booster.toolName = tool;
        }

        // The mode elements the logics swap in for "Jewel7", and the garbage's bricks.
        var spawner = Spawner.inst.assets;
        // The sprites sit under a "gr" child, as on the jewels from BuildGame.
        GameObject jewel(string name, int graphics, params Type[] components)
        {
            var prefab = Engine.CreatePrefab(name, typeof(Jewel));
            var gr = Add("gr", prefab.transform);
            for (int i = 0; i < graphics; i++)
                Add(name + i, gr.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = new Sprite(name + i);
            foreach (var t in components) prefab.AddComponent(t);
            spawner.items.Add(prefab);
            return prefab;
        }
        // the pyramid's graphics: three parts, the top, and a shadow no part shows
        jewel("PyramidPart", 5, typeof(PyramidPart));
        jewel("JewelSfinks", 4, typeof(SfinksPart));
        jewel("JewelRock", 1);
        jewel("JewelKey", 1);
        jewel("Jewel11", 1);
        // These prefabs come from BuildGame's jewel loop. HP is t - 8, so Jewel9 gets one stage
        // and Jewel10 gets two, named stage0 and stage1.
        for (int t = 9; t <= 10; t++)
        {
            var brick = spawner.GetPrefab("Jewel" + t).AddComponent<HPTile>();
            brick.hpMax = t - 8;
            brick.parts = Add("hp", brick.transform).transform;
            for (int i = 0; i < brick.hpMax; i++) Add("stage" + i, brick.parts, typeof(SpriteRenderer));
        }
    }

    /// <summary>
    /// The player's drag of a booster from the game screen onto a cell; false when it did nothing.
    /// </summary>
    public static bool DropBooster(ItemManager.ItemType type, Index cell)
    {
        // Only the first booster found with this type is used. With none, the method returns false
        // without dragging anything.
        var booster = Array.Find(UnityEngine.Object.FindObjectsOfType<UIBonusDragAndDrop>(), b => b.itemType == type);
        if (!booster) return false;
        booster.OnBeginDrag();
        return booster.OnDrop(cell);
    }
}
