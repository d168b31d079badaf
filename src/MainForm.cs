/*
 * Drives a USB firmware updater form. When a device attaches, it queries the device's info and
 * address. When the user picks a .ufwb file, it checks three layers of Ed25519 signatures with
 * libsodium before enabling the flash button. Every device exchange goes through
 * USB.WriteAndReadCmd with a 64-byte buffer whose first byte is a command code; replies carry that
 * code in byte 0 and a status in byte 1, where 1 means success. Flashing re-reads and re-verifies
 * the file named in the path box, then sends a prepare command, the bag in chunks and a final
 * command.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Device.Net;
using Sodium;
using Usb.Net.Windows;

namespace ueboot_win
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Firmware bag from the last file read, with the file's trailing 64-byte signature
        /// removed; it is uploaded from offset 0, so the bag header goes first.
        /// </summary>
        private byte[] fw;
        /// <summary>
        /// Eight bytes copied out of the device info reply and shown in the log after connection.
        /// </summary>
        private byte[] device_id;
        /// <summary>
        /// Six bytes from the address reply, or an empty array when the device does not answer
        /// command 5 with status 1.
        /// </summary>
        private byte[] bb_addr;

        // Ed25519 public key of the firmware signing key, used to verify firmware signatures.
        private byte[] pub_key = new byte[] { 0xd6, 0x44, 0xbb, 0xa4, 0xd9, 0x09, 0x18, 0x48, 0x59, 0xd6, 0xa7, 0x83, 0x90, 0x8d, 0x6c, 0x87, 0xcd, 0x46, 0x7c, 0xfb, 0x65, 0x14, 0x30, 0x0d, 0x6b, 0x35, 0xc7, 0xa5, 0x77, 0x9c, 0xde, 0x72 };

        /// <summary>
        /// Shown in the about box with two decimals, so 2.32f prints as 2.32.
        /// </summary>
        private float ver = 2.32f;

        /// <summary>
        /// Static, so one listener, logger and tracer serve the process whatever number of forms
        /// exist.
        /// </summary>
        private static readonly USB USB = new USB();
        private static readonly DebugLogger Logger = new DebugLogger();
        private static readonly DebugTracer Tracer = new DebugTracer();

        public MainForm()
        {
            InitializeComponent();
            // Turns off the WinForms check that throws when a control is touched from a thread
            // other than its creator; the USB handlers and the installer output handler below
            // write control text directly.
            CheckForIllegalCrossThreadCalls = false;
            // Registration happens before the handlers are attached and listening starts.
            WindowsUsbDeviceFactory.Register(Logger, Tracer);
            USB.DeviceConnected += new EventHandler(USB_DeviceConnected);
            USB.DeviceDisconnected += new EventHandler(USB_DeviceDisconnected);
            USB.StartListening();
        }

        private void USB_DeviceDisconnected(object sender, EventArgs e)
        {
            label_state.Text = "Not Connected";
        }

        /// <summary>
        /// Asks for the address first, then the info. A missing address only warns and continues,
        /// while missing info returns before device_id is set and before the state label reads
        /// Connected.
        /// </summary>
        private async void USB_DeviceConnected(object sender, EventArgs e)
        {
            bb_addr = await Read_Device_BB_Address();
            if (bb_addr.Length == 0)
            {
                MessageBox.Show("Device not support bb address");
            }
            byte[] device_info = await Read_Device_Info();
            if (device_info.Length == 0)
            {
                MessageBox.Show("Device has no info,Firmware Flash Disabled");
                return;
            }
            device_id = new byte[8];
            // Bytes 3 to 10 of the info block, which are reply bytes 5 to 12 because the block
            // starts at reply byte 2.
            Array.Copy(device_info, 3, device_id, 0, 8);
            tb_result.Text += "Device Connected" + Environment.NewLine;
            // With an empty bb_addr, nothing is printed after "Device Address:".
            tb_result.Text += "ID:" + BitConverter.ToString(device_id).Replace("-", "") + " Device Address:" + BitConverter.ToString(bb_addr).Replace("-", "");
            tb_result.Text += Environment.NewLine;
            label_state.Text = "Connected";
        }

        /// <summary>
        /// Sends command 1 in an otherwise zeroed 64-byte buffer. On a reply echoing 1 with status
        /// 1, it returns reply bytes 2 to 63 (62 bytes); otherwise it returns an empty array, which
        /// callers test by Length.
        /// </summary>
        private async Task<byte[]> Read_Device_Info()
        {
            byte[] temp_tx = new byte[64];
            temp_tx[0] = 1;
            byte[] readbuffer = await USB.WriteAndReadCmd(temp_tx);
            byte[] dev_info = new byte[62];
            if (readbuffer[0] == 1 && readbuffer[1] == 1)
            {
                Array.Copy(readbuffer, 2, dev_info, 0, 62);
                return dev_info;
            }
            return new byte[0];
        }

        /// <summary>
        /// Same exchange with command 5, returning reply bytes 2 to 7 as the six-byte address, or
        /// an empty array.
        /// </summary>
        private async Task<byte[]> Read_Device_BB_Address()
        {
            byte[] temp_tx = new byte[64];
            temp_tx[0] = 5;
            byte[] readbuffer = await USB.WriteAndReadCmd(temp_tx);
            byte[] bb = new byte[6];
            if (readbuffer[0] == 5 && readbuffer[1] == 1)
            {
                Array.Copy(readbuffer, 2, bb, 0, 6);
                return bb;
            }
            return new byte[0];
        }

        /// <summary>
        /// Validates a chosen file in three stages, each signed with pub_key: the whole file, the
        /// bag header, and each firmware info block the header points to. Any failure clears the
        /// path and disables flashing, so the button is enabled only after every stage passes.
        /// </summary>
        private void btn_sel_fw_file_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = "Select Firmware File";
            dialog.Filter = "Firmware File(*.ufwb)|*.ufwb";
            dialog.ShowDialog();
            // An empty FileName means the dialog was cancelled.
            if (dialog.FileName != "")
            {
                FileStream fs = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                // Everything except the last 64 bytes is the signed body, and the last 64 bytes
                // are its detached signature. Example: a 1,000-byte file gives a 936-byte body
                // read first, then the signature, since the second read continues from the stream
                // position.
                byte[] fw_without_sign = new byte[fs.Length - 64];
                byte[] fw_sign = new byte[64];
                fs.Read(fw_without_sign, 0, (int)fs.Length - 64);
                fs.Read(fw_sign, 0, 64);
                if (!PublicKeyAuth.VerifyDetached(fw_sign, fw_without_sign, pub_key))
                {
                    fs.Close();
                    MessageBox.Show("Firmware Signature Error,Operation Cancelled");
                    tb_fw_filepath.Text = "";
                    btn_start_flash.Enabled = false;
                    return;
                }
                lb_fw_result.Text = "FW Length:" + fs.Length.ToString() + " FW OK.";
                tb_fw_filepath.Text = dialog.FileName;
                // fw is replaced here, before the header check, so a file that fails later still
                // leaves its body in fw; the button stays disabled in that case.
                fw = new byte[fs.Length - 64];
                fs.Seek(0, SeekOrigin.Begin);
                fs.Read(fw, 0, (int)fs.Length - 64);
                fs.Close();
                // Body bytes 0 to 22 are the bag header and bytes 23 to 86 are its signature. In
                // the header, byte 0 is the entry count, bytes 3 to 6 are a uint32 bag size, and
                // from byte 7 there is one uint32 offset per entry, so the 23 bytes hold offsets
                // at 7, 11, 15 and 19.
                byte[] fw_bag_info = new byte[23];
                Array.Copy(fw, 0, fw_bag_info, 0, 23);
                byte[] fw_bag_info_sign = new byte[64];
                Array.Copy(fw, 23, fw_bag_info_sign, 0, 64);
                if (!PublicKeyAuth.VerifyDetached(fw_bag_info_sign, fw_bag_info, pub_key))
                {
                    MessageBox.Show("FW Bag info signature error,Operation Cancelled.");
                    tb_fw_filepath.Text = "";
                    btn_start_flash.Enabled = false;
                    return;
                }
                tb_result.Text += Environment.NewLine;
                tb_result.Text += "FW Bag Info:" + Environment.NewLine + "FW Bag has " + fw_bag_info[0].ToString() + " FW Bag Size without Sign: " + BitConverter.ToUInt32(fw_bag_info, 3).ToString() + Environment.NewLine;
                tb_result.Text += Environment.NewLine;
                for (int i = 0; i < fw_bag_info[0]; i++)
                {
                    // Entry i's offset sits at 7 + 4i; for i = 2 that is bytes 15 to 18. The value
                    // indexes into fw and is handed to Check_FW_Info.
                    uint fw_addr = BitConverter.ToUInt32(fw_bag_info, i * 4 + 7);
                    tb_result.Text += "FW " + i.ToString() + " at bag address:0x" + Convert.ToString(fw_addr, 16) + Environment.NewLine;
                    if (!Check_FW_Info(fw, fw_addr))
                    {
                        MessageBox.Show("FW Info cannot be verified.Operation Cancelled.");
                        tb_fw_filepath.Text = "";
                        btn_start_flash.Enabled = false;
                        return;
                    }
                }
                btn_start_flash.Enabled = true;
            }
            else
            {
                // On cancel, flashing stays available only if a path from an earlier pick is still
                // shown; failed picks clear the path, so they cannot re-enable it.
                btn_start_flash.Enabled = tb_fw_filepath.Text != "";
            }
        }

        /// <summary>
        /// Verifies one firmware info block: 96 bytes at offset, followed directly by their 64-byte
        /// signature, so offset + 160 must lie within fw_bag. Returns false on a bad signature and
        /// true otherwise.
        /// </summary>
        private bool Check_FW_Info(byte[] fw_bag, uint offset)
        {
            byte[] sign = new byte[64];
            byte[] info = new byte[96];
            Array.Copy(fw_bag, offset + 96, sign, 0, 64);
            Array.Copy(fw_bag, offset, info, 0, 96);
            if (!PublicKeyAuth.VerifyDetached(sign, info, pub_key))
            {
                return false;
            }
            // In debug mode the block is decoded for the log as byte 0, byte 1, uint16 at 2, 4 and
            // 6, 32 bytes at 8, uint32 at 40, 16 bytes at 44, 32 bytes at 60 and uint32 at 92,
            // which together fill exactly 96 bytes.
            if (cb_debug.Checked)
            {
                tb_result.Text += "FW Type:0x" + info[0].ToString("X") + " Info Ver:0x" + info[1].ToString("X") + Environment.NewLine;
                tb_result.Text += "Ver:0x" + BitConverter.ToUInt16(info, 2).ToString("X") + " Target Hardward ID:0x" + BitConverter.ToUInt16(info, 4).ToString("X") + Environment.NewLine;
                tb_result.Text += "Allowed Bootloader Version:0x" + BitConverter.ToUInt16(info, 6).ToString("X") + Environment.NewLine;
                tb_result.Text += "Target Device ID:" + BitConverter.ToString(info, 8, 32).Replace("-", "") + Environment.NewLine;
                tb_result.Text += "Start Address:0x" + BitConverter.ToUInt32(info, 40).ToString("X") + Environment.NewLine;
                tb_result.Text += "IV:" + BitConverter.ToString(info, 44, 16).Replace("-", "") + Environment.NewLine;
                tb_result.Text += "Hash:" + BitConverter.ToString(info, 60, 32).Replace("-", "") + Environment.NewLine;
                tb_result.Text += "FW Size:" + BitConverter.ToUInt32(info, 92).ToString() + Environment.NewLine;
                tb_result.Text += Environment.NewLine;
            }
            return true;
        }

        private async void btn_start_flash_Click(object sender, EventArgs e)
        {
            await start_flash();
        }

        /// <summary>
        /// Flashes the file named in the path box rather than the fw held from the last pick. The
        /// file is read and its signatures checked again, so a file changed on disk after selection
        /// is verified anew.
        /// </summary>
        private async Task start_flash()
        {
            FileStream fw_fs = new FileStream(tb_fw_filepath.Text, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] fw_without_sign = new byte[fw_fs.Length - 64];
            byte[] fw_sign = new byte[64];
            fw_fs.Read(fw_without_sign, 0, (int)fw_fs.Length - 64);
            fw_fs.Read(fw_sign, 0, 64);
            if (!PublicKeyAuth.VerifyDetached(fw_sign, fw_without_sign, pub_key))
            {
                fw_fs.Close();
                MessageBox.Show("Firmware Signature Error,Operation Cancelled");
                tb_fw_filepath.Text = "";
                btn_start_flash.Enabled = false;
                return;
            }
            lb_fw_result.Text = "FW Length:" + fw_fs.Length.ToString() + " FW OK.";
            fw = new byte[fw_fs.Length - 64];
            fw_fs.Seek(0, SeekOrigin.Begin);
            fw_fs.Read(fw, 0, (int)fw_fs.Length - 64);
            fw_fs.Close();
            byte[] fw_bag_info = new byte[23];
            Array.Copy(fw, 0, fw_bag_info, 0, 23);
            byte[] fw_bag_info_sign = new byte[64];
            Array.Copy(fw, 23, fw_bag_info_sign, 0, 64);
            if (!PublicKeyAuth.VerifyDetached(fw_bag_info_sign, fw_bag_info, pub_key))
            {
                MessageBox.Show("FW Bag info signature error,Operation Cancelled.");
                tb_fw_filepath.Text = "";
                btn_start_flash.Enabled = false;
                return;
            }
            // Outside debug mode the per-entry info blocks are not rechecked here; they were
            // checked when the file was picked.
            if (cb_debug.Checked)
            {
                tb_result.Text += Environment.NewLine;
                tb_result.Text += "FW Bag Info:" + Environment.NewLine + "FW Bag has " + fw_bag_info[0].ToString() + " FW Bag Size without Sign: " + BitConverter.ToUInt32(fw_bag_info, 3).ToString() + Environment.NewLine;
                tb_result.Text += Environment.NewLine;
                for (int i = 0; i < fw_bag_info[0]; i++)
                {
                    uint fw_addr = BitConverter.ToUInt32(fw_bag_info, i * 4 + 7);
                    tb_result.Text += "FW " + i.ToString() + " at bag address:0x" + Convert.ToString(fw_addr, 16) + Environment.NewLine;
                    if (!Check_FW_Info(fw, fw_addr))
                    {
                        MessageBox.Show("FW Info cannot be verified.Operation Cancelled.");
                        tb_fw_filepath.Text = "";
                        btn_start_flash.Enabled = false;
                        return;
                    }
                }
            }
            byte[] tx_buffer = new byte[64];
            byte[] rx_buffer;
            uint transmitted_length = 0;
            uint fw_bag_len = 0;
            uint pending_transmit_len = 0;
            tb_result.Text += "Host ask device for perparing update." + Environment.NewLine;
            // Command 128 carries the bag length in bytes 1 to 4. The device must answer with
            // status 1 before any data is sent; otherwise the status is logged as the error code
            // and nothing is uploaded.
            tx_buffer[0] = 128;
            // Same uint32 as the header's size field at bytes 3 to 6, so the upload covers fw from
            // 0 up to that length, which need not equal fw.Length.
            fw_bag_len = BitConverter.ToUInt32(fw, 3);
            byte[] pending_tx_bytes = BitConverter.GetBytes(fw_bag_len);
            Array.Copy(pending_tx_bytes, 0, tx_buffer, 1, 4);
            rx_buffer = await USB.WriteAndReadCmd(tx_buffer);
            // The bar is measured in bytes, so Value can take the transferred count directly.
            progressBar1.Maximum = (int)fw_bag_len;
            progressBar1.Minimum = 0;
            progressBar1.Value = 0;
            if (rx_buffer[1] != 1)
            {
                tb_result.Text += "!Device cannot be ready for update!" + Environment.NewLine + "Error Code:" + rx_buffer[1].ToString();
                return;
            }
            tb_result.Text += "Device ready for update" + Environment.NewLine;
            tb_result.Text += "Uploading FW Bag,Do not disconnect USB cable" + Environment.NewLine;
            // Each command 129 frame holds the command in byte 0, a uint32 in bytes 1 to 4, and up
            // to 59 data bytes in bytes 5 to 63.
            while (transmitted_length < fw_bag_len)
            {
                Array.Clear(tx_buffer, 0, 64);
                tx_buffer[0] = 129;
                if (fw_bag_len - transmitted_length < 59)
                {
                    pending_transmit_len = fw_bag_len - transmitted_length;
                }
                else
                {
                    pending_transmit_len = 59;
                }
                // The uint32 is the end offset of this chunk, not its start. Example: for a
                // 130-byte bag the frames carry 59, 118 and 130, with 59, 59 and 12 data bytes.
                pending_tx_bytes = BitConverter.GetBytes(pending_transmit_len + transmitted_length);
                Array.Copy(pending_tx_bytes, 0, tx_buffer, 1, 4);
                Array.Copy(fw, transmitted_length, tx_buffer, 5, pending_transmit_len);
                rx_buffer = await USB.WriteAndReadCmd(tx_buffer);
                // Only status 1 advances the offset. Any other reply leaves transmitted_length
                // unchanged, so the same chunk is sent again on the next pass.
                if (rx_buffer[1] == 1)
                {
                    transmitted_length += pending_transmit_len;
                    lb_txed_bytes.Text = transmitted_length.ToString();
                    progressBar1.Value = (int)transmitted_length;
                    // Processes pending window messages so the label and progress bar repaint
                    // between chunks.
                    Application.DoEvents();
                }
            }
            tb_result.Text += "Firmware uploaded to device.Update process started." + Environment.NewLine + "Do not remove USB cable";
            Array.Clear(tx_buffer, 0, 64);
            // Command 130 follows the last accepted chunk, and the success message is shown once
            // its reply returns.
            tx_buffer[0] = 130;
            rx_buffer = await USB.WriteAndReadCmd(tx_buffer);
            MessageBox.Show("Update Successfully.Do not unplug USB cable until power LED become green.");
        }

        /// <summary>
        /// Moves the caret to the end and scrolls to it, so each append to the read-only log keeps
        /// the newest line in view.
        /// </summary>
        private void tb_result_TextChanged(object sender, EventArgs e)
        {
            tb_result.SelectionStart = tb_result.Text.Length;
            tb_result.ScrollToCaret();
        }

        private void btn_about_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Developed by Belrarix." + Environment.NewLine + "This software licensed under MIT license." + Environment.NewLine + "Version:" + ver.ToString("0.00"));
        }

        /// <summary>
        /// Runs drv-ins.exe from the current working directory, which can differ from the program's
        /// folder. Both of its output streams are piped into the result box through logger_drv_ins.
        /// </summary>
        private void btn_ins_drv_old_Click(object sender, EventArgs e)
        {
            Process process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = Environment.CurrentDirectory + "\\drv-ins.exe";
            // Debug mode changes only the last argument, -l 0 instead of -l 2.
            if (cb_debug.Checked)
            {
                process.StartInfo.Arguments = "-n 'Universal Embedded Bootloader' -m 'Belrarix' -v 0xffff -p 0xf0f0 -t 0 -b -l 0";
            }
            else
            {
                process.StartInfo.Arguments = "-n 'Universal Embedded Bootloader' -m 'Belrarix' -v 0xffff -p 0xf0f0 -t 0 -b -l 2";
            }
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = false;
            process.ErrorDataReceived += new DataReceivedEventHandler(logger_drv_ins);
            process.OutputDataReceived += new DataReceivedEventHandler(logger_drv_ins);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Blocks the UI thread until the installer exits; output lines still arrive meanwhile,
            // since the asynchronous reads deliver them on other threads.
            process.WaitForExit();
        }

        private void logger_drv_ins(object sender, DataReceivedEventArgs e)
        {
            // e.Data is null once a stream closes, which appends an empty line. Output and error
            // lines arrive on two threads at once, so one appends at a time.
            lock (tb_result) tb_result.Text += e.Data + Environment.NewLine;
        }

        /// <summary>
        /// Same as the other driver button, but with different -n, -m, -v and -p values.
        /// </summary>
        private void btn_ins_drv_win7_Click(object sender, EventArgs e)
        {
            Process process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.FileName = Environment.CurrentDirectory + "\\drv-ins.exe";
            if (cb_debug.Checked)
            {
                process.StartInfo.Arguments = "-n 'Milavio AEM-01 Bootloader' -m 'Milavio' -v 0x5a50 -p 0xffff -t 0 -b -l 0";
            }
            else
            {
                process.StartInfo.Arguments = "-n 'Milavio AEM-01 Bootloader' -m 'Milavio' -v 0x5a50 -p 0xffff -t 0 -b -l 2";
            }
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = false;
            process.ErrorDataReceived += new DataReceivedEventHandler(logger_drv_ins);
            process.OutputDataReceived += new DataReceivedEventHandler(logger_drv_ins);
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            process.WaitForExit();
        }
    }
}
