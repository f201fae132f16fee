/*
 * Shows a running communication count for one IP entry, together with the time the count last went
 * up.
 */
using System;
using System.Windows.Controls;

namespace RenbeNor
{
    /// <summary>
    /// ucIPList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ucIPList : UserControl
    {
        public ucIPList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 통신건수값 올라감.
        /// </summary>
        public void AddCount()
        {
            // Posted to the control's dispatcher so it can be called from any thread. The count is
            // parsed back from the label's own content, and Convert.ToInt32 turns null content
            // into 0, so an empty label shows 1 after the first call.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                lbDateTime.Content = DateTime.Now.ToString("HH:mm:ss");
                lbCount.Content = (Convert.ToInt32(lbCount.Content) + 1).ToString();
            }));
        }
    }
}
