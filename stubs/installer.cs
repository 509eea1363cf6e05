// Stand-in for a W10 Desktop program's installer, served by stubs/w10-desktop.sh as the program's
// update file. It installs nothing: it appends one line, with the time and the arguments it was
// started with, to w10-installer.log in the temp folder.
using System;
using System.IO;

class Installer
{
    static void Main(string[] args)
    {
        File.AppendAllText(Path.Combine(Path.GetTempPath(), "w10-installer.log"),
            DateTime.Now.ToString("s") + " installer started, arguments: [" + string.Join("] [", args) + "]" + Environment.NewLine);
    }
}
