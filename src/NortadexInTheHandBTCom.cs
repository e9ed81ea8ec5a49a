/*
 * Starts a Bluetooth device discovery with the InTheHand library as soon as the component starts.
 * It logs the name of each reported device whose address string is 12 characters long and whose
 * class-of-device value equals a fixed constant, then logs when discovery completes.
 */
using UnityEngine;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using InTheHand.Net;
using System;

public class NortadexInTheHandBTCom : MonoBehaviour
{
    BluetoothComponent bluetoothComponent;

    // Use this for initialization
    void Start()
    {
        ScanAsync();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void ScanAsync()
    {
        BluetoothClient client = new BluetoothClient();
        bluetoothComponent = new BluetoothComponent(client);
        bluetoothComponent.DiscoverDevicesProgress += new EventHandler<DiscoverDevicesEventArgs>(bluetoothComponent_DiscoverDevicesProgress);
        bluetoothComponent.DiscoverDevicesComplete += new EventHandler<DiscoverDevicesEventArgs>(bluetoothComponent_DiscoverDevicesComplete);
        // Runs asynchronously and reports through the two handlers attached above, so they must be
        // registered before this call. At most 20 devices are requested, and the client is passed
        // as the state object.
        bluetoothComponent.DiscoverDevicesAsync(20, true, true, true, false, client);
    }

    void bluetoothComponent_DiscoverDevicesProgress(object sender, DiscoverDevicesEventArgs e)
    {
        BluetoothDeviceInfo[] infos = e.Devices;


        foreach (BluetoothDeviceInfo info in infos)
        {
            // Devices failing either check are skipped without any log entry.
            if (info.DeviceAddress.ToString().Length == 12 && info.ClassOfDevice.Value == 2105620)
            {
                UnityEngine.Debug.Log(info.DeviceName);
            }
            

        }
    }

    void bluetoothComponent_DiscoverDevicesComplete(object sender, DiscoverDevicesEventArgs e)
    {
        UnityEngine.Debug.Log("Discovery Complete");
    }
}
