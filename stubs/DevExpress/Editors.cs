// DevExpress WPF(DevExpress.Xpf.Editors) 대체(stand-in): RenbeNor가 쓰는 편집기와 멤버만 WPF 기본 컨트롤로 둔다.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DevExpress.Xpf.Editors
{
    public enum MaskType
    {
        None,
        Numeric
    }

    public class TextEdit : TextBox
    {
        public event EventHandler EditValueChanged;
        public MaskType MaskType { get; set; }
        public string Mask { get; set; }

        public TextEdit()
        {
            TextChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Numeric 마스크는 숫자만 입력받는다.
        /// </summary>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // The Mask string is never read here: Numeric lets only digit characters through, so a
            // minus sign or decimal separator is refused, whereas DevExpress builds the accepted
            // input from the Mask pattern.
            if (MaskType == MaskType.Numeric && !e.Text.All(char.IsDigit))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }
    }

    public class PasswordBoxEdit : ContentControl
    {
        public event EventHandler EditValueChanged;
        private readonly PasswordBox box = new PasswordBox();

        public PasswordBoxEdit()
        {
            Content = box;
            box.PasswordChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Password
        {
            get { return box.Password; }
            set { if (box.Password != value) { box.Password = value; } }
        }
    }

    public class CheckEdit : CheckBox
    {
        public event EventHandler EditValueChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            IsEditable = true;
        }

        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }
    }

    public class ComboBoxEditItem : ComboBoxItem
    {
    }

    public class DateEdit : DatePicker
    {
        public DateTime DateTime
        {
            get { return SelectedDate ?? DateTime.MinValue; }
            set { SelectedDate = value; }
        }
    }
}
