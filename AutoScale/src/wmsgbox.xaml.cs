/*
 * Message window that shows a title and text, in red when isAlarm is set, and closes itself after
 * a countdown unless the user clicks Close. Window_Loaded fills in the controls and starts
 * FunctionClose. FunctionClose runs a background task that updates the button label once a second
 * through the dispatcher and closes the window at the end. btnClose_Click sets isClose, which the
 * task checks on each pass to stop early.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;

namespace AutoScale
{
    /// <summary>
    /// wmsgbox.xaml 的交互逻辑
    /// </summary>
    public partial class WMsgBox : Window
    {
        /// <summary>
        /// When true, the message text is shown in red.
        /// </summary>
        private bool isAlarm = false;
        private string MsgTitle = string.Empty;
        private string MsgContent = string.Empty;
        /// <summary>
        /// Starts true and is set false when the countdown starts; a click sets it true again,
        /// which stops the countdown task.
        /// </summary>
        private bool isClose = true;
        /// <summary>
        /// 构造任务
        /// </summary>
        /// <param name="msgTitle">标题</param>
        /// <param name="msgContent">内容</param>
        public WMsgBox(string msgTitle, string msgContent)
        {
            InitializeComponent();
            MsgTitle = msgTitle;
            MsgContent = msgContent;
        }

        /// <summary>
        /// Same as the two-argument constructor, but can mark the message as an alarm.
        /// </summary>
        public WMsgBox(string msgTitle, string msgContent, bool isAlarm)
        {
            InitializeComponent();
            MsgTitle = msgTitle;
            MsgContent = msgContent;
            this.isAlarm = isAlarm;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Title = MsgTitle;
                tbMsg.Text = MsgContent;
                if (isAlarm)
                {
                    tbMsg.Foreground = new SolidColorBrush(Colors.Red);
                }
                // Starts the auto-close countdown only after the controls are filled in.
                FunctionClose();
            }
            catch (Exception ex)
            {

            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tells the countdown task to stop before the window closes.
                isClose = true;
                Close();
            }
            catch (Exception ex)
            {

            }
        }

        private void FunctionClose()
        {
            try
            {
                // Must be false before the task starts, or the loop would return on its first
                // check.
                isClose = false;
                Task task = new Task(() =>
                {
                    int Time = 5;
                    // Time runs 5,4,…,0. The button shows Close(5) down to Close(0), one second
                    // apart. The window closes about six seconds after loading.
                    while (Time >= 0)
                    {
                        // After a click, the task stops on its next pass, within about a second,
                        // without calling Close again.
                        if (isClose)
                        {
                            return;
                        }
                        // Invoke waits for the UI thread, so the label shows Time before the
                        // decrement below changes it.
                        btnClose.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                btnClose.Content = "Close(" + Time + ")";
                            }
                            catch (Exception)
                            {
                            }
                        }));
                        System.Threading.Thread.Sleep(1000);
                        Time = Time - 1;
                    }
                    // Close must run on the window's own dispatcher thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            Close();
                        }
                        catch (Exception)
                        {
                        }
                    }));
                });
                // Start queues the loop on the thread pool, so Sleep does not block the UI.
                task.Start();
            }
            catch (Exception ex)
            {

            }
        }
    }

}
