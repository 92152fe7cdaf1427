/*
 * Runs an action on the WPF application's dispatcher thread. From another thread it goes through
 * Dispatcher.Invoke, which blocks until the action finishes; on the dispatcher thread the action
 * runs directly.
 */
using AlbeDor.ShaderEffects.Interfaces;
using System;

namespace AlbeDor.Model.Services.GlDispatcher
{
    public class WinGlDispatcher : IGlDispatcher
    {
        public void Invoke(Action action)
        {
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                System.Windows.Application.Current?.Dispatcher?.Invoke(action);
            }
            else
            {
                action.Invoke();
            }
        }
    }
}
