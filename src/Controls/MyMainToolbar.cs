/*
 * A bare UserControl that only sets its Name, with no children or behaviour of its own.
 */
using System;
using System.Windows.Forms;

namespace LiveSupport.Controls
{
    /// <summary>
    /// 主工具栏。MainForm 把它停靠在顶部并隐藏；它只有标准控件属性。
    /// </summary>
    public class MyMainToolbar : UserControl
    {
        public MyMainToolbar()
        {
            this.Name = "MyMainToolbar";
        }
    }
}
