namespace RenbeNor.ENTITIES
{
    /// <summary>
    /// 작업지시서 클래스
    /// </summary>
    public class WorkOrder
    {
        /// <summary>
        /// ID값
        /// </summary>
        public int idx { get; set; }
        /// <summary>
        /// 등록날짜
        /// </summary>
        public string wo_dt { get; set; }
        /// <summary>
        /// 설비IP
        /// </summary>
        public string iot_ip { get; set; }
        /// <summary>
        /// 설비명
        /// </summary>
        public string mc_nm { get; set; }
        /// <summary>
        /// 작업모델
        /// </summary>
        public string model_nm { get; set; }
        /// <summary>
        /// 예상소요시간
        /// </summary>
        public int ext { get; set; }
    }
}
