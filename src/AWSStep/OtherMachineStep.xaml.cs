/*
 * A wizard page that edits settings in a configuration file through ucKeyValue controls, each tied
 * to one key by AttributeKey. getconfig loads the file through ConfigHelper and fills each control
 * according to its KeyValueType. updateConfig reads the controls back and writes them to the same
 * file, so getconfig must run first to set file. Next saves before raising NextClick.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using b_Setup.Common;

namespace b_Setup.AWSStep
{
    /// <summary>
    /// OtherMachineStep.xaml 的交互逻辑
    /// </summary>
    public partial class OtherMachineStep : System.Windows.Controls.UserControl
    {
        // new一个事件处理
        public delegate void NextClickEventArgs(object obj);
        public event NextClickEventArgs NextClick;

        public delegate void PreviousClickEventArgs();

        public event PreviousClickEventArgs PreviousClick;

        public OtherMachineStep()
        {
            InitializeComponent();
        }

        //初始化数据
        ConfigHelper ch = new ConfigHelper();
        /// <summary>
        /// Config file path, set by getconfig and reused by updateConfig.
        /// </summary>
        string file = "";

        public void getconfig(string file)
        {
            this.file = file;
            Dictionary<string, string> setConfig = ch.GetAppConfigs(file);
            // Every child of layout must be a ucKeyValue, since foreach casts each one. Keys
            // missing from the file leave their controls unchanged.
            foreach (ucKeyValue keyValue in layout.Children)
            {
                if (setConfig.ContainsKey(keyValue.AttributeKey))
                {
                    switch (keyValue.KeyValueType)
                    {
                        //这里可以根据上面的枚举自行增加其他控件
                        case EucKeyValue.ColumnTextBox:
                            keyValue.txtText = setConfig[keyValue.AttributeKey];
                            break;
                        case EucKeyValue.ColumnCheckBox:
                            // Only Y loads as checked.
                            keyValue.cbCheck = setConfig[keyValue.AttributeKey] == "Y";
                            break;
                        case EucKeyValue.ColumnComboBox:
                            keyValue.LanguageValue = setConfig[keyValue.AttributeKey];
                            break;
                        case EucKeyValue.ColumnRsCom:
                            // For example, COM3,9600,0,8,1 gives port COM3 and baud rate 9600. A
                            // value with fewer than three comma parts leaves the control
                            // unchanged.
                            string[] value = setConfig[keyValue.AttributeKey].Split(new char[] { ',' });
                            if (value.Length > 2)
                            {
                                keyValue.RsComValue = value[0];
                                keyValue.BaudRateValue = value[1];
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void updateConfig()
        {
            try
            {

                // Add throws on a key that appears twice among the controls. The catch then shows
                // the message and nothing is written.
                Dictionary<string, string> setConfig = new Dictionary<string, string>();
                foreach (ucKeyValue keyValue in layout.Children)
                {
                    switch (keyValue.KeyValueType)
                    {
                        case EucKeyValue.ColumnTextBox:
                            setConfig.Add(keyValue.AttributeKey, keyValue.txtText);
                            break;
                        case EucKeyValue.ColumnCheckBox:
                            setConfig.Add(keyValue.AttributeKey, keyValue.cbCheck ? "Y" : "N");
                            break;
                        case EucKeyValue.ColumnComboBox:
                            setConfig.Add(keyValue.AttributeKey, keyValue.LanguageValue);
                            break;
                        case EucKeyValue.ColumnRsCom:
                            // Saved as port,baud,0,8,1, which getconfig splits back into port and
                            // baud rate.
                            setConfig.Add(keyValue.AttributeKey, keyValue.RsComValue + "," + keyValue.BaudRateValue + ",0,8,1");
                            break;
                        default:
                            break;
                    }
                }
                ch.UpdateAppConfig(setConfig, file);
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (NextClick != null)
            {
                // Settings are written only when a handler is attached. NextClick is still raised
                // after a failed save, because updateConfig reports its own errors.
                updateConfig();
                NextClick(this);
            }
        }

        private void btnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (PreviousClick != null)
            {
                PreviousClick();
            }
        }
    }
}
