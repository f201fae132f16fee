/*
 * Registers and lists work orders. The register button builds a WorkOrder from the equipment combo
 * box, the model text and the expected-time field, and sends it through DXProc.Set with
 * WORKORDER_SET. On success it reloads the list. GetWorkOrder does the reload: it queries
 * WORKORDER_GET for the date in the date editor and rebuilds the stack panel with one
 * DXWorkOrderItem per returned row. The search button runs the same reload.
 */
using DevExpress.Xpf.Editors;
using RenbeNor.ENTITIES;
using RenbeNor.LIB;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RenbeNor
{
    /// <summary>
    /// DXWorkOrder.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DXWorkOrder : DevExpress.Xpf.Core.DXWindow
    {
        public DXWorkOrder()
        {
            InitializeComponent();

            // Starts the query date at today, so a search without touching the editor lists the
            // same day that new orders are stamped with.
            deDateTime.DateTime = DateTime.Now;
        }

        /// <summary>
        /// 작업지시 등록
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddWorkOrder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WorkOrder entity = new WorkOrder();
                // The registration date is always today, not the date in the editor; the reload
                // afterwards uses the editor's date, so a new order only shows up if the editor is
                // on today.
                entity.wo_dt = DateTime.Now.ToString("yyyy-MM-dd");
                entity.mc_nm = cbiot_ip.Text;
                // SelectedItem is cast without a null check; with nothing selected this throws and
                // the catch below shows the error.
                entity.iot_ip = ((ComboBoxEditItem)cbiot_ip.SelectedItem).Tag.ToString();

                // Both text checks run before anything is sent, so an empty model or time field
                // sends nothing to the database.
                if(temodel_nm.Text == "")
                {
                    MessageBox.Show("작업모델이 등록되지 않았습니다.", "알림", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                entity.model_nm = temodel_nm.Text;
                

                if (teext.Text == "")
                {
                    MessageBox.Show("예상소요시간이 등록되지 않았습니다.", "알림", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // The numeric mask with "d" keeps the text to digits, but a value past Int32 range
                // throws here and the catch shows the error.
                entity.ext = Convert.ToInt32(teext.Text);

                // DXProc.Set returns 0 when the procedure fills @sVal with error text or an
                // exception occurs, and 1 otherwise.
                int nRes = DXProc.Set(eSP.WORKORDER_SET, entity);
                if (nRes == 0)
                {
                    MessageBox.Show("작업지시 등록에 실패하였습니다. 관리자에게 문의하세요.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }


                MessageBox.Show("작업지시가 등록되었습니다!", "알림", MessageBoxButton.OK, MessageBoxImage.Information);

                GetWorkOrder();
            }
            catch (Exception ex)
            {
                MessageBox.Show("작업지시 등록에 실패하였습니다.\n" + ex.Message, "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void GetWorkOrder()
        {
            try
            {
                // The panel is emptied before the query, so a failed or empty result leaves it
                // blank rather than showing the previous date's orders.
                _sp.Children.Clear();


                WorkOrder entity = new WorkOrder();
                // Only the date is set; the other WorkOrder properties that are still null are
                // left out of the procedure's parameters, while value-type properties such as idx
                // and ext are sent as 0.
                entity.wo_dt = deDateTime.DateTime.ToString("yyyy-MM-dd");
                List<WorkOrder> OrderList = DXProc.Get(eSP.WORKORDER_GET, entity);
                if (OrderList == null)
                {
                    MessageBox.Show("데이터 조회에 실패했습니다. 네트워크 상태를 확인 해 주세요.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if(OrderList.Count == 0)
                {
                    MessageBox.Show("해당 날짜의 작업지시가 존재하지 않습니다.", "ERROR", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                for (int i = 0; i < OrderList.Count; i++)
                {
                    DXWorkOrderItem di = new DXWorkOrderItem();
                    di.idx = OrderList[i].idx;
                    // The number shown is the row's 1-based position in the query result. Each
                    // item is inserted at index 0, so the panel shows the rows in reverse: three
                    // rows appear as 3, 2, 1 from the top.
                    di.lbno.Content = (i + 1).ToString();
                    di.lbmc_nm.Content = OrderList[i].mc_nm;
                    di.lbmodel_nm.Content = OrderList[i].model_nm;
                    di.lbext.Content = OrderList[i].ext.ToString();
                    _sp.Children.Insert(0, di);
                }
            }
            catch
            {

            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            GetWorkOrder();
        }
    }
}
