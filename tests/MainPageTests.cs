/*
 * Drives the main settings window, Form2, through the Ui helper. Each test stores some elements,
 * opens the window, works its controls by name, and checks the controls, the stored elements, the
 * engine output and the message boxes. Ui.Run receives the answers for the prompts the test
 * expects, in order, and Ui.Asked records the text of each prompt. The user-build test sets
 * Form1.gIsUser and svif's user flag, which are shared static state, and resets both at the end.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FACons_Torritix;
using Microsoft.Win32;
using svifNS;
using Xunit;

public class MainPageTests
{
    /// <summary>
    /// The prompt shown when a page is left with unsaved changes.
    /// </summary>
    const string Discard = "Do you want to discard changes made?";

    [Fact]
    public void TheSlidersChangeTheLevelAndConfirmTheExtremes()
    {
        // Level 2 shows the text for a face that logs in or unlocks. The first answer, No, to
        // keeping level 3 moves the slider to 0. The second ask is answered Yes, so 3 stays.
        // Dragging the lock time to 0 asks a third time, and No brings it back to position 4.
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_LOCKINGTIME, "30");
            Form2 f = Ui.Open();
            TrackBar level = Ui.Get<TrackBar>(f, "seclevel_trackBar"), locktime = Ui.Get<TrackBar>(f, "locktime_trackBar");
            level.Value = 2;
            Assert.Equal("A recognized face will login or unlock the computer.", Ui.Get<Label>(f, "locktime_msg1").Text);
            Assert.True(Ui.Get<LinkLabel>(f, "addUser_link").Visible);
            level.Value = 3;
            Assert.True(locktime.Visible);
            // The question comes only after messages have been processed for a while, not when
            // Value changes.
            Ui.Pump(500);
            Assert.Equal(0, level.Value);
            Assert.Equal("Do you want to keep this security level?", Ui.Asked[0]);
            level.Value = 3;
            Ui.Pump(500);
            locktime.Value = 0;
            Ui.Pump(500);
            Assert.Equal(3, level.Value);
            Assert.Equal(4, locktime.Value);
            Assert.Equal(3, Ui.Asked.Count);
        }, DialogResult.No, DialogResult.Yes, DialogResult.No);
    }

    [Fact]
    public void RadioGroupsShowTheStoredStateAndKeepTheChoice()
    {
        // A stored "true" selects the enable1 buttons, and the missing balloon element shows as
        // enable2. A changed choice survives a switch to another page and back without saving.
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_WEBPASSWORD, "true");
            Ui.Set(svif.reg.REG_HIDETRAYICON, "true");
            Form2 f = Ui.Open(2);
            Assert.True(Ui.Get<RadioButton>(f, "webPassword_enable1").Checked);
            Assert.True(Ui.Get<RadioButton>(f, "HideTrayIcon_enable1").Checked);
            Assert.True(Ui.Get<RadioButton>(f, "balloonMessages_enable2").Checked);
            Ui.Get<RadioButton>(f, "balloonMessages_enable1").Checked = true;
            Ui.Click(f, "securityButton");
            Ui.Click(f, "advancedButton");
            Assert.True(Ui.Get<RadioButton>(f, "balloonMessages_enable1").Checked);
        });
    }

    [Fact]
    public void OkWritesTheChangedSettingsCommitsOnceAndCloses()
    {
        // Slider position 1 is stored as "2". Only the changed elements are written, so the
        // balloon element stays missing, and OK commits exactly once with type 2 before closing.
        Ui.Run(() =>
        {
            Form2 f = Ui.Open();
            Ui.Get<TrackBar>(f, "seclevel_trackBar").Value = 1;
            Ui.Get<RadioButton>(f, "webPassword_enable1").Checked = true;
            Ui.Get<RadioButton>(f, "HideTrayIcon_enable1").Checked = true;
            Ui.Click(f, "okButton");
            Assert.Equal("2", Ui.Stored(svif.reg.REG_SECLEVEL));
            Assert.Equal("true", Ui.Stored(svif.reg.REG_WEBPASSWORD));
            Assert.Equal("true", Ui.Stored(svif.reg.REG_HIDETRAYICON));
            Assert.Null(Ui.Stored(svif.reg.REG_BALLOONMESSAGES));
            Assert.Single(Regex.Matches(Ui.Out.ToString(), "engine: commit 2"));
            Assert.True(f.IsDisposed);
        });
    }

    [Fact]
    public void CancelAsksOnlyWhenThereAreChanges()
    {
        // The first Cancel after a change asks, and No keeps the window open. The second Cancel
        // asks again, and Yes closes the window without writing. A new window with no change
        // closes without asking, so Asked stays at 2.
        Ui.Run(() =>
        {
            Form2 f = Ui.Open();
            Ui.Get<RadioButton>(f, "webPassword_enable1").Checked = true;
            Ui.Click(f, "cancelButton");
            Assert.False(f.IsDisposed);
            Ui.Click(f, "cancelButton");
            Assert.True(f.IsDisposed);
            Assert.Equal(new[] { Discard, Discard }, Ui.Asked.ToArray());
            f = Ui.Open();
            Ui.Click(f, "cancelButton");
            Assert.True(f.IsDisposed);
            Assert.Equal(2, Ui.Asked.Count);
            Assert.Null(Ui.Stored(svif.reg.REG_WEBPASSWORD));
        }, DialogResult.No, DialogResult.Yes);
    }

    [Fact]
    public void LoadDefaultsRemovesTheMainSettingsAndShowsTheirDefaults()
    {
        // Load defaults deletes the main-page elements but leaves REG_RECOSTRENGTH, then commits.
        // The security page then shows slider 0 and web password enable2. Only one prompt appears
        // in the whole test, so Cancel closes without asking.
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_SECLEVEL, "5");
            Ui.Set(svif.reg.REG_WEBPASSWORD, "true");
            Ui.Set(svif.reg.REG_RECOSTRENGTH, "4");
            Form2 f = Ui.Open(2);
            Ui.Click(f, "loadDefaults_button1");
            Assert.Null(Ui.Stored(svif.reg.REG_SECLEVEL));
            Assert.Null(Ui.Stored(svif.reg.REG_WEBPASSWORD));
            Assert.Equal("4", Ui.Stored(svif.reg.REG_RECOSTRENGTH));
            Assert.Contains("engine: commit", Ui.Out.ToString());
            Ui.Click(f, "securityButton");
            Assert.Equal(0, Ui.Get<TrackBar>(f, "seclevel_trackBar").Value);
            Assert.True(Ui.Get<RadioButton>(f, "webPassword_enable2").Checked);
            Ui.Click(f, "cancelButton");
            Assert.True(f.IsDisposed);
            Assert.Single(Ui.Asked);
        }, DialogResult.Yes);
    }

    [Fact]
    public void LinksStartTheUpdateCheckAndTheAccountsPanel()
    {
        // Ui.RecordLaunches gives the file in which each started program is logged, one line per
        // launch.
        string log = Ui.RecordLaunches();
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_SECLEVEL, "3");
            Form2 f = Ui.Open(2);
            Ui.Link(f, "checkForUpdates_link");
            Ui.Click(f, "securityButton");
            Ui.Link(f, "addUser_link");
            // Launches happen asynchronously, so the test waits for both lines. The update link
            // runs FASecFacX.exe 9, and the add-user link opens the user accounts control panel.
            Assert.True(Ui.Wait(() => File.ReadAllText(log).Length > 0 && File.ReadAllLines(log).Length == 2));
        });
        Assert.Equal(new[] { "FASecFacX.exe 9", "RunDll32.exe shell32.dll,Control_RunDLL nusrmgr.cpl" }, File.ReadAllLines(log));
    }

    [Fact]
    public void TheUserBuildShowsUserSettingsAndSavesThroughTheService()
    {
        // Both the form's flag and svif's user flag must be set so that writes go through the
        // write-as-user thread. The finally resets both for the other tests.
        Form1.gIsUser = true;
        svif.fIAmTheFirst(true);
        try
        {
            Ui.Run(() =>
            {
                Form2 f = Ui.Open();
                Assert.Equal("User Settings", Ui.Get<Label>(f, "topMsg").Text);
                Assert.False(Ui.Get<Button>(f, "securityButton").Visible);
                Assert.False(Ui.Get<Button>(f, "advancedButton").Visible);
                Ui.Get<RadioButton>(f, "balloonMessages_enable1").Checked = true;
                Ui.Click(f, "okButton");
                // The write runs on another thread, so the test waits until the stored value
                // appears.
                Assert.True(Ui.Wait(() => "true".Equals(Ui.Stored(svif.reg.REG_BALLOONMESSAGES))));
                Assert.Contains("engine: write as user", Ui.Out.ToString());

                // With UAC on, the user window turns the security button into a visible Admin
                // Console button. Clicking it with an unsaved change asks, and No keeps the
                // window.
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "EnableLUA", 1);
                f = Ui.Open();
                Button admin = Ui.Get<Button>(f, "securityButton");
                Assert.True(admin.Visible);
                Assert.Equal("Admin Console", admin.Text);
                Ui.Get<RadioButton>(f, "webPassword_enable1").Checked = true;
                admin.PerformClick();
                Assert.False(f.IsDisposed);
                Assert.Equal(Discard, Ui.Asked[0]);
            }, DialogResult.No);
        }
        finally
        {
            // Removes the EnableLUA value set above by deleting the whole key.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft", false);
            Form1.gIsUser = false;
            svif.fIAmTheFirst(false);
        }
    }
}
