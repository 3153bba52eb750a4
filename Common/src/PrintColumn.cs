using System.Drawing;

namespace Common
{
    /// <summary>
    /// 线条类型，为无或实线或粗线或点线
    /// </summary>
    public enum LineStye { None, Solid, Bold, Dot }

    /// <summary>
    /// 文本对齐方式，左对齐，居中，右对齐
    /// </summary>
    public enum TextAlignment { Left, Center, Right }

    /// <summary>
    /// 打印表格行中的一个列
    /// </summary>
    /// <remarks>
    /// Unset line styles default to None and TextAlignment to Left, because those are the first
    /// enum members.
    /// </remarks>
    public class PrintColumn
    {
        private int width = 100;
        /// <summary>
        /// 列的宽度，默认为100
        /// </summary>
        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Every column constructs its own 12-point font when created, even if Font is replaced
        /// afterwards.
        /// </summary>
        private Font font = new Font("宋体", 12);
        /// <summary>
        /// 字体，默认宋体12
        /// </summary>
        public Font Font
        {
            get { return font; }
            set { font = value; }
        }

        /// <summary>
        /// Brushes.Black is a shared system brush used by every column that keeps the default, so
        /// it must not be disposed through a column.
        /// </summary>
        private Brush brush = Brushes.Black;
        /// <summary>
        /// 画笔，字体颜色
        /// </summary>
        public Brush Brush
        {
            get { return brush; }
            set { brush = value; }
        }

        /// <summary>
        /// 列的顶线类型
        /// </summary>
        public LineStye TopLine { get; set; }
        /// <summary>
        /// 列的底线类型
        /// </summary>
        public LineStye BottomLine { get; set; }
        /// <summary>
        /// 列的左线类型
        /// </summary>
        public LineStye LeftLine { get; set; }
        /// <summary>
        /// 列的右线类型
        /// </summary>
        public LineStye RightLine { get; set; }

        /// <summary>
        /// Starts empty rather than null, but the setter accepts null as is.
        /// </summary>
        private string valueText = "";
        /// <summary>
        /// 列中的文本
        /// </summary>
        public string Value
        {
            get { return valueText; }
            set { valueText = value; }
        }

        /// <summary>
        /// 文本对齐方式
        /// </summary>
        public TextAlignment TextAlignment { get; set; }
    }
}
