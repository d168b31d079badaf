using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Usb.Net.Windows;
using Xunit;

namespace ueboot_win.Tests
{
    /// <summary>
    /// Test classes in one collection share the fixture and never run in parallel.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<App>
    {
    }

    /// <summary>
    /// The one running program that the tests share, started as Program.Main starts it on an STA
    /// thread of its own, with the stand-in bootloader on the bus.
    /// </summary>
    public class App : IDisposable
    {
        public static readonly string NL = Environment.NewLine;
        public readonly BootloaderDevice Device = BootloaderDevice.Current;
        public readonly MainForm Form;
        private int disconnects;

        public App()
        {
            // Main is invoked with no arguments, so it must take no parameters.
            MethodInfo main = typeof(MainForm).Assembly.GetType("ueboot_win.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Thread ui = new Thread(() => main.Invoke(null, null)) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            WaitFor(() => Application.OpenForms.OfType<MainForm>().Any(f => f.Visible));
            Form = Application.OpenForms.OfType<MainForm>().First();
            // Reads MainForm's private static USB field to count the disconnects that the program
            // itself has seen.
            USB usb = (USB)typeof(MainForm).GetField("USB", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            usb.DeviceDisconnected += (sender, e) => disconnects++;
        }

        /// <summary>
        /// Returns at once if the condition already holds; otherwise it checks every 100 ms and
        /// throws after 300 sleeps, about 30 seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                if (i == 300)
                {
                    throw new TimeoutException();
                }
                Thread.Sleep(100);
            }
        }

        public T Ui<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        /// <summary>
        /// Searches only the form's direct children; an unknown name gives null.
        /// </summary>
        public T Control<T>(string name) where T : Control
        {
            return (T)Form.Controls[name];
        }

        public string Text(string control)
        {
            return Ui(() => Control<Control>(control).Text);
        }

        public void Click(string button)
        {
            Form.BeginInvoke((Action)(() => Control<Button>(button).PerformClick()));
        }

        public void SetDebug(bool on)
        {
            // The assignment is an expression of type bool, so it fits Ui's Func<T>.
            Ui(() => Control<CheckBox>("cb_debug").Checked = on);
        }

        /// <summary>Takes the stand-in off the bus and waits until the program has seen it go.</summary>
        public void Unplug()
        {
            if (Device.Present)
            {
                // Snapshotting the count first means only a disconnect after this point ends the
                // wait.
                int seen = disconnects;
                Device.Present = false;
                WaitFor(() => disconnects > seen);
            }
        }

        /// <summary>Puts the stand-in on the bus anew with this ID and address (null: none).</summary>
        public void Plug(byte[] id, byte[] address)
        {
            Unplug();
            Device.Id = id;
            Device.Address = address;
            Device.Present = true;
        }

        /// <summary>Waits for the open message box, closes it and returns its text.</summary>
        public string CloseMessageBox()
        {
            Form box = WaitForDialog("MessageBoxForm");
            string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Invoke((Action)box.Close);
            // Waiting until the box has left OpenForms keeps the next dialog search from finding
            // it again.
            WaitFor(() => !Ui(() => Application.OpenForms.Cast<Form>().Contains(box)));
            return text;
        }

        /// <summary>Clicks '...' and, in the Open dialog, types the path and clicks Open (null: Cancel).</summary>
        public void SelectFirmware(string path)
        {
            Click("btn_sel_fw_file");
            Form dialog = WaitForDialog("DialogForm");
            dialog.Invoke((Action)(() =>
            {
                List<Control> controls = All(dialog).ToList();
                // The file name field is taken to be the first visible editable combo box of the
                // Open dialog.
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.Visible).Text = path;
                // Ampersands are stripped because button captions may carry mnemonic markers.
                controls.OfType<Button>().First(b => b.Text.Replace("&", "") == (path == null ? "Cancel" : "Open")).PerformClick();
            }));
        }

        private Form WaitForDialog(string typeName)
        {
            Form dialog = null;
            WaitFor(() => (dialog = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible))) != null);
            return dialog;
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Lists every descendant depth-first, each parent ahead of its children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        public void Dispose()
        {
            Form.BeginInvoke((Action)Application.Exit);
        }
    }
}
