namespace b_Setup.Common
{
    /// <summary>
    /// ucKeyValue 显示的编辑控件
    /// </summary>
    public enum EucKeyValue
    {
        ColumnTextBox,
        ColumnCheckBox,
        ColumnComboBox,
        ColumnRsCom
    }
}
