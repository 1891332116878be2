/*
 * Bridges one radio's CAT serial port to up to three application serial ports. The Connect handler
 * opens the rig port and each app port whose box is filled, then starts a background thread. On
 * each pass that thread lets every app read its port into the shared queue, then drains the queue
 * oldest first, writing each command to the radio through SendRig and handing the answer to the
 * app whose number the command carries. The CAT type chosen in the form, kept in a static field,
 * decides how SendRig knows an answer has ended. Closing the form stops and joins the thread, then
 * closes the ports and saves the window position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using HamComMixer.Properties;

namespace HamComMixer
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Static, so the app objects and MixThread share one queue; MixThread takes commands out
        /// only while holding mutex.
        /// </summary>
        public static Queue<AppCommand> queCmd = new Queue<AppCommand>();
        public static Mutex mutex = new Mutex();
        /// <summary>
        /// Read by SendRig on the mixing thread to decide how an answer ends; set through
        /// comboBoxType's handler.
        /// </summary>
        public static int SelectComTypeIndex = 0;//0:YAESU 1:KENWOOD 2:ICOM
        /// <summary>
        /// Set when the form closes; MixThread checks it once per pass, and SendRig stops showing
        /// port errors once it is set.
        /// </summary>
        public static bool fThreadExit = false;

        public SerialPort serialPortRig = new SerialPort();
        /// <summary>
        /// Built with numbers 0 to 2 in index order; MixThread routes each answer by indexing this
        /// array with the command's iAppNo.
        /// </summary>
        public AppCode[] appCode = { new AppCode(0), new AppCode(1), new AppCode(2) };
        Thread threadMix;

        public FormMain()
        {
            InitializeComponent();
            string[] sPorts = SerialPort.GetPortNames();
            comboBoxRig.Items.AddRange(sPorts);
            // One label and one port box per app, 27 pixels apart: App1 at y 96 and App3 at y 150,
            // above the Connect button at 174. buttonConnect_Click finds the boxes by the names
            // comboBoxApp1 to comboBoxApp3.
            for (int i = 0; i < appCode.Length; i++)
            {
                Controls.Add(new Label { Name = "labelApp" + (i + 1), Text = "App" + (i + 1), AutoSize = true, Location = new Point(12, 96 + i * 27) });
                ComboBox comboBoxApp = new ComboBox { Name = "comboBoxApp" + (i + 1), Location = new Point(60, 93 + i * 27) };
                comboBoxApp.Items.AddRange(sPorts);
                Controls.Add(comboBoxApp);
            }
            // Setting the index fires comboBoxType_SelectedIndexChanged, so SelectComTypeIndex
            // also starts at 0.
            comboBoxType.SelectedIndex = 0;
            comboBoxBaud.SelectedIndex = 1;//9600
            // With StartPosition Manual, the window reopens where FormClosing saved it.
            Location = Settings.Default.MyLocation;
        }

        // Number of bytes the radio answers to a Yaesu command, by its opcode.
        public static int GetYaesuCatCmdresponsByte(byte bOpcode)
        {
            switch (bOpcode)
            {
                case 0x03://read frequency and mode
                    return 5;
                case 0xbb://read EEPROM
                    return 2;
                case 0xe7://RX status
                case 0xf7://TX status
                case 0x00://LOCK ON
                case 0x80://LOCK OFF
                case 0x08://PTT ON
                case 0x88://PTT OFF
                    return 1;
                // An unknown opcode yields 0, so SendRig writes the command and returns without
                // reading anything.
                default:
                    return 0;
            }
        }

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectComTypeIndex = comboBoxType.SelectedIndex;
        }

        private void buttonConnect_Click(object sender, EventArgs e)
        {
            try
            {
                serialPortRig.PortName = comboBoxRig.Text;
                serialPortRig.BaudRate = int.Parse(comboBoxBaud.Text);
                // This 200 ms timeout is what ends SendRig's wait for Kenwood and ICOM answers and
                // for Yaesu answers that come up short.
                serialPortRig.ReadTimeout = 200;
                serialPortRig.Open();
            }
            catch (Exception ex)
            {
                // A rig port that fails to open stops here, before any app port is opened or the
                // thread starts.
                MessageBox.Show(ex.Message + " Rig");
                return;
            }
            foreach (AppCode app in appCode)
            {
                // App 0 reads comboBoxApp1, app 1 reads comboBoxApp2, and so on.
                string sPort = Controls["comboBoxApp" + (app.iMyAppNo + 1)].Text;
                if (sPort == "")//an empty field stays unconnected
                {
                    continue;
                }
                try
                {
                    app.serialPortApp.PortName = sPort;
                    app.serialPortApp.Open();
                    app.fComConnect = true;
                }
                catch (Exception ex)
                {
                    // A failing app port is only reported; the other ports and the thread still
                    // start, and this app's fComConnect is not set.
                    MessageBox.Show(ex.Message + " App:" + app.iMyAppNo.ToString());
                }
            }
            fThreadExit = false;
            threadMix = new Thread(MixThread) { IsBackground = true };
            threadMix.Start();
            // Disabling the button keeps a second mixing thread from starting on ports that are
            // already open.
            buttonConnect.Enabled = false;
        }

        // Takes each app's commands to the radio, oldest first, and hands each answer back to its app.
        void MixThread()
        {
            while (!fThreadExit)
            {
                foreach (AppCode app in appCode)
                {
                    app.RecvApp();
                }
                while (true)
                {
                    mutex.WaitOne();
                    // The mutex is released before SendRig runs, so it is not held while waiting
                    // on the radio.
                    AppCommand appCmd = queCmd.Count > 0 ? queCmd.Dequeue() : null;
                    mutex.ReleaseMutex();
                    if (appCmd == null)
                    {
                        break;
                    }
                    appCode[appCmd.iAppNo].SendApp(SendRig(appCmd));
                }
                Thread.Sleep(10);
            }
        }

        // Writes one command to the radio and returns all it answers, an ICOM echo included.
        byte[] SendRig(AppCommand appCmd)
        {
            List<byte> listRecv = new List<byte>();
            try
            {
                serialPortRig.DiscardInBuffer();//drops what the radio sent unasked
                serialPortRig.Write(appCmd.byteCmd, 0, appCmd.byteCmd.Length);
                int iFrameTop = 0;
                // For Yaesu the loop reads exactly iRigResponsByte bytes; for the other types it
                // runs until one of the terminators below or a read timeout.
                while (SelectComTypeIndex != 0 || listRecv.Count < appCmd.iRigResponsByte)
                {
                    byte b = (byte)serialPortRig.ReadByte();
                    listRecv.Add(b);
                    if (SelectComTypeIndex == 1 && b == 0x3b)//;
                    {
                        break;
                    }
                    if (SelectComTypeIndex == 2 && b == 0xfd)
                    {
                        // A frame equal to the command is the radio's echo; the answer follows it.
                        if (BitConverter.ToString(listRecv.ToArray(), iFrameTop) != BitConverter.ToString(appCmd.byteCmd))
                        {
                            break;
                        }
                        // Example: the ICOM command FE FE 94 E0 03 FD first comes back as six
                        // equal bytes, so the next frame starts at 6; the 11-byte answer ending in
                        // FD differs and ends the loop with 17 bytes.
                        iFrameTop = listRecv.Count;
                    }
                }
            }
            catch (TimeoutException)
            {
                // A silent radio ends the wait with what arrived.
            }
            catch (Exception ex)
            {
                // Once closing has set fThreadExit, errors are not shown.
                if (fThreadExit == false)
                {
                    MessageBox.Show(ex.Message + " Rig");
                }
            }
            return listRecv.ToArray();
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            fThreadExit = true;
            // Null when Connect was never clicked.
            if (threadMix != null)
            {
                // Waits for the current pass to finish, so the ports close only after the thread
                // has stopped using them.
                threadMix.Join();
            }
            serialPortRig.Close();
            foreach (AppCode app in appCode)
            {
                app.serialPortApp.Close();
            }
            Settings.Default.MyLocation = Location;
            Settings.Default.Save();
        }
    }
}
