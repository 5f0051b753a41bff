using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's hands on any screen: "click NAME", "toggle NAME", "type NAME TEXT", "wait SECONDS",
/// "rotate" (the device turns), "offline" / "online" (the connection comes and goes).
/// </summary>
public static partial class Host
{
    // What a finger can reach: with a modal panel in front only its controls, and nothing under a shown lock.
    static T Touchable<T>(string name) where T : Selectable
    {
        var front = PanelManager.front;
        return (front ? front.GetComponentsInChildren<T>() : Object.FindObjectsOfType<T>())
            .FirstOrDefault(c => c.name == name && c.IsActive() && !c.GetComponentInChildren<UILockBtn>());
    }

    static bool Loading
    {
        get { return UILoadingPanel.inst.transform.Find("panel").gameObject.activeSelf; }
    }

    /// <summary>
    /// Acts on the line if it is one of the commands above, lets a second pass (and a scene load
    /// end), then prints the status; false for any other line.
    /// </summary>
    public static bool Command(string line, TextWriter o)
    {
        var words = line.Split(' ', 3, System.StringSplitOptions.RemoveEmptyEntries);
        string name = line.Contains(' ') ? line.Substring(line.IndexOf(' ') + 1).Trim() : "", note = "";
        float wait = 1;
        switch (words.Length > 0 ? words[0] : "")
        {
            case "click":
                var button = Touchable<Button>(name);
                // a control that takes no tap (Click, EndEdit: false) is as out of reach
                if (!button || !button.Click()) note = " (no such button in reach)";
                break;
            case "toggle":
                var toggle = Touchable<Toggle>(name);
                if (!toggle || !toggle.Click()) note = " (no such toggle in reach)";
                break;
            case "type":
                var field = words.Length == 3 ? Touchable<InputField>(words[1]) : null;
                if (!field || !field.EndEdit(words[2])) note = " (no such field in reach)";
                break;
            case "wait":
                if (!float.TryParse(name, out wait)) note = " (not a number of seconds)";
                break;
            case "rotate":
                Screen.SetResolution(Screen.height, Screen.width, Screen.fullScreen);
                break;
            case "offline":
            case "online":
                SweetHouseServer.inst.offline = words[0] == "offline";
                break;
            default:
                return false;
        }
        Engine.Run(wait);
        Engine.RunUntil(() => !Loading, 10);
        if (words[0] == "rotate")
        {
            var main = Object.FindObjectOfType<UIMapMainPanel>();
            var layout = main ? main.transform.Cast<Transform>().FirstOrDefault(t => t.gameObject.activeSelf) : null;
            note = string.Format(" ({0}x{1}{2})", Screen.width, Screen.height, layout ? ", main panel " + layout.name : "");
        }
        Status(line + note + (Application.isQuitRequested ? " (the game quits)" : ""), o);
        return true;
    }

    /// <summary>
    /// The coins, the lives with the lives timer, and the panel in front with its texts, goals and toggles.
    /// </summary>
    public static void Status(string line, TextWriter o)
    {
        var front = PanelManager.front;
        var timer = Object.FindObjectOfType<UIGotLifeTime>();
        o.WriteLine("{0}: coins {1}, lives {2}{3}{4}", line, GameSave.inst.numPrem, GameSave.inst.numLife,
            timer ? " (" + timer.GetComponent<Text>().text + ")" : "", front ? ", " + Describe(front) : "");
    }

    public static string Describe(Component panel)
    {
        string label(Text t)
        {
            var goal = t.transform.parent.GetComponent<UITaskItem>();
            return goal ? " [goal " + goal.icon.sprite.name + " " + t.text + "]" : " [" + t.text + "]";
        }
        return panel.name + string.Concat(panel.GetComponentsInChildren<Text>().Select(label))
            + string.Concat(panel.GetComponentsInChildren<Toggle>().Where(t => !t.group).Select(t => " " + t.name + (t.isOn ? " on" : " off")));
    }
}
