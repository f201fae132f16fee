using System;

namespace RenbeNor.ENTITIES
{
    /// <summary>
    /// Property names must match result set columns, which mDT2List fills by name.
    /// </summary>
    public class IOTPacket
    {
        /// <summary>
        /// iot_term_data idx
        /// </summary>
        public int idx { get; set; }
        /// <summary>
        /// IP
        /// </summary>
        public string iot_ip { get; set; }
        /// <summary>
        /// 포트
        /// </summary>
        public string iot_port { get; set; }
        /// <summary>
        /// Command
        /// </summary>
        public string cmd { get; set; }
        /// <summary>
        /// 패킷
        /// </summary>
        public string packet { get; set; }
        /// <summary>
        /// ACTIVE_NO
        /// </summary>
        public Int16 active_no { get; set; }
        /// <summary>
        /// Signal
        /// </summary>
        public char signal { get; set; }
        /// <summary>
        /// 일시
        /// </summary>
        public DateTime recvdt { get; set; }
    }
}
