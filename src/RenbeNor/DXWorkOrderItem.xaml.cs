/*
 * One row of the work-order list. It keeps the database idx of its order and deletes that order
 * through DXProc.Set with WORKORDER_DEL after a Yes/No confirmation.
 */
using RenbeNor.ENTITIES;
using RenbeNor.LIB;
using System.Windows;
using System.Windows.Controls;

namespace RenbeNor
{
    /// <summary>
    /// DXWorkOrderItem.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DXWorkOrderItem : UserControl
    {

        /// <summary>
        /// Set by the owning window from the query result; it is the only value sent for deletion.
        /// </summary>
        public int idx;
        public DXWorkOrderItem()
        {
            InitializeComponent();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("삭제하시겠습니까?", "삭제", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                WorkOrder wo = new WorkOrder();
                wo.idx = idx;
                int nRes = DXProc.Set(eSP.WORKORDER_DEL, wo);
                if (nRes == 0)
                {
                    MessageBox.Show("작업지시 삭제에 실패하였습니다. 관리자에게 문의하세요.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (nRes == 1)
                {
                    MessageBox.Show("삭제되었습니다!", "알림", MessageBoxButton.OK, MessageBoxImage.Information);
                    // On success the row is hidden, not removed from the parent panel, so it stays
                    // there until the list is reloaded.
                    Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
