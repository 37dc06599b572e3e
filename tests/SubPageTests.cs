/*
 * Tests the pages reached through Form2's links: enrolled accounts, logs, program exceptions,
 * saved sites, camera choice and properties, recognition strength, diagnostics and Face +
 * Password. Each test opens Form2 on a page, follows a link, edits the controls by name, and
 * checks the stored elements, the engine output and the page name that Ui.State reports. It also
 * checks the return to the parent page on OK or Cancel. Prompt texts collect in Ui.Asked and are
 * answered from the DialogResult list passed to Ui.Run, in order.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using FACons_Torritix;
using svifNS;
using Xunit;

public class SubPageTests
{
    const string Discard = "Do you want to discard changes made?";
    static readonly string Me = Environment.UserDomainName + "\\" + Environment.UserName;

    [Fact]
    public void EnrolledAccountsAreListedAndDeleted()
    {
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_BIODBNAMES, new[] { Me, "otherdom\\x", "otherdom\\y" });
            Form2 f = Ui.Open(2);
            // Several pages share bioDBlist_list. Visiting the exceptions page first checks that
            // the accounts page refills the list with its own items.
            Ui.Link(f, "exceptions_link");
            Ui.Click(f, "cancelButton");
            Ui.Link(f, "accounts_link");
            ListBox list = Ui.Get<ListBox>(f, "bioDBlist_list");
            Assert.Equal(new object[] { svif.callGetFullName(Environment.UserName), "otherdom\\x", "otherdom\\y" }, Ui.Items(list));
            // OK with no row selected shows a notice, answered OK. With two rows selected it asks
            // for confirmation, and Yes removes both other-domain names and commits with type 1.
            Ui.Click(f, "okButton");
            Assert.Equal("Please select one or more users in the list", Ui.Asked[0]);
            list.SetSelected(1, true);
            list.SetSelected(2, true);
            Ui.Click(f, "okButton");
            Assert.Equal("Are you sure you want to delete data for 2 users?", Ui.Asked[1]);
            Assert.Equal(new[] { Me }, (string[])Ui.Stored(svif.reg.REG_BIODBNAMES));
            Assert.Single(list.Items);
            Assert.Contains("engine: commit 1", Ui.Out.ToString());
            // After the delete the page stays open, and Cancel then goes back to advanced.
            Assert.Equal("bioDBlist", Ui.State(f));
            Ui.Click(f, "cancelButton");
            Assert.Equal("advanced", Ui.State(f));
        }, DialogResult.OK, DialogResult.Yes);
    }

    [Fact]
    public void TheUserBuildListsOnlyItsOwnEnrollmentAndDisablesDeleteWithoutRows()
    {
        Form1.gIsUser = true;
        try
        {
            Ui.Run(() =>
            {
                Ui.Set(svif.reg.REG_BIODBNAMES, new[] { "otherdom\\x" });
                // Page 3 opens the account list directly. The user build lists only its own
                // enrollment, so an other-domain name leaves the list empty and the delete button
                // disabled.
                Form2 f = Ui.Open(3);
                Assert.Empty(Ui.Get<ListBox>(f, "bioDBlist_list").Items);
                Assert.False(Ui.Get<Button>(f, "okButton").Enabled);
            });
        }
        finally
        {
            Form1.gIsUser = false;
        }
    }

    [Fact]
    public void LogsOpenOnlyForAnEnrolledFaceAndTheUsageLogIsDeleted()
    {
        // Writes a small PNG file to use as the second audit entry's snapshot.
        string snapshot = Path.Combine(Path.GetTempPath(), "snapshot.png");
        new Bitmap(8, 8).Save(snapshot, ImageFormat.Png);
        Ui.Run(() =>
        {
            Form2 f = Ui.Open(2);
            // With no face enrolled, the logs link shows a notice and stays on advanced. Once Me
            // is enrolled, the same link opens the logs.
            Ui.Link(f, "logs_link");
            Assert.Equal("advanced", Ui.State(f));
            Assert.Equal("Your face was not recognized.", Ui.Asked[0]);
            Ui.Set(svif.reg.REG_BIODBNAMES, new[] { Me });
            Ui.Set(svif.reg.REG_AUDITLOG, new[] { "u1", "0", "u2", snapshot });
            Ui.Link(f, "logs_link");
            GListBox list = Ui.Get<GListBox>(f, "logDBlist_list");
            // The newest entry is listed first. u2 gets image 1 from its snapshot file, and u1,
            // whose snapshot field is "0", gets image 0.
            Assert.Equal("u2", list.Items[0].ToString());
            Assert.Equal(1, ((GListBox.GListBoxItem)list.Items[0]).ImageIndex);
            Assert.Equal(0, ((GListBox.GListBoxItem)list.Items[1]).ImageIndex);
            // The delete is confirmed with Yes, removes the element outright and empties the list.
            Ui.Click(f, "logDBlist_button1");
            Assert.Null(Ui.Stored(svif.reg.REG_AUDITLOG));
            Assert.Empty(list.Items);
            Ui.Click(f, "okButton");
            Assert.Equal("advanced", Ui.State(f));
        }, DialogResult.OK, DialogResult.Yes);
    }

    [Fact]
    public void ProgramExceptionsAreEditedAppliedAndDiscarded()
    {
        Ui.Run(() =>
        {
            // Exceptions are stored as one ';'-separated string with a ';' after the last entry.
            Ui.Set(svif.reg.REG_DEVICENAMEEXCLUDE, "a.exe;b.exe;");
            Form2 f = Ui.Open(2);
            Ui.Link(f, "exceptions_link");
            ListBox list = Ui.Get<ListBox>(f, "bioDBlist_list");
            TextBox name = Ui.Get<TextBox>(f, "textBox_1");
            // The final stored value shows that the click with an empty name added nothing. Adding
            // c.exe clears the box, and removing row 0 drops a.exe.
            Ui.Click(f, "button_1");
            name.Text = "c.exe";
            Ui.Click(f, "button_1");
            Assert.Equal("", name.Text);
            list.SelectedIndex = 0;
            Ui.Click(f, "logDBlist_button1");
            // radio_1 and checkBox_1 store REG_USERPRESENCEENABLE and REG_FULLSCREENDETECTION as
            // "true".
            Ui.Get<RadioButton>(f, "radio_1").Checked = true;
            Ui.Get<CheckBox>(f, "checkBox_1").Checked = true;
            Ui.Click(f, "okButton");
            Assert.Equal("b.exe;c.exe;", Ui.Stored(svif.reg.REG_DEVICENAMEEXCLUDE));
            Assert.Equal("true", Ui.Stored(svif.reg.REG_USERPRESENCEENABLE));
            Assert.Equal("true", Ui.Stored(svif.reg.REG_FULLSCREENDETECTION));
            Assert.Contains("engine: commit 2", Ui.Out.ToString());
            Assert.Equal("advanced", Ui.State(f));

            // On a second visit, adding d.exe and then cancelling asks twice: No stays on the page
            // and Yes leaves it. The stored list is unchanged.
            Ui.Link(f, "exceptions_link");
            name.Text = "d.exe";
            Ui.Click(f, "button_1");
            Ui.Click(f, "cancelButton");
            Assert.Equal("manageProgramExceptions", Ui.State(f));
            Ui.Click(f, "cancelButton");
            Assert.Equal("advanced", Ui.State(f));
            Assert.Equal(new[] { Discard, Discard }, Ui.Asked.ToArray());
            Assert.Equal("b.exe;c.exe;", Ui.Stored(svif.reg.REG_DEVICENAMEEXCLUDE));
        }, DialogResult.No, DialogResult.Yes);
    }

    [Fact]
    public void AnEmptiedExceptionListSavedAndReopenedLeavesBackSilent()
    {
        Ui.Run(() =>
        {
            // Page 5 opens the exception list directly. Removing its only item saves an empty
            // string. After reopening, Cancel goes back to security without asking, because the
            // empty page matches what is stored.
            Ui.Set(svif.reg.REG_DEVICENAMEEXCLUDE, "a.exe;");
            Form2 f = Ui.Open(5);
            Ui.Get<ListBox>(f, "bioDBlist_list").SelectedIndex = 0;
            Ui.Click(f, "logDBlist_button1");
            Ui.Click(f, "okButton");
            Assert.Equal("", Ui.Stored(svif.reg.REG_DEVICENAMEEXCLUDE));
            Ui.Link(f, "exceptions_link");
            Ui.Click(f, "cancelButton");
            Assert.Equal("security", Ui.State(f));
            Assert.Empty(Ui.Asked);
        });
    }

    [Fact]
    public void SavedWebsitesAreShownEditedAndSaved()
    {
        Ui.Run(() =>
        {
            // Two seven-field records share KEY1 k1 but differ in KEY2. Their titles, Mail and
            // Bank, sit at offsets 2 and 9.
            Ui.Set(svif.reg.REG_SSOLIST, new[] { "k1", "k2", "Mail", "u", "p", "0", "1", "k1", "k3", "Bank", "user", "pass", "1", "1" });
            Form2 f = Ui.Open(1);
            Ui.Link(f, "webSite_link");
            ListBox list = Ui.Get<ListBox>(f, "webSitelist_list");
            TextBox title = Ui.Get<TextBox>(f, "textBox_1");
            Assert.Equal(new object[] { "Mail", "Bank" }, Ui.Items(list));
            // Selecting Bank fills the title, user and password boxes, and its EXACTMATCH field
            // "1" checks checkBox_2.
            list.SelectedIndex = 1;
            Assert.Equal(new[] { "Bank", "user", "pass" }, new[] { title.Text, Ui.Get<TextBox>(f, "textBox_2").Text, Ui.Get<TextBox>(f, "textBox_3").Text });
            Assert.True(Ui.Get<CheckBox>(f, "checkBox_2").Checked);
            title.Text = "My Bank";
            Ui.Click(f, "okButton");
            Assert.Equal("My Bank", ((string[])Ui.Stored(svif.reg.REG_SSOLIST))[9]);
            Assert.Equal(1, list.SelectedIndex);
            Assert.Equal("manageWebSites", Ui.State(f));
            // A blank title is refused with a notice, answered OK. Selecting row 0 with the
            // unsaved blank asks to discard: No keeps row 1 and the blank, and Yes moves to Mail.
            title.Text = "";
            Ui.Click(f, "okButton");
            Assert.Equal("Title cannot be blank", Ui.Asked[0]);
            list.SelectedIndex = 0;
            Assert.Equal(1, list.SelectedIndex);
            Assert.Equal("", title.Text);
            list.SelectedIndex = 0;
            Assert.Equal("Mail", title.Text);
            Assert.Equal(new[] { "Title cannot be blank", Discard, Discard }, Ui.Asked.ToArray());
            // With no row selected, OK leaves for the webPassword page.
            list.SelectedIndex = -1;
            Ui.Click(f, "okButton");
            Assert.Equal("webPassword", Ui.State(f));
        }, DialogResult.OK, DialogResult.No, DialogResult.Yes);
    }

    [Fact]
    public void ANewCameraChoiceIsWrittenWithANotice()
    {
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_FAMILYMEMBERNAMES, new[] { "Cam A", "Cam B" });
            Form2 f = Ui.Open(2);
            Ui.Link(f, "hardware_link1");
            ListBox list = Ui.Get<ListBox>(f, "bioDBlist_list");
            // The list starts with First Available, followed by the stored camera names. Choosing
            // Cam B stores its name, shows one notice and commits with type 2.
            Assert.Equal(new object[] { "First Available", "Cam A", "Cam B" }, Ui.Items(list));
            Assert.Equal(0, list.SelectedIndex);
            list.SelectedIndex = 2;
            Ui.Click(f, "okButton");
            Assert.Equal("Cam B", Ui.Stored(svif.reg.REG_CAMERAFAMILY));
            Assert.Single(Ui.Asked);
            Assert.Contains("engine: commit 2", Ui.Out.ToString());
            Assert.Equal("advanced", Ui.State(f));
        });
    }

    [Fact]
    public void CameraPropertiesOpenBesideTheConsoleAndCloseOnBack()
    {
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_SECLEVEL, "3");
            Form2 f = Ui.Open(2);
            // The camera-properties link enables the engine, turns the LED on and opens a window
            // titled Properties. Cancel turns the LED off, and the test waits for that window to
            // close.
            Ui.Link(f, "hardware_link2");
            Assert.NotEqual(IntPtr.Zero, Ui.FindWindow(null, "Properties"));
            Assert.Contains("engine: enable", Ui.Out.ToString());
            Assert.Contains("engine: camera LED on", Ui.Out.ToString());
            Ui.Click(f, "cancelButton");
            Assert.Equal("advanced", Ui.State(f));
            Assert.Contains("engine: camera LED off", Ui.Out.ToString());
            Assert.True(Ui.Wait(() => Ui.FindWindow(null, "Properties") == IntPtr.Zero));
        });
    }

    [Fact]
    public void RecognitionStrengthIsLoadedAndSavedByAdministratorsOnly()
    {
        Ui.Run(() =>
        {
            Ui.Set(svif.reg.REG_RECOSTRENGTH, "4");
            Form2 f = Ui.Open(2);
            // The page loads strength 4, and OK saves 6. With the user flag set, the same link
            // shows a notice and stays on advanced; the finally restores the flag even if the link
            // throws.
            Ui.Link(f, "recognition_link");
            TrackBar strength = Ui.Get<TrackBar>(f, "recoStrength_trackBar");
            Assert.Equal(4, strength.Value);
            strength.Value = 6;
            Ui.Click(f, "okButton");
            Assert.Equal("6", Ui.Stored(svif.reg.REG_RECOSTRENGTH));
            Assert.Equal("advanced", Ui.State(f));
            Form1.gIsUser = true;
            try { Ui.Link(f, "recognition_link"); }
            finally { Form1.gIsUser = false; }
            Assert.Equal("advanced", Ui.State(f));
            Assert.Equal("You must be an administrator to run this function.", Ui.Asked[0]);
        });
    }

    [Fact]
    public void CtrlAltRightClickTogglesDiagnostics()
    {
        // Holds Ctrl and Alt down in the X session so that each right-click arrives as
        // Ctrl+Alt+right-click. The finally releases both keys for the other tests.
        Process.Start("xdotool", "keydown Control_L Alt_L").WaitForExit();
        try
        {
            Ui.Run(() =>
            {
                Form2 f = Ui.Open(2);
                // The first right-click asks to enable diagnostics and then stores "false". The
                // second asks to disable them and stores "true". Each question is followed by a
                // notice.
                Ui.Link(f, "recognition_link", MouseButtons.Right);
                Assert.Equal("false", Ui.Stored(svif.reg.REG_CONSUMERPRODUCTION));
                Ui.Link(f, "recognition_link", MouseButtons.Right);
                Assert.Equal("true", Ui.Stored(svif.reg.REG_CONSUMERPRODUCTION));
                Assert.Equal(new[] { "Do you wish to enable diagnostics?", "Diagnostics are now enabled.",
                                     "Do you wish to disable diagnostics?", "Diagnostics are now disabled." }, Ui.Asked.ToArray());
                Assert.Equal("advanced", Ui.State(f));
            }, DialogResult.Yes, DialogResult.OK, DialogResult.Yes);
        }
        finally
        {
            Process.Start("xdotool", "keyup Control_L Alt_L").WaitForExit();
        }
    }

    [Fact]
    public void FacePlusPasswordFollowsItsSliderAndOffersHelp()
    {
        string log = Ui.RecordLaunches();
        Ui.Run(() =>
        {
            // A stored strength of 2 sets the slider, and 0 shows the disabled header. The help
            // link starts hh.exe FA_Help.chm with no topic. Cancel with the change asks, No stays,
            // and OK then stores "0".
            Ui.Set(svif.reg.REG_SECFAC_STRENGTH, "2");
            Form2 f = Ui.Open(2);
            Ui.Link(f, "enhancedSecurity_link");
            TrackBar secfac = Ui.Get<TrackBar>(f, "secfac_trackBar");
            Assert.Equal(2, secfac.Value);
            secfac.Value = 0;
            Assert.Equal("Face + Password is disabled.", Ui.Get<Label>(f, "secfacPage_hdr1").Text);
            Ui.Link(f, "secfac_link");
            Ui.Click(f, "cancelButton");
            Assert.Equal(new[] { Discard }, Ui.Asked.ToArray());
            Ui.Click(f, "okButton");
            Assert.Equal("0", Ui.Stored(svif.reg.REG_SECFAC_STRENGTH));
            Assert.Equal("advanced", Ui.State(f));
            // The help launch is asynchronous, so the test waits until the log has text.
            Assert.True(Ui.Wait(() => File.ReadAllText(log) != ""));
        }, DialogResult.No);
        Assert.Equal("hh.exe FA_Help.chm\n", File.ReadAllText(log));
    }
}

