/*
 * Redraws the ShaderPreview element whenever the bound view model reports a new Bitmap. On each
 * data-context change to a GlPlayerViewModel, a PropertyChanged handler is attached that schedules
 * the redraw on the main-thread scheduler.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using AlbeDor.ShaderEditor.ViewModels;
using ReactiveUI;
using System;
using System.Reactive.Concurrency;
using System.Runtime.InteropServices;

namespace AlbeDor.ShaderEditor.Views.Controls
{
  public partial class ShaderPreviewControl : UserControl
  {
    public ShaderPreviewControl()
    {
      InitializeComponent();
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
      base.OnDataContextChanged(e);
      if (DataContext is GlPlayerViewModel viewModel)
      {
        viewModel.PropertyChanged += (_, args) =>
        {
          if (args.PropertyName == nameof(GlPlayerViewModel.Bitmap))
          {
            // The handler runs on whichever thread raises the event, so the invalidation is sent
            // to the UI thread.
            RxApp.MainThreadScheduler.Schedule(() => ShaderPreview.InvalidateVisual());
          }
        };
      }
    }
  }

}
