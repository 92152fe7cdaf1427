/*
 * Runs an action at once on the Avalonia UI thread; from any other thread it queues the action on
 * ReactiveUI's main thread scheduler and returns without waiting.
 */
using Avalonia.Threading;
using AlbeDor.ShaderEffects.Interfaces;
using ReactiveUI;
using System;
using System.Reactive.Concurrency;

namespace AlbeDor.ShaderEditor.Services.Gl;

public class RxAvaloniaGlDispatcher : IGlDispatcher
{
	public void Invoke(Action action)
	{
		if (!Dispatcher.UIThread.CheckAccess())
		{
			RxApp.MainThreadScheduler.Schedule(action);
		}
		else
		{
			action();
		}
	}
}
