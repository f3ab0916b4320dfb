/*
 * Sets up the phone application: the constructor hooks the global exception handler, runs
 * InitializeComponent, then builds the root navigation frame. The frame is created without being
 * shown, and a one-time Navigated handler makes it the root visual once the first navigation
 * completes, then detaches itself. A flag keeps the frame setup from running twice. With a
 * debugger attached, the frame rate counter is shown, idle detection is turned off, and navigation
 * failures and unhandled exceptions break into the debugger. The launching, activation,
 * deactivation and closing handlers are empty.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace 汇率查询
{
    public partial class App : Application
    {
        /// <summary>
        /// 提供对电话应用程序的根框架的轻松访问。
        /// </summary>
        /// <returns>电话应用程序的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }


        // 避免双重初始化
        private bool phoneApplicationInitialized = false;
        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {
            // 全局异常处理程序。
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 电话特定的初始化
            InitializePhoneApplication();

            // 显示图形分析信息，同时调试已启用
            if (Debugger.IsAttached)
            {
                // 显示当前的帧速率计数器
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // 禁用用户闲暇检测(空闲。指系统或设备没有被使用的一种状态或机遇，如CPU闲置的时候)。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // 当应用程序正在启动(例如，从“开始”菜单启动)时执行的代码
        // 此代码在重新激活应用程序时将不起作用
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 当应用程序激活(切换到前台)时执行的代码
        // 此代码在第一次实例化应用程序时将不起作用
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // 当应用程序停用(发送到后台)时执行的代码
        // 此代码在应用程序关闭时将不起作用
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 当应用程序关闭(例如，用户单击“后退”)时执行的代码
        // 此代码在停用应用程序时将不起作用
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航失败时执行的代码
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 导航已失败;中断到调试程序
                Debugger.Break();
            }
        }

        // 出现未处理的异常时执行的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only breaks into the debugger; e.Handled is left untouched, so the platform's
            // default handling of the exception still applies.
            if (Debugger.IsAttached)
            {
                // 出现未处理的异常;中断到调试程序.
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // 不要向此方法中添加任何其他代码
        private void InitializePhoneApplication()
        {
            // The constructor is the caller shown here, and this guard makes any later call a
            // no-op so a second frame is never created.
            if (phoneApplicationInitialized)
                return;

            // 创建框架但不要将其设置为 RootVisual;这允许在
            // 它处于首次加载时，闪屏保持活动状态。
            RootFrame = new PhoneApplicationFrame();
            // This subscription is what eventually makes the frame visible: without it RootVisual
            // is never set and the app would not render past the splash screen.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航失败
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保我们不会再次初始化
            phoneApplicationInitialized = true;
        }

        // 不要向此方法中添加任何其他代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置根视觉效果以允许应用程序呈现
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 请移除此处理程序，因为不再需要它
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
