/*
 * Reads the console's settings from registry values, writes them, and passes engine actions on to
 * Engine. Reads go through ReadValue and come back as text, an int, a 0/1 flag or a list. Writes
 * go through callWriteConfigValue. Once fIAmTheFirst(true) has set the user flag, that method
 * hands each write to a new thread that calls Engine.WriteAsUser; otherwise it writes the registry
 * itself. The enrollment list, the audit log, the site list and the defaults are always written
 * straight to the registry. Per-language translation tables, a single-instance check and launchers
 * for related programs share this static state.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using EngineStub;

namespace svifNS
{
    /// <summary>
    /// Gives the offset of each field inside one saved-site record of the flat REG_SSOLIST list.
    /// NUM_FIELDS is 7, so the LABEL of site n sits at n*7+2; for example, the second site's label
    /// is at index 9.
    /// </summary>
    public class SSO_array
    {
        public enum IDX { KEY1, KEY2, LABEL, USERNAMEOBJECT, PASSWORDOBJECT, EXACTMATCH, TIMESTAMP, NUM_FIELDS }
    }

    /// <summary>
    /// The console's interface to the configuration store and the engine. Each configuration
    /// element is a value of HKLM\SOFTWARE\svifNS named by its id in decimal.
    /// </summary>
    public class svif
    {
        /// <summary>
        /// Ids start at 1 and go up by one, so REG_SECLEVEL is the value named "1" and
        /// REG_CONSUMERPRODUCTION is the one named "18".
        /// </summary>
        public enum reg : uint
        {
            REG_SECLEVEL = 1, REG_LOCKINGTIME, REG_WEBPASSWORD, REG_BALLOONMESSAGES, REG_HIDETRAYICON,
            REG_PICTURELOG, REG_REQUIREPASSWORDS, REG_BIODBNAMES, REG_DEVICENAMEEXCLUDE,
            REG_USERPRESENCEENABLE, REG_FULLSCREENDETECTION, REG_FAMILYMEMBERNAMES, REG_CAMERAFAMILY,
            REG_RECOSTRENGTH, REG_SECFAC_STRENGTH, REG_AUDITLOG, REG_SSOLIST, REG_CONSUMERPRODUCTION
        }
        /// <summary>
        /// The values are not consecutive: no member has the value 4.
        /// </summary>
        public enum SecurityLevelType { Disabled = 1, Convenient = 2, Balanced = 3, Continuous = 5 }
        public enum CommitChangesType { Changed = 1, ChangedNoUpdate = 2 }
        public enum ValidateCallerType { VAL_LOGCAMONTIMEOUT = 1 }

        private const string ConfigKey = @"SOFTWARE\svifNS";
        // Set by fIAmTheFirst: the user build hands its writes to the service.
        private static bool m_isUser = false;
        /// <summary>
        /// Holds one text-to-translation Hashtable per LCID. callTRL fills each table on first use
        /// and never reloads it.
        /// </summary>
        private static Hashtable m_translations = new Hashtable();

        /// <summary>
        /// Matches the Win32 RECT layout that GetWindowRect fills: four ints in screen coordinates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int Left, Top, Right, Bottom; }
        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        /// <summary>
        /// Returns null when either the key or the value is missing. The key is opened read-only
        /// and closed again after every read.
        /// </summary>
        private static object ReadValue(uint id)
        {
            using (RegistryKey k = Registry.LocalMachine.OpenSubKey(ConfigKey))
                return k == null ? null : k.GetValue(id.ToString());
        }

        /// <summary>
        /// The key is created on the first write. A null value deletes the element, and the false
        /// argument means that deleting an element that does not exist is not an error.
        /// </summary>
        private static void WriteValue(uint id, object value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(ConfigKey))
            {
                if (value == null)
                    k.DeleteValue(id.ToString(), false);
                else
                    k.SetValue(id.ToString(), value);
            }
        }

        public static string callReadConfigValue(uint id)
        {
            object v = ReadValue(id);
            // A missing element reads as the empty string, so the typed readers below never get
            // null.
            return v == null ? "" : v.ToString();
        }

        /// <summary>
        /// The element's non-empty items. Separator 0 reads a multi-string; any other separator
        /// splits the stored string. Null when the element is absent or holds no item.
        /// </summary>
        public static ArrayList callReadConfigValueAL(uint id, char sep)
        {
            object v = ReadValue(id);
            if (v == null)
                return null;
            ArrayList list = new ArrayList();
            // A multi-string value comes back as string[] and is used as it is. Any other value is
            // turned into text and split. For example, "a.exe;b.exe;" with ';' gives a.exe and
            // b.exe; the empty piece after the last ';' is dropped.
            foreach (string s in v as string[] ?? v.ToString().Split(sep))
                if (!String.IsNullOrEmpty(s))
                    list.Add(s);
            // Callers must handle null for an element with no items, which is why several of them
            // add ?? new ArrayList().
            return list.Count == 0 ? null : list;
        }

        public static int callReadConfigInt(uint id)
        {
            int n;
            // TryParse leaves n at 0 when the text is missing or is not an integer, so a missing
            // value and an invalid one both read as 0.
            Int32.TryParse(callReadConfigValue(id), out n);
            return n;
        }

        public static int callReadConfigBool(uint id)
        {
            // Only "true" and "1", in any letter case, give 1. A missing value, "yes" or anything
            // else gives 0.
            string s = callReadConfigValue(id).ToLower();
            return s == "true" || s == "1" ? 1 : 0;
        }

        public static void callWriteConfigValue(uint id, string value)
        {
            // In the user build, AsyncWriteAsUser.ThreadRun runs on a new thread with the current
            // timestamp, and this call returns without waiting for that thread. The admin build
            // writes the registry before returning.
            if (m_isUser)
                new Thread(new ThreadStart(new AsyncWriteAsUser(GetCurTimeStamp(), (int)id, value).ThreadRun)).Start();
            else
                WriteValue(id, value);
        }

        public static void callWriteConfigInt(uint id, int value)
        {
            // An int is stored as its decimal text, which callReadConfigInt reads back.
            callWriteConfigValue(id, value.ToString());
        }

        public static void WriteConfigValueAsUser(double cookie, int id, string value)
        {
            Engine.WriteAsUser(cookie, id, value);
        }

        public static void callCommitChanges(int type)
        {
            Engine.Commit(type);
        }

        /// <summary>
        /// One instance per build: false when the build's pid file names another running process.
        /// </summary>
        public static bool fIAmTheFirst(bool isUser)
        {
            // The flag is recorded before the check, so callWriteConfigValue sends writes the
            // right way even in an instance that gets false.
            m_isUser = isUser;
            // Each build has its own pid file in the temp folder, so one admin instance and one
            // user instance can run at the same time.
            string pidFile = Path.Combine(Path.GetTempPath(), isUser ? "FAConsU.pid" : "FACons.pid");
            int me = Process.GetCurrentProcess().Id;
            try
            {
                // A missing file, text that does not parse, or a pid with no live process all
                // throw. The exception is swallowed and counts as no other instance. A file
                // holding this process's own pid also passes.
                int pid = Int32.Parse(File.ReadAllText(pidFile));
                if (pid != me && !Process.GetProcessById(pid).HasExited)
                    return false;
            }
            catch (Exception)
            {
            }
            // Claims the slot by writing this process's pid, replacing any stale entry.
            File.WriteAllText(pidFile, me.ToString());
            return true;
        }

        public static bool fIsAdmin()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        public static bool MMnul()
        {
            // Compares only the account name, not the domain, and ignores letter case by lowering
            // it first.
            return Environment.UserName.ToLower() == "guest";
        }

        public static bool UACIsEnabled()
        {
            // A missing key or value reads as 0, so UAC counts as on only when EnableLUA is
            // exactly 1.
            return Convert.ToInt32(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System", "EnableLUA", 0)) == 1;
        }

        public static int fgetLangId()
        {
            // The UI culture's LCID picks the translation file; an LCID of 1031, for example,
            // reads lang1031.txt.
            return CultureInfo.CurrentUICulture.LCID;
        }

        /// <summary>
        /// The translation from lang&lt;LCID&gt;.txt beside the program (lines "English&lt;TAB&gt;translation"),
        /// or the text itself.
        /// </summary>
        public static string callTRL(string text)
        {
            int lcid = fgetLangId();
            Hashtable table = (Hashtable)m_translations[lcid];
            // A missing file still caches an empty table. The disk is therefore checked once per
            // language, and after that every text comes back unchanged.
            if (table == null)
            {
                table = new Hashtable();
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lang" + lcid + ".txt");
                if (File.Exists(file))
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        string[] pair = line.Split('\t');
                        // Lines that do not contain exactly one tab are skipped. If the same
                        // English text appears twice, the later translation wins.
                        if (pair.Length == 2)
                            table[pair[0]] = pair[1];
                    }
                }
                m_translations[lcid] = table;
            }
            return table.Contains(text) ? (string)table[text] : text;
        }

        public static void fTranslateStringsInDialog(IntPtr hwnd)
        {
            // hwnd must be the handle of a WinForms control in this process, because
            // Control.FromHandle finds only those.
            TranslateControls(Control.FromHandle(hwnd));
        }

        private static void TranslateControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                // Only the children are translated, depth first; the control for hwnd keeps its
                // own text.
                c.Text = callTRL(c.Text);
                TranslateControls(c);
            }
        }

        public static string callGetProgramVersion()
        {
            // Reports the version of the program that was started, not the version of this
            // library.
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        public static void startRunShell(string file, string args)
        {
            // Returns without waiting for the started program.
            Process.Start(file, args);
        }

        public static void startActivateGUI(int mode)
        {
            // The mode is passed as the only argument; mode 9, for example, runs "FASecFacX.exe
            // 9".
            startRunShell("FASecFacX.exe", mode.ToString());
        }

        public static void startAdminGUI()
        {
            ProcessStartInfo psi = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FACons.exe"));
            // The runas verb asks Windows to start the admin build with elevation, which shows the
            // UAC prompt when UAC is on.
            psi.Verb = "runas";
            Process.Start(psi);
        }

        public static void callstartHelpFile(string file, string topic)
        {
            // With a topic, hh.exe gets file.chm::/topic.htm. An empty topic opens the file at its
            // start; ("FA_Help", "") runs "hh.exe FA_Help.chm".
            startRunShell("hh.exe", file + ".chm" + (topic != "" ? "::/" + topic + ".htm" : ""));
        }

        public static double GetCurTimeStamp()
        {
            // Local time as an OLE Automation date: whole days as the integer part and the time of
            // day as the fraction.
            return DateTime.Now.ToOADate();
        }

        public static string callGetFullName(string user)
        {
            string name = Engine.FullName(user);
            return name == "" ? user : name;
        }

        public static void callDeleteUserBioDB(string user)
        {
            // A null list, meaning no account is enrolled, becomes an empty list so that the
            // Remove and the write still run.
            ArrayList names = callReadConfigValueAL((uint)reg.REG_BIODBNAMES, (char)0) ?? new ArrayList();
            // Removes only the first match, and the match is exact and case-sensitive.
            names.Remove(user);
            // Written back as string[] so the value stays a multi-string, which
            // callReadConfigValueAL reads with separator 0. An emptied list is stored as an empty
            // array rather than deleted.
            WriteValue((uint)reg.REG_BIODBNAMES, names.ToArray(typeof(string)));
            Engine.DeleteBioData(user);
        }

        /// <summary>
        /// The audit log as [user, snapshot, user, snapshot, ...], oldest first.
        /// </summary>
        public static ArrayList callLoadAuditLogAL()
        {
            // A missing log gives an empty list, not null.
            return callReadConfigValueAL((uint)reg.REG_AUDITLOG, (char)0) ?? new ArrayList();
        }

        public static void callDeleteAuditLog()
        {
            // Deletes the whole element instead of storing an empty list.
            WriteValue((uint)reg.REG_AUDITLOG, null);
        }

        /// <summary>
        /// The saved sites, SSO_array.IDX.NUM_FIELDS strings each; empty fields are kept (the
        /// store may give them back as null).
        /// </summary>
        public static ArrayList callLoadSSOListAL()
        {
            ArrayList list = new ArrayList();
            // Only a string[] value is read. A missing value, or a value of any other type, gives
            // an empty list.
            foreach (string s in ReadValue((uint)reg.REG_SSOLIST) as string[] ?? new string[0])
                list.Add(s ?? "");
            return list;
        }

        public static void UpdateSSOEntry(double stamp, string key1, string key2, string userObj, string passObj, string label, bool exactMatch)
        {
            ArrayList list = callLoadSSOListAL();
            // The loop condition stops at the last complete record, so a trailing partial record
            // is never indexed. For example, 14 strings give records starting at 0 and 7.
            for (int i = 0; i + (int)SSO_array.IDX.NUM_FIELDS <= list.Count; i += (int)SSO_array.IDX.NUM_FIELDS)
            {
                // Every record whose KEY1 and KEY2 both match is updated, not just the first one.
                // k1/k2 and k1/k3 are therefore different sites.
                if ((string)list[i + (int)SSO_array.IDX.KEY1] == key1 && (string)list[i + (int)SSO_array.IDX.KEY2] == key2)
                {
                    list[i + (int)SSO_array.IDX.LABEL] = label;
                    list[i + (int)SSO_array.IDX.USERNAMEOBJECT] = userObj;
                    list[i + (int)SSO_array.IDX.PASSWORDOBJECT] = passObj;
                    list[i + (int)SSO_array.IDX.EXACTMATCH] = exactMatch ? "1" : "0";
                    // The invariant culture keeps '.' as the decimal point whatever the UI
                    // language is.
                    list[i + (int)SSO_array.IDX.TIMESTAMP] = stamp.ToString(CultureInfo.InvariantCulture);
                }
            }
            // The list is written back even when no record matched, and no new record is ever
            // added.
            WriteValue((uint)reg.REG_SSOLIST, list.ToArray(typeof(string)));
        }

        /// <summary>
        /// Production settings (diagnostics off) unless the element says "false".
        /// </summary>
        public static bool IsConsumerProductionVars()
        {
            // A missing element reads as "", which is not "false", so production settings are the
            // default.
            return callReadConfigValue((uint)reg.REG_CONSUMERPRODUCTION).ToLower() != "false";
        }

        public static void SetConsumerProductionVars(bool on)
        {
            callWriteConfigValue((uint)reg.REG_CONSUMERPRODUCTION, on ? "true" : "false");
        }

        /// <summary>
        /// True when the face in view belongs to an enrolled account.
        /// </summary>
        public static bool ValidateFaceOn(ValidateCallerType caller)
        {
            string face = Engine.FaceInView();
            // Names are compared whole and without regard to case. An empty or missing enrollment
            // list gives false.
            foreach (string name in callReadConfigValueAL((uint)reg.REG_BIODBNAMES, (char)0) ?? new ArrayList())
                if (name.ToLower() == face.ToLower())
                    return true;
            return false;
        }

        public static void EnableFA()
        {
            Engine.Enable();
        }

        public static void SetCameraLED(bool on)
        {
            Engine.CameraLED(on);
        }

        public static void ShowCameraPropertiesDialog(IntPtr owner)
        {
            Engine.ShowCameraProperties(owner);
        }

        /// <summary>
        /// Removes the main pages' elements so that each reads as its default.
        /// </summary>
        public static void callLoadDefaults()
        {
            // Only these seven elements are removed; others, such as REG_RECOSTRENGTH, keep their
            // values.
            foreach (reg id in new reg[] { reg.REG_SECLEVEL, reg.REG_LOCKINGTIME, reg.REG_WEBPASSWORD, reg.REG_BALLOONMESSAGES,
                                           reg.REG_HIDETRAYICON, reg.REG_PICTURELOG, reg.REG_REQUIREPASSWORDS })
                WriteValue((uint)id, null);
        }

        /// <summary>
        /// The top-left point at which window h ends at the lower right of the working area.
        /// </summary>
        public static void fGetPointAtLowerRight(IntPtr h, out Int64 x, out Int64 y)
        {
            RECT r;
            // GetWindowRect gives screen coordinates, and only the width and height taken from
            // them are used.
            GetWindowRect(h, out r);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // For example, a 300x200 window on a working area whose right edge is 1920 and bottom
            // edge is 1040 gets x 1620 and y 840.
            x = area.Right - (r.Right - r.Left);
            y = area.Bottom - (r.Bottom - r.Top);
        }
    }
}
