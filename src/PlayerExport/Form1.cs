using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PlayerExport
{
    /// <summary>
    /// Writes the player package of a scene: OUTPUT/player/NAME holding a copy of the running
    /// program (executable, libraries and Data folder, without the licence and settings files) and
    /// the scene as NAME.bin. It removes the temporary scene files, shows what it wrote with an OK
    /// button and, with the toggle set, opens a new e-mail naming the package.
    /// </summary>
    public class Form1 : Form
    {
        private static readonly string[] leftOut = { "presenter.license", "editorSettings.dat", "playerSettings.dat", "menuSettings.dat" };
        public string PackageFolder { get; private set; }
        public string MailTo { get; private set; }

        public Form1(string binFile, bool toggle)
        {
            string scene = Path.GetFileName(binFile);
            string name = scene.Substring(0, scene.IndexOf("§temp§"));
            PackageFolder = Path.Combine(Path.Combine("OUTPUT", "player"), name);
            if (Directory.Exists(PackageFolder)) Directory.Delete(PackageFolder, true);
            copyFiles(AppDomain.CurrentDomain.BaseDirectory, PackageFolder);
            copyFolder(UnityEngine.Application.dataPath, Path.Combine(PackageFolder, "Data"));
            File.Copy(binFile, Path.Combine(PackageFolder, name + ".bin"), true);
            File.Delete(binFile);
            string prs = binFile.Substring(0, binFile.Length - ".bin".Length);
            if (File.Exists(prs)) File.Delete(prs);

            UnityEngine.Debug.Log("player written: " + PackageFolder);
            if (toggle)
            {
                MailTo = "mailto:?subject=" + Uri.EscapeDataString(name) + "&body=" + Uri.EscapeDataString(Path.GetFullPath(PackageFolder));
                UnityEngine.Application.OpenURL(MailTo);
            }
            showResult();
        }

        private void copyFiles(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string f in Directory.GetFiles(from))
                if (Array.IndexOf(leftOut, Path.GetFileName(f)) < 0)
                    File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
        }

        private void copyFolder(string from, string to)
        {
            copyFiles(from, to);
            foreach (string d in Directory.GetDirectories(from))
                if (Path.GetFileName(d) != "temp") copyFolder(d, Path.Combine(to, Path.GetFileName(d)));
        }

        /// <summary>The window that names the package, closed by its OK button.</summary>
        private void showResult()
        {
            Text = "Player";
            ClientSize = new Size(360, 110);
            Label label = new Label { Text = "Player written to\n" + Path.GetFullPath(PackageFolder), Location = new Point(10, 10), Size = new Size(340, 50) };
            Button ok = new Button { Text = "OK", Location = new Point(140, 70), DialogResult = DialogResult.OK };
            Controls.Add(label);
            Controls.Add(ok);
            AcceptButton = ok;
            ok.Click += (s, e) => Close();
            try { Show(); }
            catch (Exception e) { UnityEngine.Debug.Log("player window not shown: " + e.Message); }
        }
    }
}
