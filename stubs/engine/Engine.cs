// Stand-in for the recognition engine, its service and the camera, which this project does not
// contain. Each call prints one line "engine: ..." and does only what the console can see of it.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace EngineStub
{
    public static class Engine
    {
        private static void Log(string format, params object[] args)
        {
            Console.WriteLine("engine: " + format, args);
        }

        public static void Commit(int type)
        {
            Log("commit {0}", type);
        }

        public static void Enable()
        {
            Log("enable");
        }

        public static void CameraLED(bool on)
        {
            Log("camera LED {0}", on ? "on" : "off");
        }

        // The service writes the element on the user's behalf.
        public static void WriteAsUser(double cookie, int id, string value)
        {
            Log("write as user {0} {1}={2}", cookie, id, value);
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\svifNS"))
                k.SetValue(id.ToString(), value);
        }

        public static void DeleteBioData(string user)
        {
            Log("delete biometric data {0}", user);
        }

        // The account at the keyboard is the face the camera has in view.
        public static string FaceInView()
        {
            string face = Environment.UserDomainName + "\\" + Environment.UserName;
            Log("face in view {0}", face);
            return face;
        }

        // The GECOS full name of the account in /etc/passwd.
        public static string FullName(string user)
        {
            Log("full name {0}", user);
            foreach (string line in File.ReadAllLines("/etc/passwd"))
            {
                string[] f = line.Split(':');
                if (f.Length > 4 && f[0] == user)
                    return f[4].Split(',')[0];
            }
            return "";
        }

        // The camera driver's property sheet, closed by the user.
        public static void ShowCameraProperties(IntPtr owner)
        {
            Log("camera properties {0}", owner);
            using (Form sheet = new Form())
            {
                sheet.Text = "Properties";
                sheet.ClientSize = new System.Drawing.Size(300, 200);
                sheet.ShowDialog();
            }
        }
    }
}
