// Stand-in for the bootloader device, a piece of hardware that can't be had here. It answers the
// commands that ueboot_win sends; reply byte 0 echoes the command and byte 1 is the status.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Usb.Net.Windows
{
    public class BootloaderDevice
    {
        public const uint VendorId = 0xffff;
        public const uint ProductId = 0xf0f0;

        public static readonly BootloaderDevice Current = new BootloaderDevice();

        private readonly MemoryStream held = new MemoryStream();

        private BootloaderDevice()
        {
            Id = FromHex(Environment.GetEnvironmentVariable("UEBOOT_DEVICE_ID") ?? "5545424F4F540001");
            Address = FromHex(Environment.GetEnvironmentVariable("UEBOOT_DEVICE_ADDRESS") ?? "0A1B2C3D4E5F");
        }

        /// <summary>The 8-byte device ID; null when the device has no info block.</summary>
        public byte[] Id { get; set; }

        /// <summary>The 6-byte address; null when the device has none.</summary>
        public byte[] Address { get; set; }

        /// <summary>Whether the device is on the bus.</summary>
        public bool Present { get; set; } = true;

        /// <summary>The firmware bytes received since the last command 128.</summary>
        public byte[] Held
        {
            get { lock (held) return held.ToArray(); }
        }

        public byte[] Answer(byte[] report)
        {
            byte[] reply = new byte[64];
            reply[0] = report[0];
            lock (held)
            {
                switch (report[0])
                {
                    case 1:
                        if (Id != null)
                        {
                            // The 62-byte info block is reply bytes 2..63; the ID is its bytes 3..10.
                            reply[1] = 1;
                            Array.Copy(Id, 0, reply, 2 + 3, 8);
                        }
                        break;
                    case 5:
                        if (Address != null)
                        {
                            reply[1] = 1;
                            Array.Copy(Address, 0, reply, 2, 6);
                        }
                        break;
                    case 128:
                        held.SetLength(0);
                        reply[1] = 1;
                        break;
                    case 129:
                        // Bytes 1..4 give where the held bytes end after this chunk.
                        long count = BitConverter.ToUInt32(report, 1) - held.Length;
                        if (count > 0 && count <= 59)
                        {
                            held.Write(report, 5, (int)count);
                        }
                        reply[1] = 1;
                        break;
                    case 130:
                        reply[1] = 1;
                        using (SHA256 sha = SHA256.Create())
                        {
                            Console.WriteLine("Bootloader stand-in: holds " + held.Length + " bytes, SHA-256 "
                                + BitConverter.ToString(sha.ComputeHash(held.ToArray())).Replace("-", "").ToLowerInvariant());
                        }
                        // It restarts into the new firmware and so leaves the bus.
                        Present = false;
                        break;
                }
            }
            return reply;
        }

        private static byte[] FromHex(string hex)
        {
            if (hex == "")
            {
                return null;
            }
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
