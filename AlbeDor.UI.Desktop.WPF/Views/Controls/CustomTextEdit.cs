/*
 * A DevExpress TextEdit used as a plain input box. Its constructor attaches an Enter-key update
 * behavior and hides the right-click menu. Both undo paths do nothing unless IsUndoEnabled is
 * true.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Editors;
using AlbeDor.UI.Desktop.WPF.Behaviors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls
{
    /// <summary>
    /// 自定义的输入框 扩展 只处理常规的 在cad程序中要屏蔽处理的撤销重做等
    /// </summary>
    public class CustomTextEdit : TextEdit
    {
        /// <summary>
        /// The default is false, so every instance ignores undo requests until a caller sets this
        /// to true.
        /// </summary>
        public static readonly DependencyProperty IsUndoEnabledProperty =
            DependencyProperty.Register("IsUndoEnabled", typeof(bool), typeof(CustomTextEdit),
                new FrameworkPropertyMetadata(false)); // 默认禁用

        public CustomTextEdit()
        {
            Interaction.GetBehaviors(this).Add(new TextEditEnterKeyUpdateBehavior());
            // An empty menu with zero width and height replaces the editor's own context menu, so
            // a right-click shows nothing visible.
            ContextMenu menu1 = new ContextMenu();
            // 2. 初始化上下文菜单
            menu1.Width = 0;
            menu1.Height = 0;
            this.ContextMenu = menu1;
        }

        // 暴露自定义的IsUndoEnabled属性
        public bool IsUndoEnabled
        {
            get { return (bool)GetValue(IsUndoEnabledProperty); }
            set { SetValue(IsUndoEnabledProperty, value); }
        }

        // 重写Undo方法
        public override void Undo()
        {
            if (IsUndoEnabled)
            {
                base.Undo();
            }
            // 否则什么也不做（完全禁用撤销操作）
        }

        // 保护方法，处理RoutedEventArgs
        protected override void Undo(object sender, ExecutedRoutedEventArgs e)
        {
            // The routed-command path is guarded the same way as the public Undo(), so undo
            // through the command is blocked too.
            if (IsUndoEnabled)
            {
                base.Undo(sender, e);
            }
            // 否则不调用基类方法，从而禁用Undo操作
        }
    }
}
