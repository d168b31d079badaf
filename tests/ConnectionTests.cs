using Xunit;
using static ueboot_win.Tests.App;

namespace ueboot_win.Tests
{
    [Collection("App")]
    public class ConnectionTests
    {
        /// <summary>
        /// The program prints these bytes in order as uppercase hex, so the result text reads
        /// 123456789ABCDEF0.
        /// </summary>
        private static readonly byte[] Id = { 0x12, 0x34, 0x56, 0x78, 0x9a, 0xbc, 0xde, 0xf0 };
        private static readonly byte[] Address = { 0xa1, 0xb2, 0xc3, 0xd4, 0xe5, 0xf6 };
        private readonly App app;

        public ConnectionTests(App app)
        {
            this.app = app;
        }

        [Fact]
        public void Start_OpensWindowAndListens()
        {
            Assert.Equal("Firmware Updater", app.Ui(() => app.Form.Text));
            WaitFor(() => app.Text("tb_result").Contains("Device Connected"));
        }

        [Fact]
        public void Connect_ShowsIdAndAddress()
        {
            app.Plug(Id, Address);
            WaitFor(() => app.Text("label_state") == "Connected");
            Assert.Contains("Device Connected" + NL + "ID:123456789ABCDEF0 Device Address:A1B2C3D4E5F6" + NL, app.Text("tb_result"));
        }

        [Fact]
        public void Connect_WithoutAddress_WarnsAndStillConnects()
        {
            app.Plug(Id, null);
            // The warning box is modal and comes before the state turns Connected, so it has to be
            // closed first.
            Assert.Equal("Device not support bb address", app.CloseMessageBox());
            WaitFor(() => app.Text("label_state") == "Connected");
            // With no address the line ends right after "Device Address:".
            Assert.EndsWith("ID:123456789ABCDEF0 Device Address:" + NL, app.Text("tb_result"));
        }

        [Fact]
        public void Connect_WithoutInfo_LeavesStateAsItWas()
        {
            app.Plug(null, Address);
            Assert.Equal("Device has no info,Firmware Flash Disabled", app.CloseMessageBox());
            // Plug's Unplug has already made the state Not Connected, and a device with no info
            // block leaves it there.
            Assert.Equal("Not Connected", app.Text("label_state"));
        }

        [Fact]
        public void Disconnect_ShowsNotConnected()
        {
            app.Plug(Id, Address);
            WaitFor(() => app.Text("label_state") == "Connected");
            // Present is set directly instead of calling Unplug, so the test waits on the label
            // itself.
            app.Device.Present = false;
            WaitFor(() => app.Text("label_state") == "Not Connected");
        }
    }
}
