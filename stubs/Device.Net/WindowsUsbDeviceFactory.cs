// Stand-in for the Usb.Net package, which NuGet does not serve: in place of Windows' USB stack,
// the factory serves the stand-in bootloader device while it is on the bus.
using System.Collections.Generic;
using System.Threading.Tasks;
using Device.Net;

namespace Usb.Net.Windows
{
    /// <summary>
    /// Each poll yields a new wrapper around the one shared BootloaderDevice while it is present,
    /// with a DeviceId fixed by vendor and product, so DeviceListener sees one device; each
    /// write-read runs Answer on a pool thread.
    /// </summary>
    public class WindowsUsbDeviceFactory : IDeviceFactory
    {
        private readonly DebugTracer tracer;

        private WindowsUsbDeviceFactory(DebugTracer tracer)
        {
            this.tracer = tracer;
        }

        public static void Register(DebugLogger logger, DebugTracer tracer)
        {
            lock (DeviceManager.Factories)
            {
                DeviceManager.Factories.Add(new WindowsUsbDeviceFactory(tracer));
            }
            logger.Log("Windows USB device factory registered");
        }

        public IEnumerable<IDevice> GetConnectedDevices()
        {
            BootloaderDevice device = BootloaderDevice.Current;
            if (device.Present)
            {
                yield return new WindowsUsbDevice(device, tracer);
            }
        }

        private class WindowsUsbDevice : IDevice
        {
            private readonly BootloaderDevice device;
            private readonly DebugTracer tracer;

            public WindowsUsbDevice(BootloaderDevice device, DebugTracer tracer)
            {
                this.device = device;
                this.tracer = tracer;
            }

            public string DeviceId => "usb#vid_" + VendorId.ToString("x4") + "&pid_" + ProductId.ToString("x4");
            public uint VendorId => BootloaderDevice.VendorId;
            public uint ProductId => BootloaderDevice.ProductId;

            public Task<byte[]> WriteAndReadAsync(byte[] report)
            {
                return Task.Run(() =>
                {
                    tracer.Trace(true, report);
                    byte[] reply = device.Answer(report);
                    tracer.Trace(false, reply);
                    return reply;
                });
            }
        }
    }
}
