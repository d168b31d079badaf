// Stand-in for the Device.Net package, which NuGet does not serve: only the members that
// ueboot_win calls, written from those callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Device.Net
{
    /// <summary>Writes log messages to the debug output.</summary>
    public class DebugLogger
    {
        public void Log(string message)
        {
            Debug.WriteLine(message);
        }
    }

    /// <summary>Writes each report written to or read from a device to the debug output.</summary>
    public class DebugTracer
    {
        public void Trace(bool isWrite, byte[] data)
        {
            Debug.WriteLine((isWrite ? "Write: " : "Read: ") + BitConverter.ToString(data));
        }
    }

    public interface IDevice
    {
        string DeviceId { get; }
        uint VendorId { get; }
        uint ProductId { get; }
        Task<byte[]> WriteAndReadAsync(byte[] report);
    }

    public interface IDeviceFactory
    {
        IEnumerable<IDevice> GetConnectedDevices();
    }

    /// <summary>The registered factories, which the listeners poll.</summary>
    public static class DeviceManager
    {
        public static readonly List<IDeviceFactory> Factories = new List<IDeviceFactory>();
    }

    public class FilterDeviceDefinition
    {
        public uint VendorId { get; set; }
        public uint ProductId { get; set; }
    }

    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(IDevice device)
        {
            Device = device;
        }

        public IDevice Device { get; }
    }

    /// <summary>
    /// Polls the registered factories on a background thread for devices that match one of the
    /// filters, and raises DeviceInitialized when one appears and DeviceDisconnected when it goes.
    /// </summary>
    public class DeviceListener
    {
        private readonly FilterDeviceDefinition[] filters;
        private readonly int pollMilliseconds;
        private readonly Dictionary<string, IDevice> known = new Dictionary<string, IDevice>();

        public DeviceListener(IEnumerable<FilterDeviceDefinition> filters, int pollMilliseconds)
        {
            this.filters = filters.ToArray();
            this.pollMilliseconds = pollMilliseconds;
        }

        public event EventHandler<DeviceEventArgs> DeviceInitialized;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        public void Start()
        {
            new Thread(() =>
            {
                while (true)
                {
                    Poll();
                    Thread.Sleep(pollMilliseconds);
                }
            }) { IsBackground = true, Name = "DeviceListener" }.Start();
        }

        private void Poll()
        {
            List<IDevice> found;
            lock (DeviceManager.Factories)
            {
                found = DeviceManager.Factories.SelectMany(f => f.GetConnectedDevices())
                    .Where(d => filters.Any(f => f.VendorId == d.VendorId && f.ProductId == d.ProductId))
                    .ToList();
            }
            foreach (string id in known.Keys.Where(id => found.All(d => d.DeviceId != id)).ToList())
            {
                IDevice gone = known[id];
                known.Remove(id);
                DeviceDisconnected?.Invoke(this, new DeviceEventArgs(gone));
            }
            foreach (IDevice device in found.Where(d => !known.ContainsKey(d.DeviceId)))
            {
                known[device.DeviceId] = device;
                DeviceInitialized?.Invoke(this, new DeviceEventArgs(device));
            }
        }
    }
}
