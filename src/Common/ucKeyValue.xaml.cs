using System.Windows;
using System.Windows.Controls;

namespace b_Setup.Common
{
    /// <summary>
    /// ucKeyValue.xaml 的交互逻辑：一行配置，标题为配置键，按 KeyValueType 显示对应的编辑控件
    /// </summary>
    public partial class ucKeyValue : UserControl
    {
        /// <summary>
        /// Only the setter changes visibility. Until it is set, the editors show as the XAML
        /// declares them.
        /// </summary>
        private EucKeyValue keyValueType = EucKeyValue.ColumnTextBox;

        public ucKeyValue()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 配置键，也是这一行的标题
        /// </summary>
        public string AttributeKey
        {
            get { return lblKey.Text; }
            set { lblKey.Text = value; }
        }

        public EucKeyValue KeyValueType
        {
            get { return keyValueType; }
            set
            {
                keyValueType = value;
                // Exactly one editor is visible for each type. The others collapse and take no
                // space.
                txtValue.Visibility = value == EucKeyValue.ColumnTextBox ? Visibility.Visible : Visibility.Collapsed;
                chkValue.Visibility = value == EucKeyValue.ColumnCheckBox ? Visibility.Visible : Visibility.Collapsed;
                cbLanguage.Visibility = value == EucKeyValue.ColumnComboBox ? Visibility.Visible : Visibility.Collapsed;
                spRsCom.Visibility = value == EucKeyValue.ColumnRsCom ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string txtText
        {
            get { return txtValue.Text; }
            set { txtValue.Text = value; }
        }

        public bool cbCheck
        {
            // An unchecked or indeterminate box reads as false.
            get { return chkValue.IsChecked == true; }
            set { chkValue.IsChecked = value; }
        }

        public string LanguageValue
        {
            // These accessors work whatever KeyValueType is, even on hidden editors.
            get { return cbLanguage.Text; }
            set { cbLanguage.Text = value; }
        }

        public string RsComValue
        {
            get { return cbCOM.Text; }
            set { cbCOM.Text = value; }
        }

        public string BaudRateValue
        {
            get { return cbBaudRate.Text; }
            set { cbBaudRate.Text = value; }
        }
    }
}
