using System.Windows;

namespace b_Setup
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 第一个命令行参数指定要打开的安装向导，没有参数时打开 AWS
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Window window;
            // Any first argument other than Setup or MainSetup opens AWS, and so does starting
            // with no arguments.
            switch (e.Args.Length > 0 ? e.Args[0] : "")
            {
                case "Setup":
                    window = new Setup();
                    break;
                case "MainSetup":
                    window = new MainSetup();
                    break;
                default:
                    window = new AWS();
                    break;
            }
            window.Show();
        }
    }
}
