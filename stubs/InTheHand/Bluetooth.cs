// Stand-in for 32feet's Bluetooth library, not it: the devices in range are the lines ADDRESS CLASS NAME of $BLUETOOTH_DEVICES.
using System;
using System.IO;
using System.Linq;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        public ulong address;

        public override string ToString() => address.ToString("X12");
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient { }

    public class BluetoothDeviceInfo
    {
        public BluetoothAddress DeviceAddress;
        public Bluetooth.ClassOfDevice ClassOfDevice;
        public string DeviceName;
    }
}

namespace InTheHand.Net.Bluetooth
{
    public class ClassOfDevice
    {
        public uint Value;
    }

    public class DiscoverDevicesEventArgs : EventArgs
    {
        public BluetoothDeviceInfo[] Devices;
    }

    public class BluetoothComponent
    {
        public event EventHandler<DiscoverDevicesEventArgs> DiscoverDevicesProgress, DiscoverDevicesComplete;

        public BluetoothComponent(BluetoothClient client) { }

        public void DiscoverDevicesAsync(int maxDevices, bool authenticated, bool remembered, bool unknown, bool discoverableOnly, object state)
        {
            var file = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
            var devices = new DiscoverDevicesEventArgs
            {
                Devices = (file == null ? new string[0] : File.ReadAllLines(file)).Take(maxDevices).Select(line => line.Split(' ', 3))
                    .Select(fields => new BluetoothDeviceInfo
                    {
                        DeviceAddress = new BluetoothAddress { address = Convert.ToUInt64(fields[0], 16) },
                        ClassOfDevice = new ClassOfDevice { Value = uint.Parse(fields[1]) },
                        DeviceName = fields[2]
                    }).ToArray()
            };
            DiscoverDevicesProgress?.Invoke(this, devices);
            DiscoverDevicesComplete?.Invoke(this, devices);
        }
    }
}
