/*
 * Starts the built programs under mono as separate processes in throwaway folders. It checks which
 * start gate each launch hits, judged by a window title, standard output, a pid file or the
 * process exiting. Every launch clears the svifNS key and may set element 101. TMPDIR and HOME
 * point at the folder so that pid files land there, and PATH puts the stubs folder first so that
 * programs started by name resolve to it. The last two tests run Form1.Main or Form2 inside the
 * test process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using FACons_Torritix;
using Microsoft.Win32;
using Xunit;

// Form1.Main's start gates, each run as the program itself is started.
public class StartTests
{
    // A copy of the build in a folder every account can use, also its temp folder.
    static string Sandbox()
    {
        // A new GUID-named folder for every test keeps pid files from one launch out of the next.
        string dir = Path.Combine("/tmp", Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        foreach (string f in new[] { "FACons.exe", "FAConsU.exe", "svifNS.dll", "Engine.dll" })
            File.Copy(Path.Combine(Ui.Bin, f), Path.Combine(dir, f));
        Process.Start("chmod", "777 " + dir).WaitForExit();
        return dir;
    }

    static Process Launch(string dir, string exe, string element101, string prefix = "", string user = null)
    {
        // Clearing the key first means a launch sees only element 101, or no element at all when
        // element101 is null.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\svifNS", false);
        if (element101 != null)
            Ui.Set("101", element101);
        // With a prefix, setpriv runs mono under the identity the prefix gives. For example,
        // "--reuid=nobody --regid=nogroup --clear-groups " becomes "setpriv --reuid=nobody ...
        // mono dir/FACons.exe". Without a prefix, mono runs the program directly.
        ProcessStartInfo psi = new ProcessStartInfo(prefix == "" ? "mono" : "setpriv", (prefix == "" ? "" : prefix + "mono ") + Path.Combine(dir, exe));
        psi.UseShellExecute = false;
        psi.RedirectStandardOutput = true;
        // Path.GetTempPath follows TMPDIR on mono, so the pid file that fIAmTheFirst writes goes
        // into the sandbox.
        psi.EnvironmentVariables["TMPDIR"] = psi.EnvironmentVariables["HOME"] = dir;
        psi.EnvironmentVariables["PATH"] = Path.Combine(Ui.Root, "stubs/bin") + ":/usr/bin:/bin";
        // The Guest test passes its account name through USER.
        if (user != null)
            psi.EnvironmentVariables["USER"] = user;
        return Process.Start(psi);
    }

    static bool WindowShown(Process p, string title)
    {
        // The process is killed whether or not the window appeared, so no console is left running.
        try { return Ui.Wait(() => Ui.FindWindow(null, title) != IntPtr.Zero); }
        finally { p.Kill(); }
    }

    [Fact]
    public void TheGuestAccountIsRefused()
    {
        Assert.True(WindowShown(Launch(Sandbox(), "FACons.exe", "1", "", "Guest"), "Guest account not supported"));
    }

    [Fact]
    public void TheAdminBuildRefusesANonAdministrator()
    {
        Process p = Launch(Sandbox(), "FACons.exe", "1", "--reuid=nobody --regid=nogroup --clear-groups ");
        Assert.True(WindowShown(p, "Administrator Permissions Required"));
    }

    [Fact]
    public void ASecondStartDoesNothing()
    {
        string dir = Sandbox();
        // Writing this test process's live pid as the holder makes the launched admin build see
        // another instance, print nothing and exit.
        File.WriteAllText(Path.Combine(dir, "FACons.pid"), Process.GetCurrentProcess().Id.ToString());
        Process p = Launch(dir, "FACons.exe", null);
        Assert.Equal("", p.StandardOutput.ReadToEnd());
        Assert.True(p.WaitForExit(10000));
    }

    [Fact]
    public void WithoutActivationTheActivationProgramStartsInstead()
    {
        Process p = Launch(Sandbox(), "FACons.exe", "0");
        // When element 101 is "0", the program on PATH prints its line with argument 5, and the
        // console itself shows nothing.
        Assert.Equal("stand-in FASecFacX.exe 5\n", p.StandardOutput.ReadToEnd());
        Assert.True(p.WaitForExit(10000));
    }

    [Fact]
    public void TheUserBuildStartedByAnAdministratorStartsTheAdminBuild()
    {
        string dir = Sandbox();
        Process p = Launch(dir, "FAConsU.exe", "1");
        string adminPid = Path.Combine(dir, "FACons.pid");
        // The admin build that the user build starts writes FACons.pid in the sandbox. Killing
        // that process lets the user build exit within the timeout.
        Assert.True(Ui.Wait(() => File.Exists(adminPid) && File.ReadAllText(adminPid) != ""));
        Process.GetProcessById(Int32.Parse(File.ReadAllText(adminPid))).Kill();
        Assert.True(p.WaitForExit(10000));
    }

    [Fact]
    public void TheFirstArgumentNamesTheStartPage()
    {
        string page = null;
        Ui.Run(() =>
        {
            Ui.Set("101", "1");
            // Main blocks in its message loop, so a timer on the same thread finds Form2 once it
            // opens, records its page, and closes the parent Form1 to end Main.
            Timer look = new Timer();
            look.Interval = 200;
            look.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f is Form2)
                    {
                        page = Ui.State((Form2)f);
                        look.Stop();
                        Ui.Get<Form1>(f, "m_parent").Close();
                        return;
                    }
                }
            };
            look.Start();
            // Main is private and static, so it is called through reflection. "2;x" opens the
            // advanced page, the same page that Ui.Open(2) gives in the other tests.
            typeof(Form1).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { "2;x" } });
        });
        Assert.Equal("advanced", page);
    }

    [Fact]
    public void EachMainPageOpensAndHighlightsItsButton()
    {
        Ui.Run(() =>
        {
            // Opening the window asks nothing. Each click shows the page title and sets the
            // button's image. Assert.Same compares object identity, which works only because Form2
            // keeps one static configButtonimgOver; every access to Resources makes a new Bitmap.
            Form2 f = Ui.Open();
            Assert.Equal(new string[0], Ui.Asked.ToArray());
            foreach (string[] page in new[] { new[] { "webPasswordButton", "Web Logins" }, new[] { "advancedButton", "Configuration Console: Advanced" },
                                              new[] { "securityButton", "Configuration Console: Security" } })
            {
                Ui.Click(f, page[0]);
                Assert.Equal(page[1], Ui.Get<Label>(f, "topMsg").Text);
                Assert.Same(Form2.configButtonimgOver, Ui.Get<Button>(f, page[0]).Image);
            }
            Assert.True(Ui.Get<TrackBar>(f, "seclevel_trackBar").Visible);
        });
    }
}
