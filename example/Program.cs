// The start: loads the "Menu" scene and plays the player's typed commands through the engine
// stand-in, one a line, until the input ends or the game quits.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Fills the scene table with the Menu and Main builders, so it has to run before any scene
        // is loaded by name.
        Scenes.Register();
        EngineHost.LoadScene("Menu");
        // Runs one frame of 1/60 s before any input is read, so the first command meets the Menu
        // scene after one frame has run.
        EngineHost.RunFrame(1f / 60f);
        string line;
        // QuitRequested is checked before ReadLine, so no further line is read once the game has
        // asked to quit; a null from ReadLine means the input has ended.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Blank lines, and lines whose first non-space character is '#', are skipped as
            // comments.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            // A failing command prints "error: " and its message, and the loop goes on with the
            // next line instead of stopping.
            try { Console.Write(Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    // Runs one command and gives what it prints; every command but wait and show runs one frame after it.
    public static string Run(string command)
    {
        // Runs of spaces count as one separator, so "click   btnExit" still gives the two words
        // "click" and "btnExit".
        var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string Word(int i) => words.Length > i ? words[i] : throw new ArgumentException("usage: see the README");
        // The invariant culture makes "0.5" parse as one half on every system, whatever the local
        // decimal separator.
        float Number(int i) => float.Parse(Word(i), CultureInfo.InvariantCulture);
        // A name of one or more words: from the second word on, leaving the last `values` words.
        string Name(int values = 0) => words.Length > 1 + values ? string.Join(" ", words[1..^values]) : Word(words.Length);
        // Show and inspect return their text and wait returns early; these three return before the
        // frame at the end of the switch.
        switch (words[0])
        {
            case "show": return Show();
            case "inspect": return Inspect(Find(Name()));
            case "wait":
                EngineHost.Run(Number(1));
                return "";
            case "click":
                var button = Find(Name()).GetComponent<Button>();
                // A missing Button and a non-interactable one are both rejected, so a click never
                // reaches a disabled button's listeners.
                if (button == null || !button.interactable) throw new ArgumentException(Name() + " is not a button that can be clicked");
                button.onClick.Invoke();
                break;
            // The object name is exactly one word, and every word after it is joined back into the
            // value, so a value may contain spaces but the name may not.
            case "set": Set(Find(Word(1)), string.Join(" ", words.Skip(2))); break;
            case "key": Input.Press(Word(1)); break;
            case "hold": Input.Hold(Word(1)); break;
            case "release": Input.Release(Word(1)); break;
            // Name(1) drops the last word: "axis Mouse X 0.3" gives the axis name "Mouse X" and
            // the number 0.3 from the last word.
            case "axis": Input.SetAxis(Name(1), Number(words.Length - 1)); break;
            case "scroll": Input.SetScroll(Number(1)); break;
            case "pointer": Pointer(Word(1), Find(Word(2)), new Vector2(Number(3), Number(4))); break;
            case "enter": EngineHost.Trigger(Find(Word(1)), Find(Word(2)), true); break;
            case "exit": EngineHost.Trigger(Find(Word(1)), Find(Word(2)), false); break;
            case "hit": EngineHost.Collide(Find(Word(1)), Find(Word(2))); break;
            default: throw new ArgumentException("unknown command: " + words[0]);
        }
        EngineHost.RunFrame(1f / 60f);
        return "";
    }

    // NAME is an object's name, NAME#n the n-th active object of that name in scene order (from 1).
    public static GameObject Find(string name)
    {
        var parts = name.Split('#');
        // "coin#3" gives parts "coin" and "3", so n is 3 and Skip(2) yields the third match; with
        // no '#', n is 1 and the first match is taken.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        // Inactive objects are filtered out before the count, so the numbering only covers objects
        // that are currently active in the hierarchy.
        var found = EngineHost.SceneObjects.Where(go => go.name == parts[0] && go.activeInHierarchy).Skip(n - 1).FirstOrDefault();
        return found ?? throw new ArgumentException("no active object " + name);
    }

    static void Set(GameObject go, string value)
    {
        // The first matching component wins, in the order Toggle, Slider, Dropdown, InputField;
        // bool.Parse accepts "true" and "false" in any letter case.
        if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
        else if (go.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (go.GetComponent<InputField>() is InputField field)
        {
            field.text = value;
            // Setting text does not raise onEndEdit, so it is invoked here with the same value, so
            // that listeners run just as they would after typing.
            field.onEndEdit.Invoke(value);
        }
        else throw new ArgumentException(go.name + " is no toggle, slider, dropdown or input field");
    }

    static void Pointer(string phase, GameObject go, Vector2 position)
    {
        var data = new PointerEventData(EventSystem.current) { position = position };
        // Only components on this object receive the event, never its parents; a phase other than
        // down, drag or up calls nothing.
        foreach (var c in go.GetComponents<IEventSystemHandler>())
        {
            if (phase == "down" && c is IPointerDownHandler down) down.OnPointerDown(data);
            else if (phase == "drag" && c is IDragHandler drag) drag.OnDrag(data);
            else if (phase == "up" && c is IPointerUpHandler up) up.OnPointerUp(data);
        }
    }

    static string Show()
    {
        // In the Menu scene the header names the current menu panel, and in any other scene it
        // names the scene.
        var text = SceneManager.GetActiveScene().name == "Menu" ? "panel " + MenuManager.CurrentPanel + "\n" : "scene " + SceneManager.GetActiveScene().name + "\n";
        foreach (var go in EngineHost.SceneObjects.Where(go => go.activeInHierarchy))
            foreach (var label in go.GetComponents<Text>())
                text += go.name + ": \"" + label.text + "\" " + label.color + "\n";
        return text;
    }

    static string Inspect(GameObject go)
    {
        var path = go.name;
        // Parent names are prepended walking up the hierarchy, giving e.g.
        // "Canvas/StartPanel/btnSettings".
        for (var t = go.transform.parent; t != null; t = t.parent) path = t.gameObject.name + "/" + path;
        var text = path + " at " + go.transform.position + "\n";
        foreach (var c in go.GetComponents<Component>())
        {
            text += "  " + c.GetType().Name + "\n";
            // Only public instance fields are listed; properties and non-public fields do not
            // appear.
            foreach (var field in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                text += "    " + field.Name + " = " + field.GetValue(c) + "\n";
        }
        return text;
    }
}
