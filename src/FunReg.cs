/*
 * Reads and writes string settings in the current user's registry, under the program key
 * ParProg.KluczProgramu and under one subkey per database below ParProg.KluczBazy. The ProgKey
 * methods handle values directly under the program key or under one named child of it. The BaseKey
 * methods treat each child of the database key as one saved database definition, and pass its
 * password through FunHas.HasloKoduj before writing and FunHas.HasloDekoduj after reading.
 * Renaming is a recursive copy to the new name followed by deleting the old tree. Every public
 * method catches exceptions, shows a warning dialog and returns false or the given default, so
 * callers learn of failure only through return values.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace W10
{
    /// <summary>
    /// Only static members. Every method opens its own keys and shares no handles.
    /// </summary>
    class FunReg
    {
        //********************** Ustawienia programu *************************************
        public static bool ProgKeySave(string par_nazwa, string par_wartosc)
        {
            try
            {
                // Opened writable. This method does not create the key, so it returns false until
                // ProgKeyCreate or ProgSubKeySave has made it. CreateSubKey in those methods also
                // creates missing parent keys.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczProgramu, true);
                if (rk != null)
                {
                    // Always written as a string value, which matches the (string) casts in every
                    // reader here.
                    rk.SetValue(par_nazwa, par_wartosc, RegistryValueKind.String);
                    rk.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd zapisu danych do rejestru. " + ParProg.KluczProgramu, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static string ProgKeyRead(string par_nazwa, string par_default)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczProgramu);
                if (rk != null)
                {
                    // par_default is returned only when the value name is absent. A value of
                    // another kind, such as DWORD, fails the cast and reaches the catch, which
                    // also returns par_default after a dialog.
                    return (string)rk.GetValue(par_nazwa, par_default);
                }
                else
                {
                    return par_default;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd zapisu do rejestrów", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return par_default;
            }
        }

        public static bool ProgSubKeySave(string par_subkey, string par_nazwa, string par_wartosc)
        {
            // For example, subkey "kasa" gives KluczProgramu + "\kasa". The readers build the path
            // the same way, so both sides must agree on the subkey name.
            string key = ParProg.KluczProgramu + @"\" + par_subkey;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(key, true);
                if (rk == null)
                {
                    // CreateSubKey opens the key writable and creates any missing parents, so this
                    // works even before the program key exists.
                    rk = Registry.CurrentUser.CreateSubKey(key);
                }
                if (rk != null)
                {
                    rk.SetValue(par_nazwa, par_wartosc, RegistryValueKind.String);
                    rk.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd zapisu do rejestrów", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static string ProgSubKeyRead(string par_subkey, string par_nazwa, string par_default)
        {
            string key = ParProg.KluczProgramu + @"\" + par_subkey;
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(key);
                if (rk != null)
                {
                    // Same rules as ProgKeyRead: the default comes back for a missing subkey, a
                    // missing value, or a value that is not a string.
                    return (string)rk.GetValue(par_nazwa, par_default);
                }
                else
                {
                    return par_default;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd zapisu do rejestrów", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return par_default;
            }
        }

        public static bool ProgKeyCreate()
        {
            try
            {
                // Opened only to test that the key exists. The handle is closed before the
                // database key is handled.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczProgramu);
                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(ParProg.KluczProgramu);
                }
                rk.Close();
                // KluczBazy lies below KluczProgramu (see ParProg), so after the first step only
                // the last level can be missing.
                rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy);
                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(ParProg.KluczBazy);
                }
                rk.Close();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd rejestu", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        //********************** Definiowane bazy danych *************************************
        public static bool BaseKeySave(string baza_nazwa, string par_nazwa, string par_wartosc)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy, true);
                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(ParProg.KluczBazy);
                }
                // Each database is one subkey named by baza_nazwa, created on first save. Values
                // stored here are read back through BaseKeyRead.
                RegistryKey bk = rk.OpenSubKey(baza_nazwa, true);
                if (bk == null)
                {
                    bk = rk.CreateSubKey(baza_nazwa);
                }
                bk.SetValue(par_nazwa, par_wartosc, RegistryValueKind.String);
                rk.Close();
                bk.Close();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd zapisu do rejestrów bazy", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static bool BaseKeySaveLogin(string par_nazwa, string par_rodzaj, string par_lokalizacja, string par_baza, string par_auth, string par_login, string par_haslo)
        {
            try
            {
                // Encrypted before anything is opened. If encryption fails, HasloKoduj returns ""
                // after its own dialog, an empty Haslo is stored, and the method still returns
                // true.
                par_haslo = FunHas.HasloKoduj(par_haslo);
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy, true);
                if (rk == null)
                {
                    rk = Registry.CurrentUser.CreateSubKey(ParProg.KluczBazy);
                }
                RegistryKey bk = rk.OpenSubKey(par_nazwa, true);
                if (bk == null)
                {
                    bk = rk.CreateSubKey(par_nazwa);
                }
                // These value names must match those read in BaseKeyReadLogin. That method also
                // reads "Ukryj", which is not written here, so it reads back as "" unless another
                // writer such as BaseKeySave has set it.
                bk.SetValue("Rodzaj", par_rodzaj, RegistryValueKind.String);
                bk.SetValue("Lokalizacja", par_lokalizacja, RegistryValueKind.String);
                bk.SetValue("Nazwa", par_baza, RegistryValueKind.String);
                bk.SetValue("Autentykacja", par_auth, RegistryValueKind.String);
                bk.SetValue("Login", par_login, RegistryValueKind.String);
                bk.SetValue("Haslo", par_haslo, RegistryValueKind.String);
                rk.Close();
                bk.Close();
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd zapisu do rejestrów bazy", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static string BaseKeyRead(string par_baza, string par_nazwa, string par_default)
        {
            // Starts at the default, so a missing database key or database subkey falls through to
            // return it unchanged.
            string result = par_default;

            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy);
                if (rk != null)
                {
                    RegistryKey bk = rk.OpenSubKey(par_baza);
                    if (bk != null)
                    {
                        result = (string)bk.GetValue(par_nazwa, par_default);
                        bk.Close();
                        rk.Close();
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd odczytu rejestrów", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return par_default;
            }
        }

        public static bool BaseKeyReadLogin(string par_nazwa, ref string par_ukryj, ref string par_rodzaj, ref string par_lokalizacja, ref string par_baza, ref string par_auth,
            ref string par_login, ref string par_haslo)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy);
                if (rk != null)
                {
                    RegistryKey bk = rk.OpenSubKey(par_nazwa);
                    // The ref parameters are assigned only when the database subkey exists. On a
                    // false return they keep the caller's values.
                    if (bk != null)
                    {
                        par_ukryj = (string)bk.GetValue("Ukryj", "");
                        par_rodzaj = (string)bk.GetValue("Rodzaj", "");
                        par_lokalizacja = (string)bk.GetValue("Lokalizacja", "");
                        par_baza = (string)bk.GetValue("Nazwa", "");
                        par_auth = (string)bk.GetValue("Autentykacja", "");
                        par_login = (string)bk.GetValue("Login", "");
                        par_haslo = (string)bk.GetValue("Haslo", "");
                        // A value that fails decryption becomes "#blad#" rather than an exception,
                        // and the method still returns true.
                        par_haslo = FunHas.HasloDekoduj(par_haslo);
                        bk.Close();
                        rk.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd odczytu rejestrów", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static bool BaseKeyReadZrodlo(string par_nazwa, ref string par_folder, ref string par_domena, ref string par_login, ref string par_haslo)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy);
                if (rk != null)
                {
                    RegistryKey bk = rk.OpenSubKey(par_nazwa);
                    if (bk != null)
                    {
                        // Read from the same database subkey as the login values. The stored
                        // password is decoded with HasloDekoduj, so it is expected in HasloKoduj
                        // form.
                        par_folder = (string)bk.GetValue("Folder dokumentow", "");
                        par_domena = (string)bk.GetValue("Folder domena", "");
                        par_login = (string)bk.GetValue("Folder user", "");
                        par_haslo = (string)bk.GetValue("Folder haslo", "");
                        par_haslo = FunHas.HasloDekoduj(par_haslo);
                        bk.Close();
                        rk.Close();
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd odczytu rejestrów", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static bool BaseKeyRename(string par_old_nazwa, string par_new_nazwa)
        {
            // Equal names return at once. Otherwise CopyKey would copy the key onto itself, and
            // DeleteSubKeyTree would then delete the only copy.
            if (par_old_nazwa == par_new_nazwa)
            {
                return true;
            }
            try
            {
                // Opened writable because the rename creates and deletes subkeys of this key.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy, true);
                if (rk != null)
                {
                    // A missing old name still returns true: CopyKey creates an empty new subkey,
                    // reports false, and nothing is deleted.
                    FunReg.RenameSubKey(rk, par_old_nazwa, par_new_nazwa);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd rejestru", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static bool BaseKeyEnum(ref string[] tab_baz)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy);
                if (rk != null)
                {
                    // The subkey names are the database names. If the database key is missing,
                    // tab_baz is left as passed in and false is returned.
                    tab_baz = rk.GetSubKeyNames();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd rejestru", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        public static bool BaseKeyDelete(string par_nazwa)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(ParProg.KluczBazy, true);
                if (rk != null)
                {
                    // Checked first because DeleteSubKey throws for a missing name. A missing
                    // database still counts as success. DeleteSubKey also refuses a subkey that
                    // has children of its own, and that case ends in the catch.
                    RegistryKey bk = rk.OpenSubKey(par_nazwa);
                    if (bk != null)
                    {
                        rk.DeleteSubKey(par_nazwa);
                    }
                    rk.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Błąd rejestru", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        private static bool RenameSubKey(RegistryKey parentKey, string subKeyName, string newSubKeyName)
        {
            // The old key is deleted only after a successful copy, so a missing source loses
            // nothing. DeleteSubKeyTree removes the old key together with all its children.
            if (CopyKey(parentKey, subKeyName, newSubKeyName))
            {
                parentKey.DeleteSubKeyTree(subKeyName);
            }
            return true;
        }

        private static bool CopyKey(RegistryKey parentKey, string keyNameToCopy, string newKeyName)
        {
            //Create new key
            RegistryKey destinationKey = parentKey.CreateSubKey(newKeyName);

            //Open the sourceKey we are copying from
            RegistryKey sourceKey = parentKey.OpenSubKey(keyNameToCopy);

            // The destination already exists at this point, so a missing source leaves an empty
            // new key behind.
            if (sourceKey != null)
            {
                RecurseCopyKey(sourceKey, destinationKey);
                return true;
            }
            else
            {
                return false;
            }
        }

        private static void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destinationKey)
        {
            //copy all the values
            foreach (string valueName in sourceKey.GetValueNames())
            {
                object objValue = sourceKey.GetValue(valueName);
                // The original value kind is kept, so DWORD or binary values are copied as such
                // rather than turned into strings.
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destinationKey.SetValue(valueName, objValue, valKind);
            }

            //For Each subKey 
            //Create a new subKey in destinationKey 
            //Call myself
            foreach (string sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                // Depth-first: each child is fully copied before its next sibling, so nesting of
                // any depth is reproduced.
                RegistryKey sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName);
                RegistryKey destSubKey = destinationKey.CreateSubKey(sourceSubKeyName);
                RecurseCopyKey(sourceSubKey, destSubKey);
            }
        }

    }
}
