/*
 * Checks two helpers against round trips. A database definition is saved to the registry, renamed,
 * enumerated, read back field by field and deleted, and every step must report success. The
 * password must be stored in a form other than the text given, yet be read back as that text.
 * Encrypt2 and Decrypt2 must return the original text for both values of their flag, and empty
 * input must come back empty.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace W10
{
    public class FunTests
    {
        [Fact]
        public void DatabaseDefinitionKeepsItsFieldsAndCodedPasswordThroughRenameAndDelete()
        {
            // Mono gives registry key names back in lower case
            string baza = "test " + Guid.NewGuid().ToString("N"), nowa = baza + " nowa";
            try
            {
                Assert.True(FunReg.BaseKeySaveLogin(baza, "MSSQL", "serwer\\SQLEXPRESS", "Kasa", "SQL", "jan", "tajne hasło"));
                Assert.NotEqual("tajne hasło", FunReg.BaseKeyRead(baza, "Haslo", ""));
                Assert.True(FunReg.BaseKeyRename(baza, nowa));

                string[] bazy = null;
                Assert.True(FunReg.BaseKeyEnum(ref bazy));
                Assert.Contains(nowa, bazy);
                Assert.DoesNotContain(baza, bazy);

                string ukryj = null, rodzaj = null, lokalizacja = null, nazwa = null, auth = null, login = null, haslo = null;
                Assert.True(FunReg.BaseKeyReadLogin(nowa, ref ukryj, ref rodzaj, ref lokalizacja, ref nazwa, ref auth, ref login, ref haslo));
                // ukryj was never given when saving, so it must read back as an empty string.
                Assert.Equal(new[] { "", "MSSQL", "serwer\\SQLEXPRESS", "Kasa", "SQL", "jan", "tajne hasło" },
                    new[] { ukryj, rodzaj, lokalizacja, nazwa, auth, login, haslo });

                Assert.True(FunReg.BaseKeyDelete(nowa));
                Assert.True(FunReg.BaseKeyEnum(ref bazy));
                Assert.DoesNotContain(nowa, bazy);
                // After the delete, reading returns false.
                Assert.False(FunReg.BaseKeyReadLogin(nowa, ref ukryj, ref rodzaj, ref lokalizacja, ref nazwa, ref auth, ref login, ref haslo));
            }
            finally
            {
                // throwOnMissing is false, so cleanup works whichever of the two names exists when
                // a step failed.
                Registry.CurrentUser.DeleteSubKeyTree(ParProg.KluczBazy + "\\" + baza, false);
                Registry.CurrentUser.DeleteSubKeyTree(ParProg.KluczBazy + "\\" + nowa, false);
            }
        }

        [Fact]
        public void Encrypt2AndDecrypt2GiveTheTextBack()
        {
            string kod = FunHas.Encrypt2("Zażółć gęślą jaźń", "klucz", true);
            Assert.NotEqual("Zażółć gęślą jaźń", kod);
            Assert.Equal("Zażółć gęślą jaźń", FunHas.Decrypt2(kod, "klucz", true));

            string klucz = "9f3Kq7Lm2Xw8Zr5Tb1Vn6Hc4";
            Assert.Equal("tekst", FunHas.Decrypt2(FunHas.Encrypt2("tekst", klucz, false), klucz, false));
            // An empty input must decrypt to an empty string, not throw.
            Assert.Equal("", FunHas.Decrypt2("", klucz, false));
        }
    }
}
