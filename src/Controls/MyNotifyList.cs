/*
 * A bare UserControl that sets its Name and a zero size, adding no children, drawing or behaviour
 * of its own.
 */
using System;
using System.Windows.Forms;

namespace LiveSupport.Controls
{
    /// <summary>
    /// 隐藏的通知列表控件。MainLayout 把它加入布局、创建句柄后隐藏；它本身不显示任何内容。
    /// </summary>
    public class MyNotifyList : UserControl
    {
        public MyNotifyList()
        {
            this.Name = "MyNotifyList";
            this.Size = new System.Drawing.Size(0, 0);
        }
    }
}
