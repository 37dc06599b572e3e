/*
 * Tests the svif configuration, instance-check, translation, enrollment, SSO and face-check entry
 * points through the Ui harness. Most tests run on Ui.Run's UI thread with an emptied store. They
 * seed values with Ui.Set, call one svif method, and check the result, the value read back through
 * Ui.Stored, or a line printed to Ui.Out. The pid-file and translation tests run on the test
 * thread and restore their own files and culture.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using svifNS;
using Xunit;

public class SvifTests
{
    [Fact]
    public void ListsSplitOnTheirSeparatorAndDropEmptyItems()
    {
        Ui.Run(() =>
        {
            // The multi-string has an empty middle item that the read must drop; (char)0 is the
            // separator passed for this array value.
            Ui.Set(svif.reg.REG_BIODBNAMES, new[] { "vm\\a", "", "vm\\b" });
            Ui.Set(svif.reg.REG_DEVICENAMEEXCLUDE, "a.exe;b.exe;");
            // A value made only of a separator reads as null, not as an empty list, which is the
            // same result as the absent REG_AUDITLOG below.
            Ui.Set(svif.reg.REG_FAMILYMEMBERNAMES, ";");
            Assert.Equal(new[] { "vm\\a", "vm\\b" }, svif.callReadConfigValueAL((uint)svif.reg.REG_BIODBNAMES, (char)0).ToArray());
            // The trailing separator in "a.exe;b.exe;" adds no empty last item.
            Assert.Equal(new[] { "a.exe", "b.exe" }, svif.callReadConfigValueAL((uint)svif.reg.REG_DEVICENAMEEXCLUDE, ';').ToArray());
            Assert.Null(svif.callReadConfigValueAL((uint)svif.reg.REG_FAMILYMEMBERNAMES, ';'));
            Assert.Null(svif.callReadConfigValueAL((uint)svif.reg.REG_AUDITLOG, (char)0));
        });
    }

    [Fact]
    public void BoolsAndIntsReadTheirDefaultsWhenAbsentOrUnparsable()
    {
        Ui.Run(() =>
        {
            // Only "TRUE" and "1" read as 1; "yes" reads as 0, the same as the absent
            // REG_HIDETRAYICON.
            Ui.Set(svif.reg.REG_WEBPASSWORD, "TRUE");
            Ui.Set(svif.reg.REG_PICTURELOG, "1");
            Ui.Set(svif.reg.REG_BALLOONMESSAGES, "yes");
            Ui.Set(svif.reg.REG_RECOSTRENGTH, "7");
            // The unparsable "x" and the absent REG_LOCKINGTIME both read as 0, while "7" parses
            // to 7.
            Ui.Set(svif.reg.REG_SECFAC_STRENGTH, "x");
            Assert.Equal(1, svif.callReadConfigBool((uint)svif.reg.REG_WEBPASSWORD));
            Assert.Equal(1, svif.callReadConfigBool((uint)svif.reg.REG_PICTURELOG));
            Assert.Equal(0, svif.callReadConfigBool((uint)svif.reg.REG_BALLOONMESSAGES));
            Assert.Equal(0, svif.callReadConfigBool((uint)svif.reg.REG_HIDETRAYICON));
            Assert.Equal(7, svif.callReadConfigInt((uint)svif.reg.REG_RECOSTRENGTH));
            Assert.Equal(0, svif.callReadConfigInt((uint)svif.reg.REG_SECFAC_STRENGTH));
            Assert.Equal(0, svif.callReadConfigInt((uint)svif.reg.REG_LOCKINGTIME));
        });
    }

    [Fact]
    public void TheUserBuildWritesThroughTheService()
    {
        Ui.Run(() =>
        {
            // The test claims the single-instance marker before writing, and the finally releases
            // it so later tests can claim it again.
            svif.fIAmTheFirst(true);
            try
            {
                svif.callWriteConfigInt((uint)svif.reg.REG_LOCKINGTIME, 30);
                // The value reaches the store only after a delay, so Wait pumps messages and polls
                // for up to 10 seconds before the console line is checked.
                Assert.True(Ui.Wait(() => "30".Equals(Ui.Stored(svif.reg.REG_LOCKINGTIME))));
                Assert.Contains("engine: write as user", Ui.Out.ToString());
            }
            finally
            {
                svif.fIAmTheFirst(false);
            }
        });
    }

    [Fact]
    public void ASecondStartOfTheSameBuildIsRefused()
    {
        // fIAmTheFirst consults this pid file, and a pid belonging to a live process makes the
        // claim fail.
        string pidFile = Path.Combine(Path.GetTempPath(), "FAConsU.pid");
        using (Process other = Process.Start("sleep", "30"))
        {
            File.WriteAllText(pidFile, other.Id.ToString());
            Assert.False(svif.fIAmTheFirst(true));
            // After the process exits, its pid is stale, so the next claim succeeds and writes
            // this process's own id to the file.
            other.Kill();
            other.WaitForExit();
        }
        Assert.True(svif.fIAmTheFirst(true));
        Assert.Equal(Process.GetCurrentProcess().Id.ToString(), File.ReadAllText(pidFile));
        svif.fIAmTheFirst(false);
    }

    [Fact]
    public void TextsAreTranslatedFromTheTableOfTheCurrentLanguage()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        string table = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang1036.txt");
        // Each line maps a source text to its translation, separated by a tab.
        File.WriteAllText(table, "&OK\tD'accord\n");
        try
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");
            // Under fr-FR the table entry is used, and a text missing from the table comes back
            // unchanged; under de-DE the same table is not used.
            Assert.Equal("D'accord", svif.callTRL("&OK"));
            Assert.Equal("&Cancel", svif.callTRL("&Cancel"));
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            Assert.Equal("&OK", svif.callTRL("&OK"));
        }
        finally
        {
            // The culture and the table file are restored even when an assertion fails, so other
            // tests are not affected.
            Thread.CurrentThread.CurrentUICulture = culture;
            File.Delete(table);
        }
    }

    [Fact]
    public void DeletingAUserRemovesOnlyThatEnrollment()
    {
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_BIODBNAMES, new[] { "vm\\a", "vm\\b" });
            // Only the named entry leaves REG_BIODBNAMES, and the deletion is reported on the
            // console.
            svif.callDeleteUserBioDB("vm\\a");
            Assert.Equal(new[] { "vm\\b" }, (string[])Ui.Stored(svif.reg.REG_BIODBNAMES));
            Assert.Contains("engine: delete biometric data vm\\a", Ui.Out.ToString());
        });
    }

    [Fact]
    public void UpdateSSOEntryRewritesOnlyTheMatchingSite()
    {
        Ui.Run(() =>
        {
            // The list holds two seven-field records. Only the record keyed k1, k3 matches, so its
            // last five fields become My Bank, user, pass, "1" for true and "2.5" for the double.
            // The k1, k2 record shares only the first key and stays as it was.
            Ui.Set(svif.reg.REG_SSOLIST, new[] { "k1", "k2", "Mail", "u", "p", "0", "1", "k1", "k3", "Bank", "", "p", "0", "1" });
            svif.UpdateSSOEntry(2.5, "k1", "k3", "user", "pass", "My Bank", true);
            Assert.Equal(new[] { "k1", "k2", "Mail", "u", "p", "0", "1", "k1", "k3", "My Bank", "user", "pass", "1", "2.5" },
                         (string[])Ui.Stored(svif.reg.REG_SSOLIST));
        });
    }

    [Fact]
    public void OnlyAnEnrolledFaceIsValid()
    {
        Ui.Run(() =>
        {
            // The current user's DOMAIN\name is matched against the enrolled names without regard
            // to case, so the upper-cased copy counts as enrolled.
            string me = Environment.UserDomainName + "\\" + Environment.UserName;
            Ui.Set(svif.reg.REG_BIODBNAMES, new[] { "other\\user" });
            Assert.False(svif.ValidateFaceOn(svif.ValidateCallerType.VAL_LOGCAMONTIMEOUT));
            Ui.Set(svif.reg.REG_BIODBNAMES, new[] { "other\\user", me.ToUpper() });
            Assert.True(svif.ValidateFaceOn(svif.ValidateCallerType.VAL_LOGCAMONTIMEOUT));
        });
    }
}
