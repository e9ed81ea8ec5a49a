using UnityEngine;
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Threading;

public class NortadexSerialController : MonoBehaviour
{
    public string portName;
    public GameObject comButtonPrefab;
    public GameObject comPortList;

    private GameObject messageListener;
    private SerialPort serialPort;
    private ConcurrentQueue<Action> mainThreadActions = new ConcurrentQueue<Action>();
    private string[] scannedPorts;
    private ConcurrentQueue<string> irwinPorts;
    private int pendingProbes;

    void Start()
    {
        messageListener = FindObjectOfType<NortadexMessageListener>().gameObject;
        foreach (var port in SerialPort.GetPortNames())
        {
            Instantiate(comButtonPrefab, comPortList.transform).GetComponent<NortadexComButton>().setButtonName(port);
        }
    }

    // What the ports' threads bring is handed on here, on the main thread.
    void Update()
    {
        Action action;
        while (mainThreadActions.TryDequeue(out action))
        {
            action();
        }
    }

    public void connectToSerialPort()
    {
        connectToSpecificPort(portName, true, null, false);
    }

    public void connectToSpecificPort(string portName, bool reportConnection, GameObject button, bool probe)
    {
        new Thread(() =>
        {
            if (probe)
            {
                probePort(portName);
            }
            else
            {
                connect(portName, reportConnection, button);
            }
        }) { IsBackground = true }.Start();
    }

    public void SendSerialMessage(string message, int messageType)
    {
        serialPort?.WriteLine(message);
    }

    public void startSearchingForIrwinDevices()
    {
        scannedPorts = SerialPort.GetPortNames();
        irwinPorts = new ConcurrentQueue<string>();
        pendingProbes = scannedPorts.Length;
        if (pendingProbes == 0)
        {
            mainThreadActions.Enqueue(showFoundIrwinDevices);
        }
        foreach (var port in scannedPorts)
        {
            connectToSpecificPort(port, false, null, true);
        }
    }

    SerialPort openPort(string portName)
    {
        var port = new SerialPort(portName, 9600);
        port.NewLine = "\n";
        port.Open();
        return port;
    }

    void connect(string portName, bool reportConnection, GameObject button)
    {
        var previousPort = serialPort;
        serialPort = null;
        previousPort?.Close();
        SerialPort port = null;
        try
        {
            port = serialPort = openPort(portName);
        }
        catch (Exception)
        {
        }
        mainThreadActions.Enqueue(() =>
        {
            if (reportConnection)
            {
                messageListener.SendMessage("OnConnectionEvent", port != null);
            }
            if (button != null)
            {
                button.GetComponent<NortadexButton>().restoreButtonName();
                button.GetComponent<NortadexButton>().enableConnectButtons();
            }
        });
        try
        {
            while (port != null)
            {
                var line = port.ReadLine().TrimEnd('\r');
                mainThreadActions.Enqueue(() => messageListener.SendMessage("OnMessageArrived", line));
            }
        }
        catch (Exception)
        {
            if (serialPort == port)
            {
                serialPort = null;
                port.Close();
                mainThreadActions.Enqueue(() => messageListener.SendMessage("OnConnectionEvent", false));
            }
        }
    }

    void probePort(string portName)
    {
        try
        {
            using (var port = openPort(portName))
            {
                port.ReadTimeout = 3000;
                var deadline = DateTime.Now.AddSeconds(3);
                while (DateTime.Now < deadline)
                {
                    if (port.ReadLine().StartsWith("RE "))
                    {
                        irwinPorts.Enqueue(portName);
                        break;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        if (Interlocked.Decrement(ref pendingProbes) == 0)
        {
            mainThreadActions.Enqueue(showFoundIrwinDevices);
        }
    }

    void showFoundIrwinDevices()
    {
        var devices = FindObjectOfType<NortadexIRwinDevices>().transform;
        var found = scannedPorts.Where(irwinPorts.Contains).ToList();
        for (var i = 0; i < found.Count && i < devices.childCount; i++)
        {
            var deviceButton = devices.GetChild(i).GetComponent<NortadexButton>();
            PlayerPrefs.SetString("ComPort" + deviceButton.buttonNr, found[i]);
            deviceButton.setButtonName(found[i]);
        }
        devices.GetChild(0).GetComponent<NortadexButton>().enableConnectButtons();
    }
}
