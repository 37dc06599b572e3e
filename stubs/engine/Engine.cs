// Stand-in for the recognition engine, its service and the camera, which this project does not
// contain. Each call prints one line "engine: ..." and does only what the console can see of it.
using System;
using System.IO;
using System.Runtime.InteropServices;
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

        // The camera driver's property sheet: a plain X window captioned "Properties", closed by
        // the user. It draws nothing, so no GDI+ call runs on this thread, which the console aborts.
        public static void ShowCameraProperties(IntPtr owner)
        {
            Log("camera properties {0}", owner);
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            IntPtr sheet = XCreateSimpleWindow(display, XDefaultRootWindow(display), 0, 0, 300, 200, 0, IntPtr.Zero, new IntPtr(0xe0e0e0));
            IntPtr close = XInternAtom(display, "WM_DELETE_WINDOW", false);
            long[] e = new long[24];
            try
            {
                XStoreName(display, sheet, "Properties");
                XSetWMProtocols(display, sheet, ref close, 1);
                XMapWindow(display, sheet);
                XFlush(display);
                // ClientMessage (33) carrying WM_DELETE_WINDOW in its first data word.
                while ((int)e[0] != 33 || e[7] != (long)close)
                {
                    if (XPending(display) > 0)
                        XNextEvent(display, e);
                    else
                        System.Threading.Thread.Sleep(50);
                }
            }
            finally
            {
                XDestroyWindow(display, sheet);
                XCloseDisplay(display);
            }
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint border, IntPtr borderPixel, IntPtr background);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XStoreName(IntPtr display, IntPtr window, string name);
        [DllImport("libX11.so.6")] static extern int XSetWMProtocols(IntPtr display, IntPtr window, ref IntPtr protocols, int count);
        [DllImport("libX11.so.6")] static extern int XMapWindow(IntPtr display, IntPtr window);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XPending(IntPtr display);
        [DllImport("libX11.so.6")] static extern int XNextEvent(IntPtr display, long[] e);
        [DllImport("libX11.so.6")] static extern int XDestroyWindow(IntPtr display, IntPtr window);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
    }
}
