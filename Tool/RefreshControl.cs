using System.Windows.Threading;//for DispatcherFrame
using System.Windows;

namespace Tool
{
    /// <summary>
    /// WPF刷新控件
    /// </summary>
    public class RefreshControl : Application
    {
        /// <summary>
        /// Cached so each DoEvents call does not allocate a new delegate.
        /// </summary>
        private static DispatcherOperationCallback exitFrameCallback = new DispatcherOperationCallback(ExitFrame);
        /// <summary>
        /// 刷新控件
        /// </summary>
        public static void DoEvents()
        {
            //创建 DispatcherFrame， 只需要创建 DispatcherFrame，而不需要 Start 
            DispatcherFrame frame = new DispatcherFrame();

            //在当前线程上的线程调度器上，将开始一个新的操作（ExitFrame），该操作将会调用 ExitFrame 方法
            DispatcherOperation exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, exitFrameCallback, frame);

            //开始为此调度程序处理调度程序帧。把刚才处理的操作放入处理队列中。可以对 PushFrame 的调用进行嵌套，这称为重入。
            Dispatcher.PushFrame(frame);//最重要的一步-将调度程序刷新帧。这将使元素呈现在界面上。而不需要依赖计时器

            //如果操作未完成，则中止
            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                // Aborting prevents a stale ExitFrame from running later against a frame that is
                // no longer active.
                exitOperation.Abort();
            }
        }
        /// <summary>
        /// 退出调度帧，使 Dispatcher.PushFrame 调用返回 
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private static object ExitFrame(object state)
        {
            DispatcherFrame frame = state as DispatcherFrame;
            frame.Continue = false;// 退出  调度帧
            return null;
        }
    }
}
