// Does the Unity player's part: builds the scene, runs the player loop in real time and takes README.md's commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        var roots = IRwinScene.Build();
        new Thread(() =>
        {
            while (true)
            {
                lock (roots)
                {
                    Player.RunFrame(0.02f);
                }
                Thread.Sleep(20);
            }
        }) { IsBackground = true }.Start();

        string command;
        while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
        {
            var words = command.Trim().Split(' ', 3);
            lock (roots)
            {
                try
                {
                    Run(words, roots, words.Length > 1 ? GameObject.Find(words[1]) : null);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }
        lock (roots)
        {
            Player.Quit();
        }
    }

    static void Run(string[] words, GameObject[] roots, GameObject go)
    {
        switch (words[0])
        {
            case "click":
                var toggle = go.GetComponent<Toggle>();
                var button = go.GetComponent<Button>();
                if (toggle != null)
                {
                    toggle.isOn = !toggle.isOn;
                }
                else if (button.interactable && button.enabled)
                {
                    button.onClick.Invoke();
                }
                break;
            case "type":
                go.GetComponent<InputField>().text = words.Length > 2 ? words[2] : "";
                break;
            case "resize":
                Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
                break;
            case "show":
                Array.ForEach(roots, root => Show(root, ""));
                Console.WriteLine("window: " + Screen.width + " x " + Screen.height);
                break;
            default:
                throw new ArgumentException("commands: click NAME, type NAME TEXT, resize W H, show, quit");
        }
    }

    static void Show(GameObject go, string indent)
    {
        if (!go.activeSelf)
        {
            return;
        }
        var text = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<Toggle>();
        var audio = go.GetComponent<AudioSource>();
        var position = go.transform.localPosition;
        Console.WriteLine(indent + go.name
            + (text != null && text.enabled ? " \"" + text.text + "\"" + (text.color.Equals(Color.white) ? "" : " " + text.color) : "")
            + (image == null ? "" : image.fillAmount < 1 ? " fill " + image.fillAmount : image.sprite != null ? " " + image.sprite.name : "")
            + (button != null && !(button.interactable && button.enabled) ? " (disabled)" : "")
            + (toggle == null ? "" : toggle.isOn ? " [x]" : " [ ]")
            + (audio != null && audio.enabled ? " (alarm sound on)" : "")
            + (position.x != 0 || position.y != 0 ? " at " + position.x + "," + position.y : ""));
        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, indent + "  ");
        }
    }
}

public static class IRwinScene
{
    public static readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

    public static GameObject[] Build()
    {
        var scripts = Add("Scripts", null);
        Add("MessageListener", scripts).AddComponent<NortadexMessageListener>();
        var monitor = Add("IrwinMonitor", scripts).AddComponent<NortadexIrwinMonitor>();
        monitor.gameObject.AddComponent<AudioSource>();
        monitor.redColor = new Color(1, 0, 0);
        monitor.blackColor = new Color(0, 0, 0);
        monitor.UI_Settings_Red = new Sprite { name = "settings red" };
        monitor.UI_Settings_Normal = new Sprite { name = "settings" };
        Add("ScreenMonitor", scripts).AddComponent<NortadexScreenMonitor>();
        Add("SerialController", scripts).AddComponent<NortadexSerialController>();
        Add("AlwaysOnTop", scripts).AddComponent<NortadexAlwaysOnTop>();
        Add("InTheHandBTCom", scripts).AddComponent<NortadexInTheHandBTCom>();

        var canvas = Add("Canvas", null);
        var buttonCanvas = Add("buttonCanvas", canvas);
        var devices = Add("IRwinDevices", buttonCanvas);
        devices.AddComponent<NortadexIRwinDevices>();
        for (var i = 0; i < 3; i++)
        {
            AddButton<NortadexButton>("Device" + i, devices, "connectToIRwin").buttonNr = i;
        }
        foreach (var button in ("Scan:startScan Mute:muteIRwinAlarm Unmute:unMuteIRwinAlarm Confirm:confirmAlarm " +
            "Log:startStopLoggingData OpenLog:openLogFileLocation Mini:goToMiniWindow Large:goToLargeWindow").Split(' '))
        {
            AddButton<NortadexButton>(button.Split(':')[0], buttonCanvas, button.Split(':')[1]);
        }
        var log = named["Log"].GetComponent<NortadexButton>();
        log.startLog = log.GetComponent<Image>().sprite = new Sprite { name = "start logging" };
        log.stopLog = new Sprite { name = "stop logging" };
        var settings = AddButton<NortadexButton>("Settings", canvas, "hideUnhideGameObjects");

        var valueCanvas = Add("valueCanvas", canvas);
        AddTexts(Add("valueGO", Add("valuesGO", valueCanvas)), "UI_ch4_Value_Text UI_ch4_Unit_Text");
        AddTexts(Add("valueMaxGO", valueCanvas), "UI_ch4_max_val UI_ch4_max_unit");
        AddTexts(valueCanvas, "oPMode UI_alarm_limit UI_Pressure_State UI_Selected_Gas_0 UI_Selected_Gas_1 UI_Selected_Gas_2");
        Add("UI_Battery_Background", valueCanvas).AddComponent<Image>();
        Add("alarm", canvas).AddComponent<NortadexAlarm>();
        AddTexts(named["alarm"], "AlarmBanner");
        AddTexts(canvas, "alarmNoConnectionGray");
        var miniScreen = Add("miniScreen", canvas);
        miniScreen.SetActive(false);
        AddTexts(miniScreen, "oPModeMini UI_alarm_limit_mini UI_Sound_State_Muted_Mini UI_Sound_State_Active_Mini UI_Selected_Gas_0_mini UI_Selected_Gas_1_mini UI_Selected_Gas_2_mini");
        Add("UI_Battery_Background_Mini", miniScreen).AddComponent<Image>();
        Add("UI_Image_WhiteBackground_Right_Mini", Add("miniScreenBlueRight", miniScreen)).AddComponent<Image>();

        var settingsScreen = Add("settingsScreen", canvas);
        settingsScreen.SetActive(false);
        settings.gameObjects = new[] { settingsScreen };
        Add("comConsoleContent", settingsScreen);
        Add("commaInsteadOfDotToggle", settingsScreen).AddComponent<Toggle>();
        Add("InputField", settingsScreen).AddComponent<InputField>();
        AddButton<NortadexComButton>("Send", settingsScreen, "sendSerialMessage");
        Add("comPortList", settingsScreen);
        var prefabs = Add("Prefabs", null);
        prefabs.SetActive(false);
        AddTexts(prefabs, "comMessagePrefab");
        AddButton<NortadexComButton>("COM", prefabs, "connectToComPort");

        // Fields named unlike their GameObjects.
        foreach (var alias in ("iML=MessageListener iIM=IrwinMonitor alarmAudioSource=IrwinMonitor iAlwaysOnTop=AlwaysOnTop " +
            "nortadexAlarm=alarm logButton=Log UI_Settings_Image=Settings UI_Sound_State_Muted=Mute UI_Sound_State_Active=Unmute " +
            "inputField=InputField comButtonPrefab=COM").Split(' '))
        {
            named[alias.Split('=')[0]] = named[alias.Split('=')[1]];
        }
        foreach (var behaviour in named.Values.Distinct().Select(go => go.GetComponent<MonoBehaviour>()).Where(behaviour => behaviour != null))
        {
            Wire(behaviour);
        }
        return new[] { canvas, scripts };
    }

    // Each empty public field takes the GameObject named after it, or its component of the field's type.
    static void Wire(Component component)
    {
        foreach (var field in component.GetType().GetFields())
        {
            GameObject go;
            if (field.GetValue(component) == null && named.TryGetValue(field.Name, out go))
            {
                field.SetValue(component, field.FieldType == typeof(GameObject) ? go
                    : typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(field.FieldType).Invoke(go, null));
            }
        }
    }

    static GameObject Add(string name, GameObject parent)
    {
        var go = named[name] = new GameObject(name);
        go.transform.SetParent(parent == null ? null : parent.transform);
        return go;
    }

    static void AddTexts(GameObject parent, string names)
    {
        foreach (var name in names.Split(' '))
        {
            Add(name, parent).AddComponent<Text>();
        }
    }

    // As in the Unity scene, a button's click calls a method, by name, of a script beside it.
    static T AddButton<T>(string name, GameObject parent, string onClick) where T : MonoBehaviour, new()
    {
        var go = Add(name, parent);
        go.AddComponent<Image>();
        Add("Text", go).AddComponent<Text>().text = name;
        var behaviour = go.AddComponent<T>();
        go.AddComponent<Button>().onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), behaviour, onClick));
        return behaviour;
    }
}
