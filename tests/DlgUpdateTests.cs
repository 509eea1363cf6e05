/*
 * Drives the dlgUpdate window end to end against a local HttpListener that answers each request
 * from the pliki dictionary. Each test saves a program's update settings through Program, fills
 * pliki, then runs the window with Uruchom, which closes any message box and returns its caption,
 * so an empty list means the window finished without telling the user anything. Dispose stops the
 * server and removes the registry keys and downloaded files that were recorded. Tests run one at a
 * time because they share the registry, the temp folder and the open forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace W10
{
    public class DlgUpdateTests : IDisposable
    {
        // a server that takes the connection and never answers: the download hangs until Anuluj
        static readonly TcpListener milczacy = new TcpListener(IPAddress.Loopback, 0);
        readonly HttpListener serwer = new HttpListener();
        /// <summary>
        /// Keys are request paths without the leading slash. For example, a Download url of url +
        /// "/pelny" with file test-full.exe is looked up as "pelny/test-full.exe".
        /// </summary>
        readonly Dictionary<string, byte[]> pliki = new Dictionary<string, byte[]>();
        /// <summary>
        /// Program names whose registry keys Dispose deletes.
        /// </summary>
        readonly List<string> programy = new List<string>();
        /// <summary>
        /// Full paths in ParProg.FolderTemp that Dispose deletes; File.Delete does not throw when a
        /// file is absent.
        /// </summary>
        readonly List<string> pobrane = new List<string>();
        readonly string url;

        public DlgUpdateTests()
        {
            // Called before any registry or folder setting is used.
            ParProg.OdczytStart();
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the HttpListener can take that port.
            var wolny = new TcpListener(IPAddress.Loopback, 0);
            wolny.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)wolny.LocalEndpoint).Port;
            wolny.Stop();
            serwer.Prefixes.Add(url + "/");
            serwer.Start();
            // A background thread, so a blocked GetContext does not keep the test process alive.
            new Thread(Serwuj) { IsBackground = true }.Start();
        }

        void Serwuj()
        {
            try
            {
                while (true)
                {
                    // Throws once Dispose closes serwer, which ends the loop through the catch
                    // below.
                    HttpListenerContext ctx = serwer.GetContext();
                    byte[] dane;
                    // Unknown paths get 404, which the error test uses to reach the window's
                    // failure message.
                    if (pliki.TryGetValue(ctx.Request.Url.AbsolutePath.TrimStart('/'), out dane))
                        ctx.Response.OutputStream.Write(dane, 0, dane.Length);
                    else
                        ctx.Response.StatusCode = 404;
                    // Closing the response sends it; without this the client would keep waiting.
                    ctx.Response.Close();
                }
            }
            catch (Exception) { } // serwer zatrzymany
        }

        /// <summary>
        /// Records the name and the expected download path for cleanup before saving the "Update
        /// plik" and "Update url" values, and returns the name so it can be passed on.
        /// </summary>
        string Program(string nazwa, string plik, string plik_url)
        {
            programy.Add(nazwa);
            pobrane.Add(ParProg.FolderTemp + plik);
            FunReg.ProgSubKeySave(nazwa, "Update plik", plik);
            FunReg.ProgSubKeySave(nazwa, "Update url", plik_url);
            return nazwa;
        }

        public void Dispose()
        {
            serwer.Close();
            foreach (string program in programy)
                Registry.CurrentUser.DeleteSubKeyTree(ParProg.KluczProgramu + "\\" + program, false);
            foreach (string plik in pobrane)
                File.Delete(plik);
        }

        // an installer that writes the arguments it was started with to plik_znacznik
        static byte[] Instalator(string plik_znacznik)
        {
            // Compiles a small program into a unique temp file, keeps its bytes for the server and
            // deletes the file; the marker path is placed inside a verbatim string literal.
            string exe = Path.GetTempPath() + Guid.NewGuid().ToString("N") + ".exe";
            new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = exe },
                "class I { static void Main(string[] a) { System.IO.File.WriteAllText(@\"" + plik_znacznik + "\", string.Join(\"|\", a)); } }");
            byte[] dane = File.ReadAllBytes(exe);
            File.Delete(exe);
            return dane;
        }

        // Runs the window as Program.Main does; closes the message boxes it opens and gives their captions.
        // klik acts on the window once it is shown.
        static List<string> Uruchom(dlgUpdate okno, Action<Button> klik = null)
        {
            var okna = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it can close forms and press
            // buttons while Application.Run is pumping messages.
            var zegar = new System.Windows.Forms.Timer { Interval = 300 };
            zegar.Tick += (s, e) =>
            {
                // Copied to a list first because closing a form changes Application.OpenForms
                // while it is being enumerated.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is dlgUpdate)).ToList())
                {
                    okna.Add(f.Text);
                    f.Close();
                }
                if (klik != null && okno.Visible)
                {
                    // klik is cleared before it runs so later ticks never act on the window twice.
                    Action<Button> teraz = klik;
                    klik = null;
                    // Only direct children of the window are searched; the test reads this
                    // button's text to see what it currently offers.
                    teraz((Button)okno.Controls.Find("butAnuluj", false)[0]);
                }
            };
            zegar.Start();
            // Returns only when okno closes, whether by itself or through the button.
            Application.Run(okno);
            zegar.Dispose();
            return okna;
        }

        [Fact]
        public void StartedByAProgramDownloadsTheUpdateOrTheDownloadFileFromItsSettings()
        {
            string program = Program("Test" + Guid.NewGuid().ToString("N"), "test-setup.exe", url);
            FunReg.ProgSubKeySave(program, "Download plik", "test-full.exe");
            FunReg.ProgSubKeySave(program, "Download url", url + "/pelny");
            pobrane.Add(ParProg.FolderTemp + "test-full.exe");
            pobrane.Add(ParProg.FolderTemp + "uruchomiony.txt");
            pliki["test-setup.exe"] = Instalator(ParProg.FolderTemp + "uruchomiony.txt");
            pliki["pelny/test-full.exe"] = new byte[] { 4, 5 };

            // Arguments are "W10 " plus the program name, an empty second value and the mode
            // "update".
            Assert.Empty(Uruchom(new dlgUpdate(new[] { "W10 " + program, "", "update" })));
            Assert.Equal(pliki["test-setup.exe"], File.ReadAllBytes(ParProg.FolderTemp + "test-setup.exe"));
            // The installer runs as its own process, so the marker is polled for up to 100 × 100
            // ms = 10 seconds.
            for (int i = 0; i < 100 && !File.Exists(ParProg.FolderTemp + "uruchomiony.txt"); i++)
                Thread.Sleep(100);
            // The installer's arguments, joined by "|", must be exactly " /SILENT ".
            Assert.Equal(" /SILENT ", File.ReadAllText(ParProg.FolderTemp + "uruchomiony.txt"));

            Assert.Empty(Uruchom(new dlgUpdate(new[] { "W10 " + program, "", "download" })));
            Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(ParProg.FolderTemp + "test-full.exe"));
        }

        [Fact]
        public void StartedByHandBesideKasaOffersPobierzWhichDownloadsKasasUpdate()
        {
            // An empty kasa.exe beside the application makes a start without arguments offer Kasa.
            string kasa = Path.Combine(Application.StartupPath, "kasa.exe");
            File.WriteAllText(kasa, "");
            try
            {
                Program("Kasa", "kasa-setup.exe", url);
                pliki["kasa-setup.exe"] = new byte[] { 7 };
                string oferta = "";

                // The same butAnuluj button is expected to read "Pobierz" here and "Anuluj" while
                // a download waits.
                Assert.Empty(Uruchom(new dlgUpdate(new string[0]), przycisk =>
                {
                    oferta = przycisk.FindForm().Controls.Find("txtprogram", false)[0].Text + " " + przycisk.Text;
                    przycisk.PerformClick();
                }));
                Assert.Equal("kasa Pobierz", oferta);
                Assert.Equal(new byte[] { 7 }, File.ReadAllBytes(ParProg.FolderTemp + "kasa-setup.exe"));
            }
            finally
            {
                // Removed even on failure, since the no-arguments error case needs no known
                // program beside it.
                File.Delete(kasa);
            }
        }

        [Fact]
        public void ErrorPathsTellTheUserAndCloseTheWindow()
        {
            // no arguments and no known program beside it
            Assert.Equal(new[] { "Aktualizotor oprogramowania" }, Uruchom(new dlgUpdate(new string[0])));

            // the server has no such file
            string program = Program("Test" + Guid.NewGuid().ToString("N"), "brak.exe", url);
            Assert.Equal(new[] { "Aktualizator" }, Uruchom(new dlgUpdate(new[] { "W10 " + program, "", "update" })));

            // no settings for the program
            Assert.Equal(new[] { "Aktualizator" }, Uruchom(new dlgUpdate(new[] { "W10 Test" + Guid.NewGuid().ToString("N"), "", "update" })));

            // Anuluj while the download waits
            milczacy.Start();
            // milczacy accepts connections through its backlog but never reads or answers, so the
            // download stalls until the button is pressed.
            program = Program("Test" + Guid.NewGuid().ToString("N"), "czeka.exe", "http://127.0.0.1:" + ((IPEndPoint)milczacy.LocalEndpoint).Port);
            var okno = new dlgUpdate(new[] { "W10 " + program, "", "update" });
            string tekst = "";
            Assert.Empty(Uruchom(okno, przycisk => { tekst = przycisk.Text; przycisk.PerformClick(); }));
            Assert.Equal("Anuluj", tekst);
            // Cancelling must close and dispose the window, not only stop the download.
            Assert.True(okno.IsDisposed);
        }
    }
}
