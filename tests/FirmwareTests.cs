using System.Security.Cryptography;
using System.Windows.Forms;
using Xunit;
using static ueboot_win.Tests.App;

namespace ueboot_win.Tests
{
    [Collection("App")]
    public class FirmwareTests
    {
        private readonly App app;

        public FirmwareTests(App app)
        {
            this.app = app;
        }

        /// <summary>
        /// Enabled is read on the UI thread.
        /// </summary>
        private bool FlashEnabled => app.Ui(() => app.Control<Button>("btn_start_flash").Enabled);

        /// <summary>Selects the package and returns what the result box gained.</summary>
        private string Select(Package package, bool debug)
        {
            app.SetDebug(debug);
            int mark = app.Text("tb_result").Length;
            app.SelectFirmware(package.Path);
            // A package has two images, so the line for image 1 ends the bag listing.
            WaitFor(() => app.Text("tb_result").Substring(mark).Contains("FW 1 at bag address"));
            return app.Text("tb_result").Substring(mark);
        }

        [Fact]
        public void SelectFirmware_GoodPackage_EnablesStartFlash()
        {
            Package package = new Package(Fault.None);
            string output = Select(package, false);
            // The file is the body plus a 64-byte signature, so the reported length is Body.Length
            // + 64.
            Assert.Equal("FW Length:" + (package.Body.Length + 64) + " FW OK.", app.Text("lb_fw_result"));
            // Image 0 starts after the 23-byte header and its 64-byte signature: 87 = 0x57. Image
            // 1 starts at 87 + 96 (info) + 64 (signature) + 100 (image 0) = 347 = 0x15b.
            Assert.Contains("FW Bag has 2 FW Bag Size without Sign: " + package.Body.Length + NL + NL
                + "FW 0 at bag address:0x57" + NL + "FW 1 at bag address:0x15b" + NL, output);
            Assert.DoesNotContain("FW Type:", output);
            Assert.Equal(package.Path, app.Text("tb_fw_filepath"));
            Assert.True(FlashEnabled);
        }

        [Fact]
        public void SelectFirmware_InDebugMode_PrintsEachImageInfo()
        {
            Package package = new Package(Fault.None);
            string output = Select(package, true);
            app.SetDebug(false);
            // The info block gives version 0x0203 and hardware ID 0x5a50. Image 1's start address
            // is 0x08004000 + 0x10000 = 0x8014000.
            Assert.Contains("FW 1 at bag address:0x15b" + NL + "FW Type:0x1 Info Ver:0x1" + NL + "Ver:0x203 Target Hardward ID:0x5A50" + NL, output);
            Assert.Contains("Start Address:0x8014000" + NL, output);
            // The hash is the SHA-256 of image 1, shown as uppercase hex with no dashes.
            string hash = System.BitConverter.ToString(SHA256.Create().ComputeHash(package.Images[1])).Replace("-", "");
            Assert.Contains("Hash:" + hash + NL + "FW Size:120" + NL, output);
        }

        /// <summary>
        /// Fault.Body flips the last body byte after signing; Header and ImageInfo spoil the
        /// signatures of the header and of image 1's info block.
        /// </summary>
        [Theory]
        [InlineData(Fault.Body, "Firmware Signature Error,Operation Cancelled")]
        [InlineData(Fault.Header, "FW Bag info signature error,Operation Cancelled.")]
        [InlineData(Fault.ImageInfo, "FW Info cannot be verified.Operation Cancelled.")]
        public void SelectFirmware_BadSignature_DisablesStartFlash(Fault fault, string message)
        {
            app.SelectFirmware(new Package(fault).Path);
            Assert.Equal(message, app.CloseMessageBox());
            WaitFor(() => app.Text("tb_fw_filepath") == "" && !FlashEnabled);
        }

        /// <summary>
        /// Cancelling the Open dialog leaves the button disabled after a bad selection and enabled
        /// after a good one.
        /// </summary>
        [Fact]
        public void SelectFirmware_Cancelled_KeepsStartFlashAsItWas()
        {
            app.SelectFirmware(new Package(Fault.Body).Path);
            app.CloseMessageBox();
            Cancel();
            Assert.False(FlashEnabled);
            Select(new Package(Fault.None), false);
            Cancel();
            Assert.True(FlashEnabled);
        }

        private void Cancel()
        {
            app.SelectFirmware(null);
            // The dialog is closed once the main form is the only open form.
            WaitFor(() => app.Ui(() => Application.OpenForms.Count == 1));
        }

        [Fact]
        public void StartFlash_SendsTheBagToTheDevice()
        {
            // Both the ID and the address are non-null, so no warning box appears before the
            // connect.
            app.Plug(new byte[8], new byte[6]);
            WaitFor(() => app.Text("label_state") == "Connected");
            Package package = new Package(Fault.None);
            Select(package, false);
            app.Click("btn_start_flash");
            Assert.Equal("Update Successfully.Do not unplug USB cable until power LED become green.", app.CloseMessageBox());
            // The device holds every chunk received since command 128, and that equals the body
            // without the file's trailing signature.
            Assert.Equal(package.Body, app.Device.Held);
            Assert.Equal(package.Body.Length.ToString(), app.Text("lb_txed_bytes"));
            Assert.Equal(package.Body.Length, app.Ui(() => app.Control<ProgressBar>("progressBar1").Value));
            WaitFor(() => app.Text("label_state") == "Not Connected");
        }

        [Fact]
        public void StartFlash_WithoutDevice_ReportsNotReady()
        {
            // With no device, USB answers each report with 64 zero bytes, and the program reports
            // that as "cannot be ready".
            app.Unplug();
            Select(new Package(Fault.None), false);
            int mark = app.Text("tb_result").Length;
            app.Click("btn_start_flash");
            WaitFor(() => app.Text("tb_result").Substring(mark).Contains("!Device cannot be ready for update!" + NL + "Error Code:0"));
        }
    }
}
