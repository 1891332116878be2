/*
 * Relays bytes between one application's serial port and a shared command queue. RecvApp appends
 * every waiting byte to a 4096-byte ring buffer. It then scans from the dequeue pointer for a
 * frame end, using the rule chosen by FormMain.SelectComTypeIndex. Each complete frame is wrapped
 * in an AppCommand and added to FormMain.queCmd while FormMain.mutex is held. SendApp writes bytes
 * back to the same port. Both methods do nothing until fComConnect is true.
 */
using System;
using System.IO.Ports;
using System.Reflection.Emit;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Runtime.Remoting.Messaging;
using System.Net.NetworkInformation;
using System.Windows.Forms;




namespace HamComMixer
{
    /// <summary>
    /// Holds one extracted frame: the number of the AppCode that received it, the frame bytes, and
    /// the expected response byte count. RecvApp sets the count only for type index 0 and passes 0
    /// for both address bytes.
    /// </summary>
    public class AppCommand
    {
        
        public int iAppNo;
        public byte[] byteCmd;
        public int iRigResponsByte;
        public byte bRigAdd;
        public byte bAppAdd;
        public AppCommand(int no, byte[] bc, int nb, byte rigAdd, byte appAdd)
        {
            iAppNo= no;

            iRigResponsByte = nb;
            // The bytes are copied element by element, so the caller can reuse or drop its array
            // without changing this command.
            byteCmd = new byte[bc.Length];
            for(int i=0;i<bc.Length;i++)
            {
                byteCmd[i] = bc[i];
            }
            bRigAdd = rigAdd;
            bAppAdd = appAdd;
        }
    }




    //App側
    public class AppCode
    {
        /// <summary>
        /// This class never opens the port itself; reads and writes go through it only while
        /// fComConnect is true.
        /// </summary>
        public System.IO.Ports.SerialPort serialPortApp = new System.IO.Ports.SerialPort();
        public bool fComConnect = false; //com接続した場合にＴｒｕｅ//App,Rig

        //App  COMからデータを受けとった場合//バッファに格納
        public int iAppBufEnq = 0;//Appバッファーのエンキュー用ポインタ　要素数＝１　　　次も同じ　
        /// <summary>
        /// Bytes from iAppBufDeq up to iAppBufEnq form a partial frame that has not been enqueued
        /// yet.
        /// </summary>
        public int iAppBufDeq = 0;//Appバッファーのデュキュー用ポインタ
        /// <summary>
        /// Ring storage; both pointers wrap back to 0 on reaching 256 * 16.
        /// </summary>
        public byte[] bAppCmd = new byte[256 * 16];//App受信バッファ


        public byte[] bAppBuf = new byte[256 * 16];

        public int iMyAppNo=0;//App番号

       
        public int iTest = 0;

        public AppCode(int no)
        {
            iMyAppNo = no;
        }



        /// <summary>
        /// A write error is shown in a message box tagged with iMyAppNo and is not rethrown.
        /// </summary>
        public void SendApp(byte[] byteCmd) //App//コマンドをAppへ送る
        {
            try
            {
                if (fComConnect)//Com接続されたらMainAppで設定する
                {
                    serialPortApp.Write(byteCmd, 0, byteCmd.Length);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " AppSend:" + iMyAppNo.ToString());//エラーメッセージ表示
            }


        }



        //App
        public void RecvApp()//バッファに格納
        {
            
            if (fComConnect)//Com接続されたらMainAppで設定する
            {

                try
                {
                    int DataCount = 0;
                    // This is a snapshot: bytes that arrive after it are picked up by the next
                    // call.
                    int iBytes = serialPortApp.BytesToRead;//COMに受けとったバイト数　通常＝１

                    if (iBytes > 0)
                    {
                        for (int i = 0; i < iBytes; i++)//受け取ったバイト数をバッファーに格納する　ほとんど１
                        {
                            bAppCmd[iAppBufEnq] = (byte)serialPortApp.ReadByte();//読み取り
                            iAppBufEnq++;
                            if (iAppBufEnq >= 256 * 16)
                            {
                                iAppBufEnq = 0;
                            }
                            DataCount += 1;
                        }




                       

                        //受信されたデータからコマンドを抜き出す
                        {

                            // iDeqPtr walks the pending bytes, and iDataCount counts how many lie
                            // between iAppBufDeq and the current byte inclusive.
                            int iDeqPtr;
                            int iDataCount = 0;
                            iDeqPtr = iAppBufDeq;
                            bool fBreak = false;
                            do //受信バッファー内のデータを順番に読み取りコマンドを抜き出す
                            {

                                fBreak = false;
                                byte cmd = bAppCmd[iDeqPtr];
                                //comコマンドの読み取り　Accフェーズ
                                iDataCount += 1;

                                // Index 0 closes a frame after a fixed 5 bytes, index 1 at byte
                                // 0x3b, and index 2 at byte 0xfd. Any other index never sets
                                // fBreak, so nothing is enqueued and iAppBufDeq stays put.
                                switch (FormMain.SelectComTypeIndex)
                                {
                                    case 0:
                                        if (iDataCount >= 5)
                                        {
                                            fBreak = true;
                                        }

                                        break;
                                    case 1://1.9KENWOOD
                                        if (cmd == 0x3b)//;
                                        {
                                            fBreak = true;
                                        }

                                        break;
                                    case 2://ICOM
                                        if (cmd == 0xfd)
                                        {
                                            fBreak = true;
                                            
                                        }

                                        break;

                                }

                                //条件を満たしたら
                                if (fBreak)
                                {
                                    // Copies the frame with wraparound. Example: iAppBufDeq = 4094
                                    // and iDataCount = 3 read indices 4094, 4095 and then 4096 -
                                    // 4096 = 0.
                                    byte[] cmdStr = new byte[iDataCount];

                                    int addP=0;

                                    for (int i = 0; i < iDataCount; i++)
                                    {
                                        addP = (iAppBufDeq + i) < (256 * 16) ? (iAppBufDeq + i) : (iAppBufDeq + i) - (256 * 16);

                                        cmdStr[i] = bAppCmd[addP];
                                    }

                                    int RigResponsByte=0;

                                    switch (FormMain.SelectComTypeIndex)
                                    {
                                        case 0:
                                            // cmdStr[4] always exists here, because index 0 only
                                            // closes a frame at 5 bytes.
                                            RigResponsByte = FormMain.GetYaesuCatCmdresponsByte(cmdStr[4]);//Yaesuの場合

                                            break;
                                        case 1:

                                            break;
                                        case 2:

                                            break;

                                    }



                                    AppCommand appCmd = new AppCommand(iMyAppNo, cmdStr, RigResponsByte, 0, 0);

                                    //Applicationのバッファに入れる
                                    FormMain.mutex.WaitOne();
                                    FormMain.queCmd.Enqueue(appCmd);
                                    FormMain.mutex.ReleaseMutex();




                                    // Moves past the consumed frame. Continuing the example, 4094
                                    // + 3 = 4097 wraps to 1.
                                    iAppBufDeq += iDataCount;
                                    if (iAppBufDeq >= (256 * 16))//
                                    {
                                        iAppBufDeq = iAppBufDeq - 256 * 16;
                                    }

                                    // Restarts the count so the next frame is measured from the
                                    // new iAppBufDeq.
                                    iDataCount = 0;

                                }




                                // The scan ends when it reaches iAppBufEnq. Trailing bytes without
                                // a terminator stay pending, and the next call rescans them from
                                // iAppBufDeq with the count starting at zero.
                                iDeqPtr += 1;
                                if (iDeqPtr >= (256 * 16))
                                {
                                    iDeqPtr = 0;


                                }
                            }
                            while (iDeqPtr != iAppBufEnq);//受信バッファー内のデータを順番に読み取りコマンドを抜き出す




                            //受信されたデータからコマンドを抜き出す
                        }




                    }
                }
                catch (Exception e)
                {
                    // Errors raised while FormMain.fThreadExit is true are swallowed silently.
                    if (FormMain.fThreadExit == false)
                    {
                        MessageBox.Show(e.Message + " AppRecv:" + iMyAppNo.ToString());
                    }
                }

            }
            
        }


    }//App側



}
