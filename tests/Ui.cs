/*
 * Runs each test body on a fresh STA thread with the svifNS registry key deleted and console
 * output captured. A Windows Forms timer on that thread closes any message box with the next
 * queued answer. Reflection helpers reach private fields and methods of Form1 and Form2 and raise
 * button and link clicks. The store helpers name registry values by the numeric value of svif.reg.
 * Pump and Wait keep messages flowing while a test waits for work queued on the UI thread.
 * Answers, Asked and Out are shared statics that every Run resets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FACons_Torritix;
using Microsoft.Win32;

// Test helpers: a UI thread whose message boxes are answered, the console as Form1 opens it,
// the configuration store, and programs the console starts.
static class Ui
{
    /// <summary>
    /// Root is four directories above the test assembly's folder, and Bin is the console's Debug
    /// output under that root.
    /// </summary>
    public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Ui).Assembly.Location), "../../../.."));
    public static readonly string Bin = Path.Combine(Root, "FACons_Torritix/bin/Debug/net48");
    public static Queue<DialogResult> Answers = new Queue<DialogResult>();
    public static List<string> Asked = new List<string>();
    public static StringWriter Out;

    // Runs body on a fresh UI thread with an empty store; message boxes get the queued answers
    // (OK when none is left) and their texts go to Asked; console output goes to Out.
    public static void Run(Action body, params DialogResult[] answers)
    {
        Answers = new Queue<DialogResult>(answers);
        Asked.Clear();
        Out = new StringWriter();
        // Passing false means no exception is thrown when the key is absent, so each body starts
        // from an empty store.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\svifNS", false);
        // An exception thrown on the UI thread would not reach the test, so it is kept here and
        // rethrown after Join with its original stack trace.
        Exception error = null;
        Thread t = new Thread(() =>
        {
            TextWriter stdout = Console.Out;
            Console.SetOut(Out);
            // A Windows Forms timer ticks only while this thread pumps messages, which a modal
            // message box does in its own loop, so Answer runs inside that loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate { Answer(); };
            timer.Start();
            try { body(); }
            catch (Exception e) { error = e; }
            timer.Stop();
            // OpenForms is copied first because disposing a form removes it from the collection
            // during enumeration.
            foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
                f.Dispose();
            Console.SetOut(stdout);
        });
        // Windows Forms needs a single-threaded apartment.
        t.SetApartmentState(ApartmentState.STA);
        t.Start();
        // After 60 seconds the test fails with a timeout, and the thread is left running.
        if (!t.Join(60000))
            throw new TimeoutException("UI thread did not finish");
        if (error != null)
            ExceptionDispatchInfo.Capture(error).Throw();
    }

    /// <summary>
    /// Wraps the non-generic FormCollection as IEnumerable&lt;Form&gt; so it can be copied into a
    /// List.
    /// </summary>
    static IEnumerable<Form> Cast(this FormCollection forms)
    {
        foreach (Form f in forms)
            yield return f;
    }

    static void Answer()
    {
        foreach (Form f in new List<Form>(Application.OpenForms.Cast()))
        {
            // Only forms whose type name is MessageBoxForm are answered; all other forms stay
            // open.
            if (f.GetType().Name != "MessageBoxForm")
                continue;
            Asked.Add(Get<string>(f, "msgbox_text"));
            // Setting DialogResult on a modal form closes it. When the queue is empty, the answer
            // is OK.
            f.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
        }
    }

    /// <summary>
    /// Processes pending messages in 10 ms steps for about ms milliseconds, so timers and queued
    /// work can run on the calling thread.
    /// </summary>
    public static void Pump(int ms)
    {
        Stopwatch w = Stopwatch.StartNew();
        while (w.ElapsedMilliseconds < ms)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public static T Get<T>(object o, string name)
    {
        // The loop walks up the base types because GetField does not return private fields
        // declared on a base class. It throws MissingFieldException when no class declares the
        // name.
        for (Type t = o.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null)
                return (T)f.GetValue(o);
        }
        throw new MissingFieldException(name);
    }

    public static object Call(object o, string name, params object[] args)
    {
        // Only non-public instance methods are searched, and two overloads with the same name make
        // GetMethod throw AmbiguousMatchException.
        return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
    }

    // The console as Form1 opens it, on the given page.
    public static Form2 Open(int page = 0)
    {
        // The static page index must be set before Form1 is created and shown; the embedded Form2
        // is then read from Form1's ctlForm field.
        Form1.m_pageIndex = page;
        Form1 f1 = new Form1();
        f1.Show();
        return Get<Form2>(f1, "ctlForm");
    }

    public static void Click(Form2 f, string button)
    {
        Get<Button>(f, button).PerformClick();
    }

    public static void Link(Form2 f, string link, MouseButtons button = MouseButtons.Left)
    {
        LinkLabel l = Get<LinkLabel>(f, link);
        // OnLinkClicked is protected, so it is invoked by reflection on the first link to raise
        // LinkClicked with the chosen mouse button.
        typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(l, new object[] { new LinkLabelLinkClickedEventArgs(l.Links[0], button) });
    }

    public static object[] Items(ListBox list)
    {
        object[] items = new object[list.Items.Count];
        list.Items.CopyTo(items, 0);
        return items;
    }

    public static string State(Form2 f)
    {
        return Get<object>(f, "config_state").ToString();
    }

    public static void Set(svifNS.svif.reg id, object value)
    {
        // The value name is the decimal text of the enum's numeric value, so a member equal to 5
        // is stored under "5".
        Set(((uint)id).ToString(), value);
    }

    public static void Set(string name, object value)
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\svifNS"))
        {
            // SetValue picks the registry kind from the CLR type, so a string[] becomes a
            // multi-string and a string becomes a plain string.
            k.SetValue(name, value);
            k.Flush();
        }
    }

    public static object Stored(svifNS.svif.reg id)
    {
        // Returns null when the key or the value is absent; a multi-string comes back as string[],
        // which the tests cast to.
        using (RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\svifNS"))
            return k == null ? null : k.GetValue(((uint)id).ToString());
    }

    // Waits up to 10 s for cond.
    public static bool Wait(Func<bool> cond)
    {
        Stopwatch w = Stopwatch.StartNew();
        // Messages are pumped between checks so UI-thread work can make progress. cond is checked
        // once more after the loop, so the result reflects the final state.
        while (!cond() && w.ElapsedMilliseconds < 10000)
            Pump(50);
        return cond();
    }

    // Puts scripts named after the helper programs first on PATH; each appends its call to the
    // returned file.
    public static string RecordLaunches()
    {
        // Each call gets its own fresh directory, so logs from earlier calls never mix.
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string log = Path.Combine(dir, "log");
        foreach (string name in new[] { "FASecFacX.exe", "RunDll32.exe", "hh.exe" })
        {
            // Each script appends its own name and its arguments as one line to the log, and chmod
            // makes it executable.
            File.WriteAllText(Path.Combine(dir, name), "#!/bin/sh\necho \"" + name + " $*\" >> " + log + "\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, name)).WaitForExit();
        }
        // The log exists and is empty even when nothing is launched.
        File.WriteAllText(log, "");
        // Putting the directory first on PATH means these scripts are found before any other
        // programs with the same names. The change applies to the whole process and is never
        // undone.
        Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));
        return log;
    }

    /// <summary>
    /// Looks up a top-level window by class name and title through user32.
    /// </summary>
    [DllImport("user32.dll")]
    public static extern IntPtr FindWindow(string cls, string title);
}
