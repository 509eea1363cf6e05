/*
 * Encrypts and decrypts strings, mainly user passwords kept in the registry, and reads one
 * per-user registry value. HasloKoduj and HasloDekoduj wrap the private Encrypt and Decrypt, which
 * run DES in the provider's default CBC mode with PKCS7 padding, using a fixed key constant and a
 * fixed IV, and exchange Base64 text. Encrypt2 and Decrypt2 are a separate TripleDES ECB pair
 * whose key the caller supplies, optionally hashed with MD5. The DES pair catches its own errors,
 * shows a dialog and returns a sentinel string, while the TripleDES pair lets exceptions reach the
 * caller.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace W10
{
    /// <summary>
    /// Has only static members and no fields, so calls share no state.
    /// </summary>
    class FunHas
    {
        //********************** HASŁO/LICENCJA *******************************************
        public static string HasloKoduj(string strText)
        {
            // Must stay identical to the constant in HasloDekoduj, or values saved earlier cannot
            // be decrypted. Only its first 8 characters reach the cipher.
            string strEncrypt = "3?g@&7f8345";
            return Encrypt(strText, strEncrypt);
        }

        public static string HasloDekoduj(string str)
        {
            // An empty stored value returns "" without Base64 decoding, so a missing password
            // reads back empty and no error dialog appears.
            if (str.Length > 0)
            {

                string strEncrypt = "3?g@&7f8345";
                return Decrypt(str, strEncrypt);
            }
            return "";
        }

        private static string Encrypt(string strText, string strEncrypt)
        {
            byte[] byKey = { };
            // Must match the IV in Decrypt byte for byte. With a fixed key and IV, equal
            // plaintexts give equal ciphertexts.
            byte[] IV = { 0xA2, 0x34, 0x53, 0x78, 0x91, 0xAB, 0x11, 0xEA };

            try
            {
                // DES needs an 8-byte key. Substring(0, 8) takes the first 8 characters, which
                // encode to 8 UTF-8 bytes only if all of them are single-byte characters. A
                // constant shorter than 8 characters throws here and ends in the catch.
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrypt.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                byte[] inputByteArray = Encoding.UTF8.GetBytes(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block into ms, so reading ms before it
                // would lose data. For example, 5 input bytes pad to one 8-byte block, which is 12
                // Base64 characters.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception e)
            {
                MessageBox.Show(null, "Błąd szyfrowania hasła. " + strText + "/" + strEncrypt + ". " + e.Message, "Błąd szyfrowania hasła", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The caller gets "" instead of an exception. HasloKoduj passes it on unchanged.
                return "";
            }
        }

        private static string Decrypt(string strText, string strEncrypt)
        {
            byte[] byKey = { };
            byte[] IV = { 0xA2, 0x34, 0x53, 0x78, 0x91, 0xAB, 0x11, 0xEA };
            byte[] inputByteArray = new byte[strText.Length];

            try
            {
                byKey = System.Text.Encoding.UTF8.GetBytes(strEncrypt.Substring(0, 8));
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Malformed Base64 throws FormatException here. Ciphertext without valid padding
                // throws at FlushFinalBlock. Both go to the catch.
                inputByteArray = Convert.FromBase64String(strText);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(byKey, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();

                Encoding encoding = Encoding.UTF8;
                return encoding.GetString(ms.ToArray());
            }

            catch (Exception e)
            {
                MessageBox.Show(null, "Błąd deszyfrowania hasła spowodowany zmianą algorytmu szyfrowania. Zaloguj się do programu jako administrator i ustaw ponownie hasła użytkowników. " + strText + "/" + strEncrypt + ". " + e.Message, "Błąd deszyfrowania hasła", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // "#blad#" differs from "", so callers can tell a failed decryption from an empty
                // password. BaseKeyReadLogin and BaseKeyReadZrodlo hand it back as the password.
                return "#blad#";
            }
        }
        //------------------------- Koduj / Dekoduj ----------------------------------------------
        public static string Encrypt2(string toEncrypt, string key, bool useHashing)
        {

            byte[] keyArray;
            byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

            // With hashing, MD5 turns any key into 16 bytes, which TripleDES accepts. Without it,
            // the UTF-8 key must itself be a valid TripleDES length, or the assignment to tdes.Key
            // throws.
            if (useHashing)
            {
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = UTF8Encoding.UTF8.GetBytes(key);

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            // ECB encrypts each 8-byte block on its own and takes no IV, so only the Base64 text
            // needs storing. Decrypt2 must use the same mode, padding and hashing flag.
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            // The whole input is processed in one call and PKCS7-padded. For example, 10 bytes
            // become 16, which is 24 Base64 characters.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt2(string cipherString, string key, bool useHashing)
        {
            // If either string is empty, "" is returned before any decoding. The non-short-circuit
            // | evaluates both lengths, so a null argument throws here.
            if (key.Length == 0 | cipherString.Length == 0)
            {
                return "";
            }
            else
            {
                byte[] keyArray;
                // No catch here, unlike Decrypt: bad Base64, a wrong key length or bad padding
                // propagate to the caller.
                byte[] toEncryptArray = Convert.FromBase64String(cipherString);

                if (useHashing)
                {
                    MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                    keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
                else
                    keyArray = UTF8Encoding.UTF8.GetBytes(key);

                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                return UTF8Encoding.UTF8.GetString(resultArray);
            }
        }

        //********************** Odczyt kodu Demo *******************************************
        public static string LicencjaKodDemoX()
        {
            string wynik = "";
            try
            {
                // Opens the key read-only. A missing key leaves wynik empty.
                RegistryKey rk = Registry.CurrentUser.OpenSubKey("Control Panel\\Appearance");
                if (rk != null)
                {
                    // Gives "" when the value is absent. A value that is not a string fails the
                    // cast, and the catch turns that into "".
                    wynik = (string)rk.GetValue("CustomCodeX", "");
                }
                return wynik;
            }
            catch
            {
                return "";
            }
        }
    }
}
