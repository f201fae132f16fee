// DevExpress WPF(DevExpress.Xpf.Docking) 대체(stand-in): 도킹 없이 패널을 나란히 놓기만 한다.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
    }

    /// <summary>
    /// 하위 항목을 Orientation 방향으로 같은 크기로 나눈다.
    /// </summary>
    public class LayoutGroup : UniformGrid
    {
        public LayoutGroup()
        {
            Orientation = Orientation.Horizontal;
        }

        public Orientation Orientation
        {
            get { return Rows == 1 ? Orientation.Horizontal : Orientation.Vertical; }
            set { Rows = value == Orientation.Horizontal ? 1 : 0; Columns = value == Orientation.Horizontal ? 0 : 1; }
        }
    }

    public class LayoutPanel : GroupBox
    {
        public object Caption
        {
            get { return Header; }
            set { Header = value; }
        }
    }
}
