using System;
using System.Threading;
using System.Threading.Tasks;
using Device.Net;

namespace ueboot_win
{
    /// <summary>
    /// Watches USB for the bootloader and exchanges 64-byte reports with it. Its events are raised
    /// on the thread that started listening, as Windows Forms controls may be used only there.
    /// </summary>
    public class USB
    {
        // The old bootloader and the new one, as the driver buttons install them.
        private static readonly FilterDeviceDefinition[] Bootloaders =
        {
            new FilterDeviceDefinition { VendorId = 0xffff, ProductId = 0xf0f0 },
            new FilterDeviceDefinition { VendorId = 0x5a50, ProductId = 0xffff },
        };

        private DeviceListener listener;
        private IDevice device;

        public event EventHandler DeviceConnected;
        public event EventHandler DeviceDisconnected;

        public void StartListening()
        {
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            listener = new DeviceListener(Bootloaders, 500);
            listener.DeviceInitialized += (sender, e) =>
            {
                device = e.Device;
                context.Post(state => DeviceConnected?.Invoke(this, EventArgs.Empty), null);
            };
            listener.DeviceDisconnected += (sender, e) =>
            {
                device = null;
                context.Post(state => DeviceDisconnected?.Invoke(this, EventArgs.Empty), null);
            };
            listener.Start();
        }

        /// <summary>
        /// Writes one 64-byte report and returns the device's 64-byte reply. With no device
        /// connected the reply is all zeros, which every caller takes as a refusal.
        /// </summary>
        public async Task<byte[]> WriteAndReadCmd(byte[] report)
        {
            IDevice current = device;
            if (current == null)
            {
                return new byte[64];
            }
            return await current.WriteAndReadAsync(report);
        }
    }
}
