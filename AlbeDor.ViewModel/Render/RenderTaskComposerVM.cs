/*
 * View model without a real model: it hands its base a fresh object and never reports busy.
 */
using System.Windows.Threading;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Render
{
    public class RenderTaskComposerVM : BaseViewModel<object>
    {
        public RenderTaskComposerVM() : base(new object())
        {
        }

        public bool IsBusy => false;
    }
}
