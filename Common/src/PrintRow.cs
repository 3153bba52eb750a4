using System.Collections.Generic;
using System.Drawing;

namespace Common
{
    /// <summary>
    /// 打印表格的一行
    /// </summary>
    public class PrintRow
    {
        /// <summary>
        /// Default row height is 40; the setter does no range check, so zero or negative values are
        /// kept.
        /// </summary>
        private int height = 40;
        /// <summary>
        /// 行的高度
        /// </summary>
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        /// Shared system brush, as in PrintColumn; do not dispose it through a row.
        /// </summary>
        private Brush brush = Brushes.Black;
        /// <summary>
        /// 画笔，行的边线颜色
        /// </summary>
        public Brush Brush
        {
            get { return brush; }
            set { brush = value; }
        }

        /// <summary>
        /// 行的顶线线型
        /// </summary>
        public LineStye TopLine { get; set; }
        /// <summary>
        /// 行的底线线型
        /// </summary>
        public LineStye BottomLine { get; set; }
        /// <summary>
        /// 行的左线线型
        /// </summary>
        public LineStye LeftLine { get; set; }
        /// <summary>
        /// 行的右线线型
        /// </summary>
        public LineStye RightLine { get; set; }

        /// <summary>
        /// 行中列的集合
        /// </summary>
        public List<PrintColumn> Columns { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public PrintRow()
        {
            // Created here so Add works at once. The public setter can replace the list, including
            // with null, which Add does not guard against.
            Columns = new List<PrintColumn>();
        }

        /// <summary>
        /// 添加列
        /// </summary>
        /// <param name="printColumn">列</param>
        public void Add(PrintColumn printColumn)
        {
            // Appends in insertion order; null and the same instance twice are both accepted.
            Columns.Add(printColumn);
        }
    }
}
