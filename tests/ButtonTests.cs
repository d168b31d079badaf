/*
 * Clicks the driver and About buttons on the shared window; each driver test only looks at the
 * result text written after the mark it took before clicking.
 */
using Xunit;
using static ueboot_win.Tests.App;

namespace ueboot_win.Tests
{
    [Collection("App")]
    public class ButtonTests
    {
        private readonly App app;

        public ButtonTests(App app)
        {
            this.app = app;
        }

        [Theory]
        [InlineData("btn_ins_drv_old", false, "for 'Universal Embedded Bootloader' by 'Belrarix', vendor id 0xffff, product id 0xf0f0, log level 2;")]
        [InlineData("btn_ins_drv_win7", true, "for 'Milavio AEM-01 Bootloader' by 'Milavio', vendor id 0x5a50, product id 0xffff, log level 0;")]
        public void InstallDriver_ShowsInstallerOutput(string button, bool debug, string driver)
        {
            app.SetDebug(debug);
            int mark = app.Text("tb_result").Length;
            app.Click(button);
            WaitFor(() => app.Text("tb_result").Substring(mark).Contains(driver));
            // Debug is switched back off, because the next test shares the same checkbox.
            app.SetDebug(false);
        }

        [Fact]
        public void About_ShowsDeveloperLicenceAndVersion()
        {
            app.Click("btn_about");
            Assert.Equal("Developed by Belrarix." + NL + "This software licensed under MIT license." + NL + "Version:2.32", app.CloseMessageBox());
        }
    }
}
