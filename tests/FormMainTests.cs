/*
 * Tests drive FormMain end to end over virtual serial pairs made by socat, with radio.py run by
 * python3 on the far end of the rig pair. Each test makes its pairs in a fresh temp folder,
 * connects the form with the chosen CAT type, and writes and reads through the far ends of the app
 * pairs. Dispose closes the form, clears the static queue, closes far ports and kills started
 * processes. Parallel runs are disabled because FormMain keeps static state and saved settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HamComMixer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FormMainTests : IDisposable
{
    /// <summary>
    /// A new folder per test instance keeps link names such as app1 from clashing between tests.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
    readonly List<Process> listProc = new List<Process>();
    readonly List<SerialPort> listPort = new List<SerialPort>();
    FormMain form;

    public void Dispose()
    {
        form?.Close();
        // The queue is static, so leftover commands would leak into the next test.
        FormMain.queCmd.Clear();
        listPort.ForEach(p => p.Close());
        listProc.ForEach(p => p.Kill());
    }

    void Start(string file, string args)
    {
        listProc.Add(Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }));
    }

    // A virtual port pair: the program's end is the returned path, the far end that path + "-far".
    string Pair(string name)
    {
        string path = Path.Combine(dir, name);
        Start("socat", $"pty,raw,echo=0,link={path} pty,raw,echo=0,link={path}-far");
        // Waits until socat has made the far link before anything tries to open it.
        while (!File.Exists(path + "-far"))
        {
            Thread.Sleep(20);
        }
        return path;
    }

    SerialPort Far(string path)
    {
        // A 3000 ms timeout makes a missing answer fail the test instead of hanging it.
        SerialPort port = new SerialPort(path + "-far") { ReadTimeout = 3000 };
        port.Open();
        listPort.Add(port);
        return port;
    }

    // Reads n bytes, then checks that nothing more comes.
    static byte[] Read(SerialPort port, int n)
    {
        byte[] b = new byte[n];
        for (int i = 0; i < n; i++)
        {
            b[i] = (byte)port.ReadByte();
        }
        // After half a second with no further bytes, an extra or repeated answer fails the test.
        Thread.Sleep(500);
        Assert.Equal(0, port.BytesToRead);
        return b;
    }

    // Shows the window with the radio stand-in of the CAT type on the radio's port, fills the app ports and connects.
    void Connect(int iType, params string[] apps)
    {
        string rig = Pair("rig");
        // Resolved relative to the test binary folder, four levels up.
        string stubs = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs");
        Start("python3", $"{stubs}/radio.py {new[] { "yaesu", "kenwood", "icom" }[iType]} {rig}-far");
        form = new FormMain();
        form.Show();
        ((ComboBox)form.Controls["comboBoxType"]).SelectedIndex = iType;
        form.Controls["comboBoxRig"].Text = rig;
        for (int i = 0; i < apps.Length; i++)
        {
            form.Controls["comboBoxApp" + (i + 1)].Text = apps[i];
        }
        ((Button)form.Controls["buttonConnect"]).PerformClick();
    }

    [Fact]
    public void WindowOpensWhereItWasClosed()
    {
        // A random x keeps the check from passing on a position saved by an earlier run.
        Point point = new Point(new Random().Next(1000), 45);
        form = new FormMain();
        form.Show();
        form.Location = point;
        // Closing fires FormClosing, which saves Location for the next form.
        form.Close();
        form = new FormMain();
        form.Show();
        Assert.Equal(point, form.Location);
    }

    [Fact]
    public void YaesuAnswerLengthByOpcode()
    {
        Assert.Equal(5, FormMain.GetYaesuCatCmdresponsByte(0x03));
        Assert.Equal(1, FormMain.GetYaesuCatCmdresponsByte(0xe7));
        Assert.Equal(1, FormMain.GetYaesuCatCmdresponsByte(0x00));
        Assert.Equal(0, FormMain.GetYaesuCatCmdresponsByte(0x01));
    }

    [Fact]
    public void YaesuEachAppGetsItsOwnAnswers()
    {
        string app1 = Pair("app1"), app2 = Pair("app2");
        Connect(0, app1, app2);
        SerialPort port1 = Far(app1), port2 = Far(app2);
        port1.Write(new byte[] { 0, 0, 0, 0, 0x03 }, 0, 5);
        // Two commands in one write: opcode 0x01 maps to 0 answer bytes, so only the 0x03 read is
        // answered, and the expected bytes are the values the first command set.
        port2.Write(new byte[] { 0x01, 0x42, 0x50, 0x00, 0x01, 0, 0, 0, 0, 0x03 }, 0, 10);
        Assert.Equal(5, Read(port1, 5).Length);
        Assert.Equal(new byte[] { 0x01, 0x42, 0x50, 0x00, 0x01 }, Read(port2, 5));
    }

    [Fact]
    public void KenwoodSplitCommandAnsweredAfterSetWithNoAnswer()
    {
        string app1 = Pair("app1");
        Connect(1, app1);
        SerialPort port = Far(app1);
        // The set command FA00014074000; gets no answer and ends on the read timeout; FA; arrives
        // split across two writes and is answered with the set frequency.
        port.Write("FA00014074000;F");
        Thread.Sleep(300);
        port.Write("A;");
        Assert.Equal("FA00014074000;", Encoding.ASCII.GetString(Read(port, 14)));
    }

    [Fact]
    public void IcomEchoAndAnswerReachTheApp()
    {
        string app1 = Pair("app1");
        Connect(2, app1);
        Far(app1).Write(new byte[] { 0xfe, 0xfe, 0x94, 0xe0, 0x03, 0xfd }, 0, 6);
        // Six echo bytes followed by the 11-byte answer, 17 in all.
        Assert.Equal(new byte[] { 0xfe, 0xfe, 0x94, 0xe0, 0x03, 0xfd, 0xfe, 0xfe, 0xe0, 0x94, 0x03, 0x00, 0x40, 0x07, 0x07, 0x00, 0xfd },
            Read(listPort[0], 17));
    }

    [Fact]
    public void RecvAppSplitsOneReadIntoCommandsAcrossTheRingEnd()
    {
        string app = Pair("app");
        // Both ring indices start at 4094 so that, per the test's name, the six written bytes run
        // past the ring's end.
        AppCode appCode = new AppCode(2) { fComConnect = true, iAppBufEnq = 4094, iAppBufDeq = 4094 };
        appCode.serialPortApp.PortName = app;
        appCode.serialPortApp.Open();
        listPort.Add(appCode.serialPortApp);
        // Index 1 makes RecvApp split on the Kenwood terminator; the app number 2 in the expected
        // strings comes from the constructor.
        FormMain.SelectComTypeIndex = 1;
        Far(app).Write("FA;ID;");
        Thread.Sleep(300);
        appCode.RecvApp();
        Assert.Equal(new[] { "2 FA;", "2 ID;" }, FormMain.queCmd.Select(c => c.iAppNo + " " + Encoding.ASCII.GetString(c.byteCmd)));
    }
}
