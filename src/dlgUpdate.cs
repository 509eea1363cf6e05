/*
 * Downloads an installer for one program and starts it. If arguments are given, Load takes the
 * program name from the first one and begins at once. With none, Load looks for a known executable
 * in the startup folder, and the button press builds its own argument array. OdczytPoczatkowe
 * takes the file name and URL from that program's registry subkey, and PobierzPlik starts an
 * asynchronous WebClient download into ParProg.FolderTemp. ProgressChanged moves the progress bar,
 * and Completed runs the downloaded file and exits the application, or reports the problem and
 * closes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace W10
{
    public partial class dlgUpdate : Form
    {
        private string akt_program = "";
        private string akt_html = "";
        private string akt_plik_tmp = "";
        private string program_nazwa = "";
        /// <summary>
        /// OdczytPoczatkowe reads index 2 as the mode, so any array passed in needs at least three
        /// entries.
        /// </summary>
        private string[] parametry = new string[0];

        public dlgUpdate(string[] args)
        {
            InitializeComponent();
            parametry = args;
        }
        private void butAnuluj_Click(object sender, EventArgs e)
        {
            if (butAnuluj.Text == "Pobierz")
            {
                // Capitalises the first letter, so "kasa" becomes "Kasa", the registry subkey
                // name. The button reads "Pobierz" only when txtprogram is non-empty, so Substring
                // has a first character.
                akt_program = txtprogram.Text.Substring(0, 1).ToUpper() + txtprogram.Text.Substring(1);
                // The mode "update" selects the "Update plik" and "Update url" values.
                parametry = new string[] { akt_program, "", "update" };
                OdczytPoczatkowe();
            }
            else
            {
                Close();
            }
        }

        private void dlgUpdate_Load(object sender, EventArgs e)
        {

            if (parametry.Length > 0)
            {
                akt_program = parametry[0];
                txtprogram.Text = akt_program;
                labAppWersja.Text = "Aktualizator oprogramowania, wersja " + Application.ProductVersion;
                // Hidden while loading. OdczytPoczatkowe shows the form again once work starts.
                this.Hide();
                OdczytPoczatkowe();
            }
            else
            {
                String stPath = Application.StartupPath;
                string[] dir = System.IO.Directory.GetFiles(stPath, "*.exe");
                // Searched only when the folder holds more than one .exe. The first of the three
                // names found, in GetFiles order, wins. The match is exact and case-sensitive.
                if (dir.Length > 1)
                {
                    for (int nx = 0; nx < dir.Length; nx++)
                    {
                        string tmp = System.IO.Path.GetFileName(dir[nx]);
                        if (tmp=="audyty.exe" | tmp == "kasa.exe" | tmp == "sekretariat.exe")
                        {
                            txtprogram.Text = tmp.Replace(".exe", "");
                            break;
                        }
                    }                   
                }
                // With no match, the dialog cannot proceed and closes after explaining how to
                // start it correctly.
                if (txtprogram.Text.Length > 0)
                {
                    butAnuluj.Text = "Pobierz";
                    labProgres.Text = "Klinij Pobierz, aby rozpocząć pobieranie aktualizacji";
                }

                else
                {
                    MessageBox.Show("Błędne parametry wejściowe lub w folderze programu brak aplikacji do aktualizowania. Program aktualizacyjny nie może zostać uruchomiony. Uruchom program z aktualizowanego programu - menu Narzędzia, polecenie Aktualizuj program.", "Aktualizotor oprogramowania", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }
        }
        //************************ Procedury pobierania aktualizacji *********************************
        private void OdczytPoczatkowe()
        {
            Cursor.Current = Cursors.WaitCursor;
            butAnuluj.Text = "Anuluj";
            this.Show();
            this.Update();
            //---> Odczyt plikow
            try
            {
                string wersja = FunReg.ProgSubKeyRead(program_nazwa, "Wersja programu", "");
                string plik_exe = "";
                string url = "";

                // Fewer than three arguments make this throw; the catch reports it and closes. Any
                // value other than "download" is treated as update.
                if (parametry[2] == "download")
                {
                    labProgres.Text = "aktualizacji";
                    // Strips the prefix, so "W10 Kasa" reads subkey "Kasa".
                    akt_program = akt_program.Replace("W10 ", "");
                    plik_exe = FunReg.ProgSubKeyRead(akt_program, "Download plik", "");
                    url = FunReg.ProgSubKeyRead(akt_program, "Download url", "");
                }
                else //update
                {
                    labProgres.Text = "Pobieranie aktualizacji...";
                    akt_program = akt_program.Replace("W10 ", "");
                    plik_exe = FunReg.ProgSubKeyRead(akt_program, "Update plik", "");
                    url = FunReg.ProgSubKeyRead(akt_program, "Update url", "");
                }
                // If both registry values are missing, this gives "/", which the Uri constructor
                // rejects as relative, and the catch reports the error.
                akt_html = url + "/" + plik_exe;
                akt_plik_tmp = ParProg.FolderTemp + plik_exe;
                // Returns at once. The rest happens in Completed, raised on the UI thread.
                PobierzPlik(akt_html, akt_plik_tmp);
            }
            catch (Exception ext)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(null, "Błąd aktualizatora: " + ext.Message, "Aktualizator", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }

        private bool PobierzPlik(string plik_html, string plik_tmp)
        {
            this.BringToFront();
            WebClient netclient = new WebClient();
            netclient.DownloadFileCompleted += Completed;
            netclient.DownloadProgressChanged += ProgressChanged;
            // The target path is FolderTemp plus the file name, and the download overwrites any
            // file already there.
            netclient.DownloadFileAsync(new System.Uri(plik_html), plik_tmp);
            return true;
        }

        #region Internet Easy Download Progress Changed

        void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            double bytesIn = double.Parse(e.BytesReceived.ToString());
            // TotalBytesToReceive is -1 when the server sends no length, so the guard below skips
            // updates. For example, 512 of 2048 bytes gives 25.
            double totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
            if (totalBytes > 0)
            {
                double percentage = bytesIn / totalBytes * 100;
                // The truncated percentage fits the progress bar's default range of 0 to 100.
                progressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
            }
        }
        #endregion
        #region Internet Easy Download Completed
        void Completed(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                this.Hide();
                this.Update();
                // Checked again because the message below assumes the file can disappear after a
                // successful download.
                if (File.Exists(akt_plik_tmp))
                {
                    try
                    {
                        // Passes a fixed argument string to the downloaded file. A failure to
                        // start is ignored, and the application exits either way.
                        System.Diagnostics.Process.Start(akt_plik_tmp, "\" /SILENT \"");

                    }
                    catch
                    {
                    }
                    Application.Exit();
                }
                else
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(null, "Brak pliku aktualizacji: " + akt_plik_tmp + ". Jeżeli masz zainstalowany program antywirusowy to zezwój na pobieranie pliku: " + akt_program, "Aktualizator", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                }
            }
            else
            {
                Cursor.Current = Cursors.Default;
                this.Hide();
                // Errors include network failures and an unwritable target path. The dialog then
                // closes without running anything.
                MessageBox.Show(null, "Błąd pobierania aktualizacji: " + e.Error.Message, "Aktualizator",MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
        }
        #endregion
        #region forms

        private void dlgUpdate_Shown(object sender, EventArgs e)
        {
            // Forces a repaint right after the form first appears.
            this.Update();
        }
        #endregion

    }
}
