using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace Tests
{
    // Runs the built program under the display of xvfb-run, with a HKEY_LOCAL_MACHINE of its own.
    public class SerialCheckTests : IDisposable
    {
        const string Store = "http://store.example/DownloadStore/";
        static readonly string[] Installed =
        {
            "<value name='DicID' type='int'>94</value>",
            "<value name='DicName' type='string'>医学英和大辞典第12版</value>",
            "<value name='DicPath' type='string'>/dic</value>",
            "<value name='DalleTiaDic' type='int'>1</value>",
        };
        readonly string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Process program;

        string DicValues
        {
            get { return Path.Combine(registry, "LocalMachine/software/dalletia_dic/obvetor/dic/0000005e/values.xml"); }
        }

        void Install(IEnumerable<string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DicValues));
            File.WriteAllText(DicValues, "<values>" + string.Concat(values) + "</values>");
        }

        void Start()
        {
            var start = new ProcessStartInfo("mono", "\"" + typeof(LMEDEJ12_Check.Form1).Assembly.Location + "\"") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            program = Process.Start(start);
        }

        int ExitCode()
        {
            Assert.True(program.WaitForExit(20000), "the program did not exit");
            return program.ExitCode;
        }

        public void Dispose()
        {
            if (!program.HasExited)
                program.Kill();
            if (Directory.Exists(registry))
                Directory.Delete(registry, true);
        }

        // "id name" for each window on the display
        static string[] Windows()
        {
            var list = new ProcessStartInfo("sh", "-c 'for w in $(xdotool search --name .); do echo \"$w $(xdotool getwindowname $w)\"; done'")
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process xdotool = Process.Start(list))
                return xdotool.StandardOutput.ReadToEnd().Split('\n');
        }

        static string WaitFor(string name)
        {
            for (int i = 0; i < 100; i++)
            {
                string window = Windows().FirstOrDefault(line => line.EndsWith(" " + name));
                if (window != null)
                    return window.Split(' ')[0];
                Thread.Sleep(200);
            }
            throw new TimeoutException("no window " + name);
        }

        static void Click(string button)
        {
            Process.Start("xdotool", "mousemove --window " + WaitFor(button) + " 10 10 click 1").WaitForExit();
        }

        [StructLayout(LayoutKind.Sequential)]
        struct XClientMessageEvent
        {
            public int type;
            public IntPtr serial;
            public int send_event;
            public IntPtr display, window, message_type;
            public int format;
            public IntPtr data0, data1, data2, data3, data4;
        }

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref XClientMessageEvent message);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        // Closes a window as a window manager does: with WM_DELETE_WINDOW.
        static void Close(string window)
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            var message = new XClientMessageEvent
            {
                type = 33, // ClientMessage
                window = new IntPtr(long.Parse(window)),
                message_type = XInternAtom(display, "WM_PROTOCOLS", false),
                format = 32,
                data0 = XInternAtom(display, "WM_DELETE_WINDOW", false),
            };
            XSendEvent(display, message.window, false, IntPtr.Zero, ref message);
            XCloseDisplay(display);
        }

        [Fact]
        public void WithoutTheDictionaryTheSerialFormOpens_ItsFourthChoiceOpensNoPage()
        {
            Start();
            WaitFor("シリアルNo");
            Click("終了");
            Assert.Equal(2, ExitCode());
        }

        [Theory]
        [InlineData("シリアル登録", "SerialRegister.aspx")]
        [InlineData("シリアル依頼", "SerialRequest.aspx")]
        [InlineData("シリアル参照", "SerialCheck.aspx")]
        public void EachChoiceOpensItsStorePage_ClosedWithoutSerial(string button, string page)
        {
            Start();
            Click(button);
            Close(WaitFor(Store + page + "?c=NANMEJ12B&p=w"));
            Assert.Equal(2, ExitCode());
            Assert.False(File.Exists(DicValues));
        }

        [Fact]
        public void InstalledDictionaryOpensTheRegistrationPageAtOnce()
        {
            Install(Installed);
            Start();
            string page = WaitFor(Store + "SerialRegister.aspx?c=NANMEJ12B&p=w");
            Assert.DoesNotContain(Windows(), line => line.EndsWith(" シリアルNo"));
            Close(page);
            Assert.Equal(2, ExitCode());
            Assert.DoesNotContain("SerialNo", File.ReadAllText(DicValues));
        }

        [Theory]
        [InlineData(0, "<value name='DicID' type='int'>95</value>")]
        [InlineData(1, "<value name='DicName' type='string'>医学英和大辞典第11版</value>")]
        [InlineData(2, "")]
        [InlineData(3, "<value name='DalleTiaDic' type='int'>0</value>")]
        public void OneValueOffBringsTheSerialForm(int index, string value)
        {
            Install(Installed.Select((installed, i) => i == index ? value : installed));
            Start();
            WaitFor("シリアルNo");
            Click("終了");
            Assert.Equal(2, ExitCode());
        }
    }
}
