// Example: a form hosting BelneDex's LaserDiscoveryCtrl. Under Mono the scanner SDK is the
// stand-in in stubs/ScanPack, which reports the scanners named in SCANPACK_SCANNERS.
// With --exit-after-list it prints the listed scanners and closes.
using System;
using System.Linq;
using System.Windows.Forms;
using BelneDex;

namespace BelneDexExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form { Text = "Laser discovery", Width = 420, Height = 260 };
            LaserDiscoveryCtrl ctrl = new LaserDiscoveryCtrl { Dock = DockStyle.Fill };
            ctrl.EvrariaScannerLocked += (s, e) => Console.WriteLine("Locked: " + ((EvrariaScannerLockedEventArgs)e).ScannerName);
            ctrl.EvrariaScannerUnLocked += (s, e) => Console.WriteLine("Unlocked: " + ((EvrariaScannerUnLockedEventArgs)e).ScannerName);
            ctrl.ScanPackError += (s, e) => Console.WriteLine("ScanPack error " + ((EvrariaScannerScanPackErrorEventArgs)e).ScanPackError + ": " + ((EvrariaScannerScanPackErrorEventArgs)e).ScannerName);
            form.Controls.Add(ctrl);

            // Print the names once the control's discovery pass has filled its grid.
            DataGridView grid = (DataGridView)ctrl.Controls.Find("dgvScanners", true).First();
            Timer timer = new Timer { Interval = 500 };
            timer.Tick += (s, e) =>
            {
                if (grid.Rows.Count == 0)
                    return;
                timer.Stop();
                Console.WriteLine("Listed: " + string.Join(", ", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value + " (" + r.Cells["Status"].Value + ")")));
                if (args.Contains("--exit-after-list"))
                    form.Close();
            };
            timer.Start();
            Application.Run(form);
        }
    }
}
