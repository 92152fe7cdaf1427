/*
 * Window implementing IWindow directly on DXWindow. Changing CloseResult closes it, SetDataContext
 * disposes the previous view model, and derived windows override OnFileChanged to react to paths
 * set on RenderedFile.
 */
using AlbeDor.ViewModel.Base;
using System;
using System.Windows;

namespace AlbeDor.UI.Desktop.WPF.Views.Windows;

public class RenderWindow : DevExpress.Xpf.Core.DXWindow, IWindow
{
    private static void CloseResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {   //注意CloseResult绑定命令时，默认先设置False，因此不能用（,e.NewValue is true)做判断
        var window = d as Window;
        window.Close();
    }
    public static readonly DependencyProperty CloseResultProperty = DependencyProperty.RegisterAttached(
       "CloseResult", typeof(bool?), typeof(RenderWindow), new PropertyMetadata(CloseResultChanged));
    public string BlockName { get; }

    public string CloseResult
    {
        get { return (string)GetValue(CloseResultProperty); }
        set { SetValue(CloseResultProperty, value); }
    }

    public virtual void SetDataContext(object dataContext)
    {
        // No equality check is made, so passing the current DataContext again disposes it before
        // reassigning it.
        WindowStartupLocation = WindowStartupLocation.Manual;//不做居中
        (DataContext as IDisposable)?.Dispose();
        DataContext = dataContext;
    }
    public void SetOwner(IWindow owner) { Owner = (Window)owner; }
    object IWindow.DataContext { get { return DataContext; } }
    
    public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("RenderedFile"
        , typeof(string), typeof(RenderWindow),
        new PropertyMetadata("", new PropertyChangedCallback(OnPathChanged), new CoerceValueCallback(CoercePath)));

    public string RenderedFile
    {
        get { return (string)GetValue(FilePathProperty); }
        set { SetValue(FilePathProperty, value); }
    }
    /// <summary>
    /// 常规属性
    /// </summary>
    public string WindowName { get { return nameof(RenderWindow); } }
    event EventHandler IWindow.Closed { add => base.Closed += value; remove => base.Closed -= value; }
    void IWindow.Close() => base.Close();
    void IWindow.Show() => base.Show();
    void IWindow.ShowDialog() => base.ShowDialog();
    /// <summary>
    /// Runs only when the coerced value changes, which is from the empty default to null on the
    /// first set; it then passes null.
    /// </summary>
    public static void OnPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is RenderWindow)
            (d as RenderWindow).OnFileChanged((d as RenderWindow).RenderedFile);
    }

    /// <summary>
    /// Each set reaches OnFileChanged here with the raw path, then the property stores null.
    /// </summary>
    public static object CoercePath(DependencyObject d, object baseValue)
    {
        if (d is RenderWindow)
            (d as RenderWindow).OnFileChanged((string)baseValue);
        return null;
    }
    protected virtual void OnFileChanged(string filePath)
    {
    }
}
