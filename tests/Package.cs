using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Sodium;

namespace ueboot_win.Tests
{
    public enum Fault
    {
        None,
        Body,
        Header,
        ImageInfo,
    }

    /// <summary>
    /// A .ufwb package of two images signed with the project's firmware signing key, in the layout
    /// that MainForm reads: header and its signature, each image's info block, its signature and
    /// the image, then the signature over all that (the body).
    /// </summary>
    public class Package
    {
        // The secret seed of the firmware signing key, whose public half is MainForm's pub_key.
        private static readonly byte[] Seed =
        {
            0xd3, 0xdd, 0xe8, 0x31, 0xf4, 0xde, 0x03, 0xa3, 0x67, 0x3a, 0xa0, 0x20, 0x6d, 0xd9, 0xb7, 0xb9,
            0x38, 0x2a, 0x1a, 0x8a, 0xd5, 0x86, 0xae, 0xca, 0xc0, 0x1b, 0x17, 0x8a, 0x93, 0xd3, 0xca, 0x76,
        };
        private static readonly byte[] SecretKey = PublicKeyAuth.GenerateKeyPair(Seed).PrivateKey;

        public readonly byte[][] Images = { Enumerable.Range(0, 100).Select(i => (byte)i).ToArray(), new byte[120] };
        public readonly byte[] Body;
        public readonly string Path;

        public Package(Fault fault)
        {
            byte[] header = new byte[23];
            header[0] = (byte)Images.Length;
            uint offset = 23 + 64;
            for (int i = 0; i < Images.Length; i++)
            {
                BitConverter.GetBytes(offset).CopyTo(header, 7 + i * 4);
                offset += 96 + 64 + (uint)Images[i].Length;
            }
            BitConverter.GetBytes(offset).CopyTo(header, 3);
            MemoryStream body = new MemoryStream();
            Write(body, header, fault == Fault.Header);
            for (int i = 0; i < Images.Length; i++)
            {
                byte[] info = new byte[96];
                info[0] = 1;
                info[1] = 1;
                BitConverter.GetBytes((ushort)0x0203).CopyTo(info, 2);
                BitConverter.GetBytes((ushort)0x5a50).CopyTo(info, 4);
                BitConverter.GetBytes(0x08004000 + i * 0x10000).CopyTo(info, 40);
                SHA256.Create().ComputeHash(Images[i]).CopyTo(info, 60);
                BitConverter.GetBytes(Images[i].Length).CopyTo(info, 92);
                Write(body, info, fault == Fault.ImageInfo && i == 1);
                body.Write(Images[i], 0, Images[i].Length);
            }
            Body = body.ToArray();
            byte[] signature = PublicKeyAuth.SignDetached(Body, SecretKey);
            if (fault == Fault.Body)
            {
                Body[Body.Length - 1] ^= 1;
            }
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ueboot-" + fault + ".ufwb");
            File.WriteAllBytes(Path, Body.Concat(signature).ToArray());
        }

        /// <summary>Writes the part and its signature, spoilt when wrong.</summary>
        private static void Write(Stream body, byte[] part, bool wrong)
        {
            byte[] signature = PublicKeyAuth.SignDetached(part, SecretKey);
            signature[0] ^= (byte)(wrong ? 1 : 0);
            body.Write(part, 0, part.Length);
            body.Write(signature, 0, 64);
        }
    }
}
