using System;
using System.Windows.Forms;

namespace SystemSettings
{
    /// <summary>
    /// 等待画面
    /// </summary>
    public partial class frmWaitingBox
        : Form
    {
        /// <summary>
        /// 异步执行结果
        /// </summary>
        private IAsyncResult _AsyncResult;

        /// <summary>
        /// 异步执行方法
        /// </summary>
        private EventHandler<EventArgs> _Method;

        /// <summary>
        /// 监控间隔时间（ms）
        /// 默认为500ms
        /// </summary>
        public int TickInterval { get; set; }

        /// <summary>
        /// 是否启动淡入淡出效果
        /// 默认为false
        /// </summary>
        public bool FormEffectEnable { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="method">指定的管理方法</param>
        public frmWaitingBox(EventHandler<EventArgs> method)
        {
            // ShowDialog in the constructor blocks the caller until the work completes and the box
            // closes; EndInvoke then hands an exception of the work on to the caller.
            this.Initialize(method);
            this.ShowDialog();
            this._Method.EndInvoke(this._AsyncResult);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="method">指定的管理方法</param>
        private void Initialize(EventHandler<EventArgs> method)
        {
            this.InitializeComponent();
            this.Opacity = 1;
            this.TickInterval = 500;

            this._Method = method;

            // Polls every 500 ms, overriding the designer's 1000.
            this.timer1.Interval = this.TickInterval;
            this.timer1.Start();
        }

        /// <summary>
        /// 监控结束处理
        /// </summary>
        /// <param name="sender">this</param>
        /// <param name="e">timer1事件参数</param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // _AsyncResult stays null until Shown, so early ticks do nothing.
            if (this._AsyncResult != null && this._AsyncResult.IsCompleted)
            {
                this.timer1.Stop();
                this.Close();
            }
        }

        /// <summary>
        /// 画面Shown时间
        /// </summary>
        /// <param name="sender">this</param>
        /// <param name="e">frmWaitingBox_Shown参数</param>
        private void frmWaitingBox_Shown(object sender, EventArgs e)
        {
            // Started on Shown so the box is visible first. The delegate runs on a thread pool
            // thread.
            this._AsyncResult = this._Method.BeginInvoke(null, null, null, null);
        }
    }
}
