/*
 * Runs the main window of a TCP middleware server that collects text packets framed by '$' and '#'
 * from devices, answers time and version requests, and stores data packets through DXProc. The
 * constructor guards against a second running instance, builds the three log panels, starts a
 * one-second clock timer, creates the socket server, loads settings from Env and wires the
 * buttons. Socket events drive the rest. OnSConnect names each connection and broadcasts the time,
 * OnSConnected adds a device row for each new IP and reorders the rows by IP, and
 * OnSDataReceiveString rebuilds packets per connection and dispatches them by command. The static
 * ipList, ucIpList, _sp and ucCount change together: the connect handler extends them as a set and
 * the disconnect-all button resets them as a set.
 */
using DevExpress.Xpf.Core;
using RenbeNor.LIB;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace RenbeNor
{
    public partial class DXMainWindow : DXWindow
    {
        /// <summary>
        /// Ticks every second on the UI thread; it is created in SetTimer and stopped when the
        /// window unloads.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Server socket on port 5000, created by SetServer before any button handler can run; it
        /// accepts clients only while ServerActive is true.
        /// </summary>
        private EasySocketX.EasySocketXX socket;
        /// <summary>
        /// Holds the device row most recently created in socket_OnSConnected; each new row is also
        /// kept in ucIpList.
        /// </summary>
        private static ucIPList item;
        /// <summary>
        /// 연결(DataID)별로 아직 '#'을 받지 못한 패킷
        /// </summary>
        private Dictionary<string, string> _recvPackets = new Dictionary<string, string>();

        /// <summary>
        /// Shared log panels: raw packets go to the data log, lifecycle messages to the system log,
        /// and exceptions or rejected packets to the error log. Each is placed into its host
        /// control by the matching Set...Log method.
        /// </summary>
        public static DXListBox.TMListBox lp_datalog = new DXListBox.TMListBox();
        public static DXListBox.TMListBox lp_systemlog = new DXListBox.TMListBox();
        public static DXListBox.TMListBox lp_errorlog = new DXListBox.TMListBox();
        /// <summary>
        /// Vertical panel shown inside _sv with one ucIPList row per device; SortList rebuilds its
        /// child order.
        /// </summary>
        public static StackPanel _sp = new StackPanel();
        /// <summary>
        /// Known device IPs, kept parallel to ucIpList: both gain one entry together in
        /// socket_OnSConnected and are replaced together by the disconnect-all button.
        /// </summary>
        private static List<string> ipList = new List<string>();
        private static List<ucIPList> ucIpList = new List<ucIPList>();
        //장비리스트와 상태 갱신 시 리스트 번호 갱신을 순차적으로 하기 위함
        private static int ucCount = 0;

        public DXMainWindow()
        {
            // The result includes this process, so a length above one means another instance is
            // running.
            Process[] p = Process.GetProcessesByName("RenbeNor");
            if (p.Length > 1)
            {
                if (DXMessageBox.Show("이미 실행중인 서버가 있습니다.\n종료 후 실행하시겠습니까?", "경고", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    int currentId = Process.GetCurrentProcess().Id;
                    for (int i = 0; i < p.Length; i++)
                    {
                        if (p[i].Id != currentId)
                        {
                            // Kills every other instance and lets the current process continue its
                            // startup.
                            p[i].Kill();
                        }
                    }
                }
                else
                {
                    // 창을 닫고 화면, 타이머, 서버는 만들지 않는다.
                    Close();
                    // Returning here skips InitializeComponent, so no controls, timer or socket
                    // are created for this window.
                    return;
                }
            }
            InitializeComponent();

            string HostName = Dns.GetHostName();
            IPHostEntry ipInfo = Dns.GetHostByName(HostName);
            // Shows the first address that the host name resolves to in the caption.
            captionIP.Caption = "제어관리" + " [" + ipInfo.AddressList[0].ToString() + "]";

            _sp.Orientation = Orientation.Vertical;
            _sv.Content = _sp;

            // The log panels are set up first so that the timer, the server and the ini loading
            // below can write to them.
            SetDataLog();
            SetSystemLog();
            SetErrorLog();
            lp_datalog.Write("lannelin 수집 미들웨어 서버 v1.00");
            SetTimer();
            SetServer();
            // Loads the saved settings into the editors; the connection string on the next line is
            // built from those editors, so this order must be kept.
            GetIni();
            DbMsSQL.setConString(ini_databasePassword.Password, ini_databaseAccount.Text, ini_databaseTable.Text, ini_databaseIP.Text);
            Unloaded += (s, e) =>
            {
                // Stops the clock and takes the server offline when the window leaves the visual
                // tree.
                if (timer.IsEnabled) { timer.Stop(); }
                if (socket.ServerActive) { socket.ServerActive = false; }
            };

            btnShowFolder.Click += (s, e) =>
            {
                try
                {
                    // Opens the log location held by saveAsFile; failures go to the error log
                    // instead of reaching the UI.
                    Process.Start(saveAsFile.filePath); //로그 파일 위치
                }
                catch (Exception ex)
                {
                    lp_errorlog.Write("btnShowFolder() -> " + ex.Message);
                }
            };

            btnSaveini.Click += (s, e) =>
            {
                // Saves the five database fields under the DATABASE section, taking the password
                // from the masked editor.
                Env.SetEnv("DATABASE", "IP", ini_databaseIP.Text);
                Env.SetEnv("DATABASE", "PORT", ini_databasePort.Text);
                Env.SetEnv("DATABASE", "ACCOUNT", ini_databaseAccount.Text);
                Env.SetEnv("DATABASE", "PASSWORD", ini_databasePassword.Password);
                Env.SetEnv("DATABASE", "TABLE", ini_databaseTable.Text);
                DXMessageBox.Show("환경설정이 저장되었습니다.", "알림", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            };
            btnSaveini_Async.Click += (s, e) =>
            {
                // Stores the sync flag as "1" or "0", the form GetIni reads back, along with the
                // sync hour text that the timer compares each second.
                Env.SetEnv("TIMESYNC", "ISSYNC", cbIsSync.IsChecked == true ? "1" : "0");
                Env.SetEnv("TIMESYNC", "SYNCTIME", cbSyncTime.Text);
                DXMessageBox.Show("환경설정이 저장되었습니다.", "알림", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            };
            //서버시작
            btnStartServer.Click += (s, e) =>
            {
                //수집기와의 통신 패킷이 32Byte이므로 블록 크기를 그에 맞춘다.
                socket.SOneBlockSize = 32;
                // Starts accepting collector connections; the buttons then allow only stop,
                // disconnect-all and manual time sync.
                socket.ServerActive = true;
                lp_systemlog.Write("Middleware Server Program Started.");
                btnStartServer.IsEnabled = false;
                btnStopServer.IsEnabled = true;
                btnDisConnectAll.IsEnabled = true;
                btnAsyncTime.IsEnabled = true;
            };
            //서버정지
            btnStopServer.Click += (s, e) =>
            {
                // Takes the server offline and restores the button state that allows starting it
                // again.
                socket.ServerActive = false;
                lp_systemlog.Write("Middleware Server Program Stoped.");
                btnStartServer.IsEnabled = true;
                btnStopServer.IsEnabled = false;
                btnDisConnectAll.IsEnabled = false;
                btnAsyncTime.IsEnabled = false;
            };
            //접속된 수집기 연결 끊기
            btnDisConnectAll.Click += (s, e) =>
            {
                // Fresh lists and a zeroed counter make row numbers start again at 1 for the next
                // connections.
                ipList = new List<string>();
                ucIpList = new List<ucIPList>();
                ucCount = 0;
                // Drops every client before deactivating the server, then clears the rows shown in
                // _sp.
                socket.SDisconnectAll();
                socket.ServerActive = false;
                _sp.Children.Clear();
                btnStartServer.IsEnabled = true;
                btnStopServer.IsEnabled = false;
                btnDisConnectAll.IsEnabled = false;
                btnAsyncTime.IsEnabled = false;
            };
            btnAsyncTime.Click += (s, e) =>
            {
                // Sends the current server time to every connected collector, in the same frame
                // used to answer command 010. The log shows the returned count against
                // SConnectedCount.
                int sendCount = socket.SBrodcastMsg(String.Format("$011   {0:yyyyMMddHHmmss}  #", DateTime.Now));
                lp_systemlog.Write("Client Async Complete! (" + sendCount + "/" + socket.SConnectedCount + ")");
            };
            btnWorkOrder.Click += (s, e) =>
            {
                DXWorkOrder dx = new DXWorkOrder();
                //장비리스트의 IP를 설비 선택 항목으로
                for (int i = 0; i < ucIpList.Count; i++)
                {
                    // Fills the dialog's device choices from the IPs of the rows now shown, using
                    // each IP as both the text and the tag.
                    dx.cbiot_ip.Items.Add(new DevExpress.Xpf.Editors.ComboBoxEditItem() { Content = ucIpList[i].lbIP.Content, Tag = ucIpList[i].lbIP.Content });
                }
                // Opens the dialog modally, so this handler waits until it closes.
                dx.ShowDialog();
            };
            //닫기
            btnClose.Click += (s, e) =>
            {
                if (DXMessageBox.Show("서버를 종료하시겠습니까?", "알림", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    Close();
                }
            };

            cbIsShowPassword.EditValueChanged += (s, e) =>
            {
                // Checked shows the plain-text editor in bdPassword2 and hides the masked one in
                // bdPassword1. Hidden still reserves layout space, so the form does not shift.
                if ((s as DevExpress.Xpf.Editors.CheckEdit).IsChecked == true)
                {
                    bdPassword2.Visibility = Visibility.Visible;
                    bdPassword1.Visibility = Visibility.Hidden;
                }
                else
                {
                    bdPassword2.Visibility = Visibility.Hidden;
                    bdPassword1.Visibility = Visibility.Visible;
                }
            };
            ini_databasePassword.EditValueChanged += (s, e) =>
            {
                // The two password editors copy each other on every change, so both hold the same
                // value whichever one is visible.
                ini_databasePassword2.Text = ini_databasePassword.Password;
            };
            ini_databasePassword2.EditValueChanged += (s, e) =>
            {
                ini_databasePassword.Password = ini_databasePassword2.Text;
            };
        }

        /// <summary>
        /// Reads each setting through Env into one reused StringBuilder of capacity 255, so every
        /// read relies on GetEnv replacing the previous content. Each value goes into its editor
        /// and is logged, with the password masked.
        /// </summary>
        private void GetIni()
        {
            StringBuilder sb = new StringBuilder(255);
            Env.GetEnv("DATABASE", "IP", sb);
            ini_databaseIP.Text = sb.ToString();
            lp_systemlog.Write("INI - DATABASE IP : " + sb.ToString() +" -> 설정 완료");
            Env.GetEnv("DATABASE", "PORT", sb);
            ini_databasePort.Text = sb.ToString();
            lp_systemlog.Write("INI - DATABASE PORT : " + sb.ToString() + " -> 설정 완료");
            Env.GetEnv("DATABASE", "ACCOUNT", sb);
            ini_databaseAccount.Text = sb.ToString();
            lp_systemlog.Write("INI - DATABASE ACCOUNT : " + sb.ToString() + " -> 설정 완료");
            Env.GetEnv("DATABASE", "PASSWORD", sb);
            ini_databasePassword.Password = sb.ToString();
            ini_databasePassword2.Text = sb.ToString();
            lp_systemlog.Write("INI - DATABASE PASSWORD : ****** -> 설정 완료");
            Env.GetEnv("DATABASE", "TABLE", sb);
            ini_databaseTable.Text = sb.ToString();
            lp_systemlog.Write("INI - TABLE : " + sb.ToString() + " -> 설정 완료");

            Env.GetEnv("TIMESYNC", "ISSYNC", sb);
            // Only the exact string "1" turns sync on; an empty or any other value leaves it off.
            cbIsSync.IsChecked = sb.ToString() == "1";
            Env.GetEnv("TIMESYNC", "SYNCTIME", sb);
            cbSyncTime.Text = sb.ToString();
        }

        /// <summary>
        /// Orders the rows by IP: each row is removed and appended again in sorted order, then
        /// numbered by its sorted position. The IPs are compared as text, so with the same prefix
        /// an IP ending in .12 sorts before one ending in .3 and gets the lower number.
        /// </summary>
        private void SortList()
        {
            List<string> sortedIpList = ipList.OrderBy(q => q).ToList();
            for (int i = 0; i < sortedIpList.Count; i++)
            {
                for (int a = 0; a < ucIpList.Count; a++)
                {
                    if (sortedIpList[i] == ucIpList[a].lbIP.Content.ToString())
                    {
                        _sp.Children.Remove(ucIpList[a]);
                        // This replaces the number taken from ucCount when the row was created.
                        ucIpList[a].lbNo.Content = (i + 1).ToString();
                        _sp.Children.Add(ucIpList[a]);
                    }
                }
            }
        }

        /// <summary>
        /// Datalog Setting
        /// </summary>
        private void SetDataLog()
        {
            // Data log text is white; the sibling methods make the system log yellow and the error
            // log red.
            lp_datalog.SetForeGround(Brushes.White);
            lpDatalog.Content = lp_datalog;
        }

        /// <summary>
        /// SystemLog Setting
        /// </summary>
        private void SetSystemLog()
        {
            lp_systemlog.SetForeGround(Brushes.Yellow);
            lpSystemlog.Content = lp_systemlog;
        }

        /// <summary>
        /// ErrorLog Setting
        /// </summary>
        private void SetErrorLog()
        {
            lp_errorlog.SetForeGround(Brushes.Red);
            lpErrorlog.Content = lp_errorlog;
        }

        /// <summary>
        /// Timer Setting
        /// </summary>
        private void SetTimer()
        {
            try
            {
                timer = new DispatcherTimer();
                // With a one-second interval, the tick refreshes the clock labels and checks the
                // two reset times by exact second.
                timer.Interval = new TimeSpan(0, 0, 1);
                timer.Tick += (s, e) =>
                {
                    lbDate.Content = DateTime.Now.ToString("yyyy년 MM월 dd일");
                    lbTime.Content = DateTime.Now.ToString("HH:mm:ss");
                    // The trigger is built from the sync hour: a cbSyncTime text of "07" matches
                    // at "070000". An empty text gives "0000", which never equals a six-digit
                    // time.
                    if (DateTime.Now.ToString("HHmmss") == cbSyncTime.Text + "0000")
                    {
                        // Counts are cleared and the time broadcast is sent at the sync hour only
                        // when sync is turned on.
                        if (cbIsSync.IsChecked == true)
                        {
                            for (int i = 0; i < ucIpList.Count; i++)
                            {
                                ucIpList[i].lbCount.Content = "0";
                            }
                            // Sends the same time frame as the manual sync button to all connected
                            // collectors.
                            int sendCount = socket.SBrodcastMsg(String.Format("$011   {0:yyyyMMddHHmmss}  #", DateTime.Now));
                            lp_systemlog.Write("Client Async Complete! (" + sendCount + "/" + socket.SConnectedCount + ")");
                        }
                    }
                    // At 08:00:00 every row's count is reset whatever the sync setting, and one
                    // line is logged per device with its position out of the total.
                    if (DateTime.Now.ToString("HHmmss") == "080000")
                    {
                        for (int i = 0; i < ucIpList.Count; i++)
                        {
                            ucIpList[i].lbCount.Content = "0";
                            lp_systemlog.Write("[" + ucIpList[i].lbIP.Content + "] 생산수량이 초기화되었습니다." + (i + 1).ToString() + "/" + ucIpList.Count);
                        }
                    }
                };
                timer.Start();
                lp_systemlog.Write("타이머가 시작되었습니다.");
            }
            catch (Exception er)
            {
                lp_errorlog.Write("TIMER ERROR: " + er.Message);
                lp_errorlog.Write("타이머에 문제가 발생하여 종료 후 재시작됩니다.");
                timer.Stop();
                timer.Start();
            }
        }

        /// <summary>
        /// Server Setting
        /// </summary>
        private void SetServer()
        {
            // Wires the three socket events; the block size is set later, when the start button
            // activates the server.
            socket = new EasySocketX.EasySocketXX();
            socket.ServerPort = 5000;
            socket.OnSConnect += socket_OnSConnect;
            socket.OnSConnected += socket_OnSConnected;
            socket.OnSDataReceiveString += socket_OnSDataReceiveString;
        }

        /// <summary>
        /// 클라이언트에 변경이 있을 땐 리스트 중제
        /// </summary>
        /// <param name="DataID"></param>
        /// <param name="LocalName"></param>
        /// <param name="PeerIP"></param>
        /// <param name="PeerPort"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="UserDataSize"></param>
        /// <param name="UserDataPoint"></param>
        private void socket_OnSConnected(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint)
        {
            try
            {
                // DataID is the peer IP followed by the port in parentheses, as built in
                // socket_OnSConnect. The text before '(' is therefore the IP, and repeat
                // connections from one IP share a row.
                string StringIP = DataID.Split('(')[0];
                //무시
                if (StringIP == "0.0.0.0" || IP == "0.0.0.0")
                {
                    // Connections that report an all-zero address get no row.
                    return;
                }

                int mismatchCount = 0;
                // With an empty list the first IP is added here; the loop below then finds it as a
                // match and does not add it again.
                if (ipList.Count == 0)
                {
                    ucCount += 1;
                    item = new ucIPList();
                    item.lbNo.Content = ucCount.ToString();
                    item.lbIP.Content = StringIP;
                    item.lbDateTime.Content = DateTime.Now.ToString("HH:mm:ss");
                    ipList.Add(StringIP);
                    ucIpList.Add(item);
                    _sp.Children.Add(item);
                    SortList();
                }
                for (int i = 0; i < ipList.Count; ++i)
                {
                    if (StringIP != ipList[i])
                    {
                        mismatchCount++;
                    }
                    // mismatchCount counts entries that differ from StringIP. It reaches ipList.Count only on
                    // the last pass when no entry matched, so an unseen IP is added once; the
                    // list's growth ends the loop because i then equals the old Count.
                    if (mismatchCount == ipList.Count)
                    {
                        ucCount += 1;
                        item = new ucIPList();
                        item.lbNo.Content = ucCount.ToString();
                        item.lbIP.Content = StringIP;
                        item.lbDateTime.Content = DateTime.Now.ToString("HH:mm:ss");
                        ipList.Add(StringIP);
                        ucIpList.Add(item);
                        _sp.Children.Add(item);
                        SortList();
                    }
                }
            }
            catch (Exception ex)
            {
                lp_errorlog.Write("socket_OnSConnected() -> " + ex.Message);
            }
        }

        /// <summary>
        /// 클라이언트 연결이 들어왔을 때
        /// </summary>
        /// <param name="LocalName"></param>
        /// <param name="PeerIP"></param>
        /// <param name="PeerPort"></param>
        /// <param name="IP"></param>
        /// <param name="Port"></param>
        /// <param name="Connected"></param>
        /// <param name="SaveDataID"></param>
        /// <param name="UserDataSize"></param>
        private void socket_OnSConnect(string LocalName, string PeerIP, string PeerPort, string IP, string Port, ref bool Connected, ref string SaveDataID, ref int UserDataSize)
        {
            // Names the connection as the peer IP plus the port in parentheses. This DataID is how
            // the other handlers address the connection, split out its IP and key its partial
            // packets.
            SaveDataID = PeerIP + "(" + PeerPort + ")";
            lp_systemlog.Write("[" + SaveDataID + "] Client Connected!");
            // Each new connection triggers a time broadcast to all connected collectors; the
            // logged counts are the returned values, each raised by one.
            int sendCount = socket.SBrodcastMsg(String.Format("$011   {0:yyyyMMddHHmmss}  #", DateTime.Now));
            lp_systemlog.Write("Client Async Complete! (" + (sendCount + 1) + "/" + (socket.SConnectedCount + 1) + ")");
        }

        /// <summary>
        /// 수집으로부터 패킷을 받았을 때
        /// </summary>
        /// <param name="DataID"></param>
        /// <param name="DataString"></param>
        /// <param name="DataSize"></param>
        /// <param name="UserDataSize"></param>
        /// <param name="UserDataPoint"></param>
        /// <param name="OnTimeOut"></param>
        private void socket_OnSDataReceiveString(string DataID, string DataString, int DataSize, int UserDataSize, int UserDataPoint, bool OnTimeOut)
        {
            // 이 연결이 전에 받다 만 패킷을 이어서 조립한다.
            string _recvPacket = _recvPackets.TryGetValue(DataID, out string recvPacket) ? recvPacket : string.Empty;
            // An exception here, such as Substring on a packet shorter than four characters, stops
            // reading the rest of this chunk. The finally block still stores what was assembled.
            try
            {
                for (int i = 0; i < DataSize; i++)
                {
                    // Packets are framed by '$' and '#'. A '$' discards any partial packet and
                    // starts a new one, so a packet split across several receive calls is rebuilt
                    // in _recvPacket, kept per connection in _recvPackets.
                    if (DataString[i] == '$')
                    {
                        _recvPacket = string.Empty;
                        _recvPacket += DataString[i];
                    }
                    else if (DataString[i] == '#')
                    {
                        _recvPacket += DataString[i];

                        // Every complete packet is shown and written to the log file before any
                        // command check, including unanswered and rejected ones.
                        lp_datalog.Write(_recvPacket);
                        saveAsFile.Write(_recvPacket);

                        // Packets whose second character is "G" are logged and saved but not
                        // answered; the bytes after the '#' in this chunk are still read.
                        if (_recvPacket.Substring(1, 1) == "G") { continue; }
                        // The three characters after '$' select how the packet is handled.
                        string _strCMD = _recvPacket.Substring(1, 3);
                        //시간체크 응답
                        if (_strCMD == "010")
                        {
                            string s = String.Format("$011   {0:yyyyMMddHHmmss}  #", DateTime.Now);
                            // Answers a 010 request on the same connection with the current server
                            // time.
                            socket.SSendString(DataID, s);
                        }
                        //SW버젼
                        else if (_strCMD == "020")
                        {
                            string s = "$021                   #";
                            socket.SSendString(DataID, s);
                        }
                        //수집 Data
                        else if (_strCMD == "100")
                        {
                            ENTITIES.IOTPacket m = new ENTITIES.IOTPacket();
                            // Splits DataID into the IP, the text before '(', and the port, the
                            // text between '(' and ')'.
                            m.iot_ip = DataID.Split('(')[0];
                            m.iot_port = DataID.Split('(')[1].Split(')')[0];
                            m.packet = _recvPacket;
                            m.cmd = _strCMD;
                            // Fields sit at fixed positions: characters 4-5 give active_no,
                            // character 6 the signal, and characters 7-20 the 14-digit time. For
                            // example, "$100071" followed by fourteen zeros gives active_no 7,
                            // signal '1' and an all-zero time.
                            m.active_no = Convert.ToInt16(_recvPacket.Substring(4, 2));
                            m.signal = _recvPacket[6];
                            
                            // With an all-zero time the record takes the server's receive time,
                            // and the collector is sent the same time frame as for a 010 request.
                            if (_recvPacket.Substring(7, 14) == "00000000000000")
                            {
                                m.recvdt = DateTime.Now;
                                string s = String.Format("$011   {0:yyyyMMddHHmmss}  #", DateTime.Now);
                                socket.SSendString(DataID, s);
                            }
                            else
                            {
                                // Any other time must parse exactly as yyyyMMddHHmmss; a bad value
                                // throws into the catch below, so the record is not stored and the
                                // count is not raised.
                                m.recvdt = DateTime.ParseExact(_recvPacket.Substring(7, 14), "yyyyMMddHHmmss", new System.Globalization.CultureInfo("ko-KR", true));
                            }

                            // A result of 0 from the COUNT_SET call is logged as an SQL error; the
                            // row count below is still raised.
                            int nRes = DXProc.Set<ENTITIES.IOTPacket>(eSP.COUNT_SET, m);
                            if(nRes == 0)
                            {
                                lp_errorlog.Write(_recvPacket + " -> SQL ERROR");
                            }
                            //장비 통신건수 증가
                            ucIpList.Find(x => x.lbIP.Content.ToString() == m.iot_ip)?.AddCount();
                        }
                        else
                        {
                            // Any packet whose command matches none of the cases above is logged
                            // as unhandled.
                            lp_errorlog.Write(_recvPacket + " -> 처리할수 없는 데이터 입니다.");
                        }
                    }
                    else
                    {
                        // Characters before the first '$' also land here and are kept until a '$'
                        // clears them.
                        _recvPacket += DataString[i];
                    }
                }
            }
            catch (Exception ex)
            {
                lp_errorlog.Write("socket_OnSDataReceiveString() -> " + ex.Message);
            }
            finally
            {
                // Stores the partial packet for this connection, or the full packet just ended by
                // '#', so the next chunk continues from it; a later '$' clears it.
                _recvPackets[DataID] = _recvPacket;
            }
        }
    }
}
