// EasySocketX(소켓 컴포넌트) 대체(replacement): RenbeNor가 부르는 멤버만 가진 실제 TCP 서버.
// 이벤트는 객체를 만든 스레드의 SynchronizationContext에서 실행된다(핸들러가 WPF 컨트롤을 만든다).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace EasySocketX
{
    public delegate void SConnectEventHandler(string LocalName, string PeerIP, string PeerPort, string IP, string Port, ref bool Connected, ref string SaveDataID, ref int UserDataSize);
    public delegate void SConnectedEventHandler(string DataID, string LocalName, string PeerIP, string PeerPort, string IP, string Port, int UserDataSize, int UserDataPoint);
    public delegate void SDataReceiveStringEventHandler(string DataID, string DataString, int DataSize, int UserDataSize, int UserDataPoint, bool OnTimeOut);

    public class EasySocketXX
    {
        /// <summary>
        /// 새 연결이 들어왔을 때(아직 접속 수에 들지 않음). Connected를 false로 하면 거부, SaveDataID가 그 연결의 DataID가 된다.
        /// </summary>
        public event SConnectEventHandler OnSConnect;
        /// <summary>
        /// 연결이 접속 목록에 들어간 뒤
        /// </summary>
        public event SConnectedEventHandler OnSConnected;
        /// <summary>
        /// SOneBlockSize 바이트까지 한 번 읽을 때마다
        /// </summary>
        public event SDataReceiveStringEventHandler OnSDataReceiveString;

        public int ServerPort { get; set; }
        public int SOneBlockSize { get; set; } = 1024;

        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly Dictionary<string, TcpClient> clients = new Dictionary<string, TcpClient>();
        private TcpListener listener;

        /// <summary>
        /// true: 모든 인터페이스의 ServerPort에서 대기, false: 대기를 멈추고 모든 연결을 닫는다.
        /// </summary>
        public bool ServerActive
        {
            get { return listener != null; }
            set
            {
                if (value == ServerActive) { return; }
                if (value)
                {
                    listener = new TcpListener(IPAddress.Any, ServerPort);
                    listener.Start();
                    new Thread(Accept) { IsBackground = true }.Start(listener);
                }
                else
                {
                    listener.Stop();
                    listener = null;
                    SDisconnectAll();
                }
            }
        }

        public int SConnectedCount
        {
            get { lock (clients) { return clients.Count; } }
        }

        /// <summary>
        /// 모든 연결에 보내고, 보낸 연결 수를 돌려준다.
        /// </summary>
        public int SBrodcastMsg(string msg)
        {
            List<string> ids;
            lock (clients) { ids = new List<string>(clients.Keys); }
            int count = 0;
            foreach (string id in ids)
            {
                if (SSendString(id, msg)) { count++; }
            }
            return count;
        }

        public void SDisconnectAll()
        {
            lock (clients)
            {
                foreach (TcpClient c in clients.Values) { c.Close(); }
                clients.Clear();
            }
        }

        public bool SSendString(string DataID, string msg)
        {
            TcpClient c;
            lock (clients)
            {
                if (!clients.TryGetValue(DataID, out c)) { return false; }
            }
            try
            {
                byte[] data = Encoding.ASCII.GetBytes(msg);
                c.GetStream().Write(data, 0, data.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void Accept(object state)
        {
            TcpListener l = (TcpListener)state;
            try
            {
                while (true)
                {
                    TcpClient c = l.AcceptTcpClient();
                    new Thread(Serve) { IsBackground = true }.Start(c);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(object state)
        {
            TcpClient c = (TcpClient)state;
            IPEndPoint peer = (IPEndPoint)c.Client.RemoteEndPoint;
            IPEndPoint local = (IPEndPoint)c.Client.LocalEndPoint;
            string localName = Dns.GetHostName(), peerIP = peer.Address.ToString(), peerPort = peer.Port.ToString();
            string ip = local.Address.ToString(), port = local.Port.ToString();
            bool connected = true;
            string id = peerIP + "(" + peerPort + ")";
            int userDataSize = 0;
            Raise(() => OnSConnect?.Invoke(localName, peerIP, peerPort, ip, port, ref connected, ref id, ref userDataSize));
            if (!connected)
            {
                c.Close();
                return;
            }
            lock (clients) { clients[id] = c; }
            Raise(() => OnSConnected?.Invoke(id, localName, peerIP, peerPort, ip, port, userDataSize, 0));
            try
            {
                NetworkStream stream = c.GetStream();
                byte[] buffer = new byte[SOneBlockSize];
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    string text = Encoding.ASCII.GetString(buffer, 0, n);
                    Raise(() => OnSDataReceiveString?.Invoke(id, text, n, userDataSize, 0, false));
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
            lock (clients)
            {
                TcpClient current;
                if (clients.TryGetValue(id, out current) && current == c) { clients.Remove(id); }
            }
            c.Close();
        }

        private void Raise(Action handler)
        {
            if (context == null) { handler(); }
            else { context.Send(_ => handler(), null); }
        }
    }
}
