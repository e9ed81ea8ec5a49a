using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A test for each feature, then the rules. The detector is a socat pty pair whose program end stands over /dev/ttyS0
// in the test host's private mount namespace.
public class RemoteControlTests
{
    const string Normal = "ABG,2.5,1,1,3.1,1,0.04,1,87,0,0,0,0,0,50,3,52.09,5.12";
    const string Failed = "Connection attempt failed or disconnection detected";
    const string Alarm = "ABG,64.0,1,0,64.0,1,0.05,1,86,1,0,0,0,0,50,3,52.09,5.12";
    static FileStream programEnd;
    static readonly SerialPort detector = OpenDetector();
    static readonly GameObject[] roots = IRwinScene.Build();
    static readonly NortadexMessageListener listener = UnityEngine.Object.FindObjectOfType<NortadexMessageListener>();
    static readonly NortadexIrwinMonitor monitor = listener.iIM;
    static string received = "";
    static StringWriter output = new StringWriter();

    static RemoteControlTests()
    {
        Console.SetOut(output);
        Click("Settings");
        Frames(0.2f);
    }

    static SerialPort OpenDetector()
    {
        Assert.NotEqual(new FileInfo("/proc/1/ns/mnt").LinkTarget, new FileInfo("/proc/self/ns/mnt").LinkTarget);
        var dir = Directory.CreateTempSubdirectory().FullName;
        var socat = Process.Start("socat", $"pty,raw,echo=0,link={dir}/program pty,raw,echo=0,link={dir}/detector");
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => socat.Kill();
        while (!File.Exists(dir + "/program") || !File.Exists(dir + "/detector"))
        {
            Thread.Sleep(10);
        }
        Process.Start("mount", $"--bind {dir}/program /dev/ttyS0").WaitForExit();
        programEnd = File.Open(dir + "/program", FileMode.Open);
        var port = new SerialPort(dir + "/detector") { NewLine = "\n" };
        port.Open();
        return port;
    }

    static void Frames(float seconds)
    {
        for (var time = 0f; time < seconds; time += 0.1f)
        {
            Player.RunFrame(0.1f);
        }
    }

    // Serial work runs on the controller's threads: frames go on, in real time, until it shows.
    static void Until(Func<bool> done)
    {
        for (var i = 0; !done() && i < 500; i++)
        {
            Thread.Sleep(20);
            Player.RunFrame(0.02f);
            received += detector.ReadExisting();
        }
        Assert.True(done());
    }

    static GameObject Find(string name) => IRwinScene.named[name];

    static Button Button(string name) => Find(name).GetComponent<Button>();

    static void Click(string name) => Button(name).onClick.Invoke();

    static string Label(string name) => Find(name).GetComponentInChildren<Text>().text;

    static void Report(string values)
    {
        listener.gameObject.SendMessage("OnMessageArrived", "RE " + values);
        Frames(0.1f);
    }

    static string ConsoleLine() => listener.comConsoleContent.GetComponentInChildren<Text>().text;

    static void Connect()
    {
        var lines = listener.comConsoleContent.transform.childCount;
        Find("comPortList").GetComponentInChildren<Button>().onClick.Invoke();
        Until(() => listener.comConsoleContent.transform.childCount > lines);
        Assert.Equal("Connection established", ConsoleLine());
    }

    // A failed attempt closes the live connection too, leaving the detector's reports to a scan's probe.
    static void ConnectDevice(int buttonNr, string port, string name)
    {
        PlayerPrefs.SetString("ComPort" + buttonNr, port);
        Find("Device" + buttonNr).GetComponent<NortadexButton>().setButtonName(name);
        Click("Device" + buttonNr);
        Assert.StartsWith("Connecting", Label("Device" + buttonNr));
        Assert.False(Button("Device0").interactable);
        Until(() => Label("Device" + buttonNr) == name && Button("Device0").interactable);
    }

    [Fact]
    public void ComPortListConnectAndConsoleSend()
    {
        var labels = Find("comPortList").transform.Cast<Transform>().Select(button => button.GetComponentInChildren<Text>().text);
        Assert.Equal(SerialPort.GetPortNames(), labels);
        Connect();
        Find("InputField").GetComponent<InputField>().text = "hello";
        Click("Send");
        Until(() => received.Contains("hello\n"));
    }

    [Fact]
    public void ScanFindsNothingThenDetector()
    {
        Connect();
        Find("Device0").GetComponent<NortadexButton>().setButtonName("Device0");
        Click("Scan");
        Assert.False(Button("Device1").interactable);
        Until(() => Button("Device1").interactable);
        Assert.Equal("Device0", Label("Device0"));

        ConnectDevice(1, "/dev/nothing", "Device1");
        detector.WriteLine("RE " + Normal);
        Click("Scan");
        Until(() => Label("Device0") == "/dev/ttyS0" && Button("Device1").interactable);
        Assert.Equal("/dev/ttyS0", PlayerPrefs.GetString("ComPort0"));
    }

    [Fact]
    public void ConnectFromDeviceButton()
    {
        ConnectDevice(1, "/dev/nothing", "Device1");
        Assert.Equal(Failed, ConsoleLine());
        ConnectDevice(2, "/dev/ttyS0", "IRwin");
        Assert.Equal("Connection established", ConsoleLine());
    }

    [Fact]
    public void LiveReadings()
    {
        Connect();
        detector.WriteLine("RE " + Normal.Replace("2.5", "7.5"));
        Until(() => monitor.UI_ch4_Value_Text.text == "7.5");
        Assert.Equal("3.1 PPM 0.87 (50 PPM)", string.Join(" ", monitor.UI_ch4_max_val.text, monitor.UI_ch4_Unit_Text.text,
            monitor.UI_Battery_Background.fillAmount, monitor.UI_alarm_limit.text));
    }

    [Fact]
    public void AlarmMuteUnmuteAndConfirm()
    {
        Connect();
        Report(Normal);
        Report(Alarm);
        Assert.True(monitor.alarmAudioSource.enabled && Find("AlarmBanner").activeSelf);
        received = "";
        Click("Mute");
        Assert.False(monitor.sound_state);
        Frames(0.1f);
        Click("Unmute");
        Assert.True(monitor.sound_state);
        Frames(0.5f);
        Assert.False(Button("Mute").enabled);
        Frames(0.5f);
        Assert.True(Button("Mute").enabled);
        Click("Confirm");
        Until(() => received == "$TEST,MUTE,*FFFF\n\n$TEST,MUTE,*FFFF\n\n$TEST,CONFIRM_AL,*FFFF\n\n");
        Report(Normal);
        Assert.False(monitor.alarmAudioSource.enabled || Find("AlarmBanner").activeSelf);
    }

    [Fact]
    public void WatchdogAndConsole()
    {
        Report(Normal);
        Frames(9.5f);
        Assert.False(monitor.alarmNoConnectionGray.activeSelf);
        Frames(1);
        Assert.True(monitor.alarmNoConnectionGray.activeSelf);

        for (var i = 0; i < 17; i++)
        {
            listener.gameObject.SendMessage("OnConnectionEvent", i < 16);
        }
        for (var i = 0; i < 40; i++)
        {
            Report(Normal);
        }
        Assert.Equal(15, listener.comConsoleContent.transform.childCount);
        Assert.Equal(Failed, ConsoleLine());
    }

    [Fact]
    public void LoggingWritesCsvAndStopsOnQuit()
    {
        listener.commaInsteadOfDotToggle.isOn = true;
        Click("Log");
        foreach (var gps in "0123")
        {
            Report((gps == '1' ? "BLC" : "ABG") + Normal.Substring(3).Replace(",3,52", "," + gps + ",52").Replace("2.5", gps + ".5"));
            listener.commaInsteadOfDotToggle.isOn = false;
        }
        Click("Log");
        Assert.Equal("start logging", Find("Log").GetComponent<Image>().sprite.name);
        var lines = File.ReadAllLines(listener.logFileName).Select(line => string.Join(";", line.Split(';').Skip(2).Take(8)));
        Assert.Equal(new[] { "GPS Status;Sat.;Lat;Long;Alt;Mode;CH4;", "NOGPS;-;52,09;5,12;-;ABOVE GROUND;0,5;PPM",
            "NOFIX;-;52.09;5.12;-;-;1.5;PPM", "FIX2D;-;52.09;5.12;-;ABOVE GROUND;2.5;PPM", "FIX3D;-;52.09;5.12;-;ABOVE GROUND;3.5;PPM" }, lines);

        File.Delete(listener.logFileName);
        Click("Log");
        Player.Quit();
        Assert.False(listener.isLogging);
    }

    [Fact]
    public void OpenLogFileLocation()
    {
        Click("OpenLog");
        Assert.EndsWith("OpenURL: " + Application.dataPath + "/../Log Data\n", output.ToString());
    }

    [DllImport("user32.dll")]
    static extern long GetWindowLong(IntPtr window, int index);

    [Fact]
    public void WindowSizesAndLayoutsAndSettingsScreen()
    {
        Click("Settings");
        Assert.False(Find("settingsScreen").activeSelf);
        Report(Alarm);
        Click("Mini");
        Frames(0.3f);
        Assert.Equal(576, Screen.width);
        Assert.True(Find("miniScreen").activeSelf && !Find("buttonCanvas").activeSelf);
        Assert.Equal(0x8, GetWindowLong(IntPtr.Zero, -20));
        Assert.Equal(77, Find("valuesGO").transform.localPosition.x);

        Screen.SetResolution(100, 100, false);
        Frames(0.3f);
        Assert.Equal(new[] { 384, 162 }, new[] { Screen.width, Screen.height });

        Report(Alarm);
        Click("Large");
        Frames(0.3f);
        Assert.True(Find("buttonCanvas").activeSelf);
        Assert.Equal(0, GetWindowLong(IntPtr.Zero, -20));
        Assert.Equal(84, Find("valuesGO").transform.localPosition.y);
        Report(Normal);
        Frames(0.3f);
        Assert.Equal(0, Find("valuesGO").transform.localPosition.y);
        Click("Settings");
        Assert.True(Find("settingsScreen").activeSelf);
    }

    [Fact]
    public void BluetoothDiscoveryLogsIrwins()
    {
        Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "../../../../stubs/bluetooth-devices.txt");
        new GameObject("Bluetooth").AddComponent<NortadexInTheHandBTCom>();
        Frames(0.1f);
        Assert.EndsWith("\nIRwin 0042\nDiscovery Complete\n", output.ToString());
    }

    [Fact]
    public void ParsingAndMonitorBranches()
    {
        Report(Normal);
        listener.gameObject.SendMessage("OnMessageArrived", "OK " + Alarm);
        Report(Alarm.Remove(Alarm.LastIndexOf(',')));
        Assert.Equal("2.5", monitor.UI_ch4_Value_Text.text);
        Assert.Equal(0, monitor.alarm_state);
        Assert.Equal(monitor.blackColor, monitor.UI_ch4_Value_Text.color);
        Report("ERR" + Normal.Substring(3));
        Assert.Equal("X", monitor.UI_ch4_Value_Text.text);
        Assert.False(monitor.UI_ch4_Unit_Text.enabled);
        Report("BLC,1.2,0,0,1.3,0,0.04,1,87,0,0,0,1,0,50,3,52.09,5.12");
        Assert.Equal("vol% True vol% settings red", string.Join(" ", monitor.UI_ch4_Unit_Text.text, monitor.UI_ch4_Unit_Text.enabled,
            monitor.UI_ch4_max_unit.text, monitor.UI_Settings_Image.sprite.name));
        Assert.Equal(monitor.redColor, monitor.UI_ch4_Value_Text.color);
    }
}
