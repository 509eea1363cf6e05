/*
 * Holds program-wide settings: the registry paths FunReg uses, the temp folder that downloads go
 * to, and the assembly's display name. FolderTemp stays empty until OdczytStart runs, so
 * OdczytStart must be called before any download. Program.Main does this first.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace W10
{
    static class ParProg //---> Parametry programu
    {
        // ############################### Procedury #############################################################
        public static void OdczytStart()
        {
            // GetTempPath ends with a separator, so this gives the temp folder, then a ProductName
            // folder, then a trailing separator. dlgUpdate appends file names to it directly.
            FolderTemp = Path.GetTempPath() + Application.ProductName + Path.DirectorySeparatorChar;
            if (!System.IO.Directory.Exists(FolderTemp))
            {
                Directory.CreateDirectory(FolderTemp);
            }
        }

        public static string ProductName
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                // Used when there is no AssemblyTitle attribute or its title is empty.
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }
        // ############################### Definicje Sciezki aktualizacja #############################################################
        public static string KluczProgramu = "Software\\Alnenia Software\\W10 Desktop";
        /// <summary>
        /// Static initializers run in textual order, so KluczProgramu is set before this line. If
        /// the two were swapped, KluczBazy would be just "\Bazy danych".
        /// </summary>
        public static string KluczBazy = KluczProgramu + "\\Bazy danych";
        public static string FolderTemp = "";
        public static string DownloadFolder = @"http://www.seldarel.example/download/update";
    }
}
