/*
 * Builds the objects that outlive scene loads: the camera, the game controller with its Assets
 * store of icons and prefabs, the loading panel, the sound player, the migrated-reward panel and
 * the orientation controller. Each object except the camera comes from the local root helper,
 * which also hands it to DontDestroyOnLoad. Each of these is filled in before its SetActive(true)
 * call.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The objects that live across scenes: the game controller with the icons, the loading panel,
/// the sounds, the reward carried to the map, the orientation watcher and the camera.
/// </summary>
public static partial class Host
{
    static partial void BuildPersistent()
    {
        // Built inactive so that Awake runs once the fields are set.
        GameObject root(string name, params Type[] components)
        {
            var go = Root(name, components);
            UnityEngine.Object.DontDestroyOnLoad(go);
            return go;
        }

        Add("Main Camera", null, typeof(Camera));
        UnityEngine.Object.DontDestroyOnLoad(Camera.main);

        var gc = root("GameController", typeof(GameController), typeof(Assets));
        var assets = gc.GetComponent<Assets>();
        // The names are each RewardType name plus _icon, ten task icons, t_jewel0 to t_jewel6 and
        // BugIcon0 to BugIcon4. Assets indexes its items by name on the first lookup and never
        // sees later additions, so all of them go in before the controller is switched on.
        var icons = Enum.GetNames(typeof(RewardType)).Select(n => n + "_icon")
            .Concat(new[] { "t_score", "t_steps", "t_bag", "t_downElem", "t_special", "TotemIcon", "PyramidIcon", "RockIcon", "SfinksIcon", "WellIcon" })
            .Concat(Enumerable.Range(0, 7).Select(i => "t_jewel" + i))
            .Concat(Enumerable.Range(0, 5).Select(i => "BugIcon" + i));
        foreach (var icon in icons) assets.items.Add(new Sprite(icon));
        assets.items.Add(Engine.CreatePrefab("NewLevelFx", typeof(RectTransform)));
        var bugs = Engine.CreatePrefab("BugTaskIcons", typeof(RectTransform));
        for (int i = 0; i < 5; i++) Add<Image>("bug" + i, bugs.transform);
        assets.items.Add(bugs);
        gc.SetActive(true);

        var loading = root("UILoadingPanel", typeof(RectTransform), typeof(UILoadingPanel));
        var panel = Add("panel", loading.transform, typeof(RectTransform));
        // The parts must exist before the bar, since Find("progress") needs that child; the bar is
        // placed under it.
        foreach (var part in new[] { "right", "hint", "progress", "left" }) Add(part, panel.transform, typeof(RectTransform));
        var ui = loading.GetComponent<UILoadingPanel>();
        SetField(ui, "panel", panel);
        SetField(ui, "progressBar", Add<Slider>("bar", panel.transform.Find("progress")));
        ui.OnStartLoadScene = new UnityEvent();
        loading.SetActive(true);

        var sounds = root("Sounds", typeof(Sounds)).GetComponent<Sounds>();
        sounds.sfx = Add<AudioSource>("sfx", sounds.transform);
        sounds.music = Add<AudioSource>("music", sounds.transform);
        sounds.music.clip = new AudioClip("music");
        // These are the clip names Sounds can play by name; level_complete and level_fail are the
        // ones EndGameSound asks for.
        foreach (var clip in new[] { "bonus_select_key_popup", "button_draw", "common_click", "get_star", "indiaman_step", "level_complete", "level_fail",
            "pre_start_panel_flap", "pyramid_part", "rope_squeak", "spill_field", "step_inc", "take_prize", "totem_step", "wofclick" })
            sounds.clips.Add(new AudioClip(clip));
        sounds.gameObject.SetActive(true);

        var reward = root("UIMigrateRewardPanel", typeof(RectTransform), typeof(UIMigrateRewardPanel));
        reward.GetComponent<UIMigrateRewardPanel>().rewardText = AddText("count", Add("reward", reward.transform, typeof(RectTransform)).transform);
        reward.SetActive(true);

        root("ScreenOrientationsController", typeof(ScreenOrientationsController)).SetActive(true);
    }
}
