using System;
using System.Windows.Controls;
using System.Windows.Media;

namespace DXListBox
{
    /// <summary>
    /// TMListBox.xaml에 대한 상호 작용 논리
    /// Write : 내용을 리스트 박스 하위에 추가합니다.
    /// </summary>
    public partial class TMListBox : UserControl
    {
        public TMListBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Counts labels up to 101; after that each new line drops the oldest, keeping at most 102
        /// labels shown.
        /// </summary>
        public int logCount = 0;
        int nFontSize = 12;
        SolidColorBrush scBrush = Brushes.White;

        public void Write(string str)
        {
            // Can be called from any thread; the label is built on the UI thread, queued in call
            // order.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Label lb = new Label();
                // Brush and font size are read when the queued action runs, so a change made right
                // after Write still applies to that line.
                lb.Foreground = scBrush;
                lb.Content = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") +  str;
                lb.FontSize = nFontSize;
                _sp.Children.Add(lb);
                if (logCount > 100) // 100개가 넘었을때 맨윗 내용 삭제.
                {
                    _sp.Children.RemoveAt(0);
                }
                else
                {
                    logCount++;

                }
                scrollViewer.ScrollToBottom();
            }));
        }

        /// <summary>
        /// ListView에 출력된 로그 내용을 지웁니다.
        /// </summary>
        public void Clear()
        {
            _sp.Children.Clear();
            logCount = 0;
        }

        /// <summary>
        /// ListView에 출력된 로그 내용의 폰트 사이즈를 지정합니다.
        /// </summary>
        /// <param name="nSize">지정할 사이즈</param>
        public void SetFontSize(int nSize)
        {
            nFontSize = nSize;
        }
        
        /// <summary>
        /// ListView에 출력된 로그 내용의 폰트 컬러를 지정합니다.
        /// </summary>
        /// <param name="brush">지정할 컬러</param>
        public void SetForeGround(SolidColorBrush brush)
        {
            scBrush = brush;
        }

        /// <summary>
        /// ListView 전체의 배경 컬러를 지정합니다.
        /// </summary>
        /// <param name="brush">지정할 컬러</param>
        public void SetBackground(SolidColorBrush brush)
        {
            _grid.Background = brush;
        }
    }
}
