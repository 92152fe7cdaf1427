using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using AlbeDor.ShaderEffects.Interfaces;
using AlbeDor.ShaderEffects.ShaderManager;
using Silk.NET.OpenGL;

namespace AlbeDor.ShaderEffects.Gl
{
    /// <summary>
    /// OpenGL off screen. The context is made on first use on a thread of its own and stays current
    /// there; a job given to Invoke goes through the dispatcher and then runs on that thread while the
    /// dispatcher's thread waits for it. So GL work is done one job at a time and never meets another
    /// GL context current on the caller's thread.
    /// </summary>
    public class GlService : IGraphicApi, IDisposable
    {
        private readonly IGlDispatcher _dispatcher;
        private readonly Lock _lock = new();
        private readonly ConcurrentQueue<Action<GL>> _releases = new();
        private BlockingCollection<Action>? _jobs;
        private Thread? _thread;
        private GL? _gl;
        private Exception? _contextError;

        public GlService(IGlDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public static int GetBytesPerPixel(PixelFormat pixelFormat) =>
            pixelFormat switch
            {
                PixelFormat.Rgb or PixelFormat.Bgr => 3,
                PixelFormat.RG => 2,
                PixelFormat.Red or PixelFormat.Green or PixelFormat.Blue or PixelFormat.Alpha => 1,
                _ => 4,
            };

        public void InitGraphicApi(IShaderManager shaderManager)
        {
            Invoke(_ => { });
            shaderManager.GraphicApi = this;
        }

        /// <summary>
        /// Throws what the job throws, or why no context could be made.
        /// </summary>
        public void Invoke(Action<GL> action)
        {
            _dispatcher.Invoke(() => RunOnGlThread(action));
        }

        /// <summary>
        /// GL objects of a shader no longer used; they are deleted before the next job.
        /// </summary>
        public void Release(Action<GL> release) => _releases.Enqueue(release);

        private void RunOnGlThread(Action<GL> action)
        {
            if (Thread.CurrentThread == _thread)
            {
                action(_gl!);
                return;
            }
            Exception? error = null;
            using var done = new ManualResetEventSlim();
            EnsureThread().Add(() =>
            {
                try
                {
                    if (_contextError != null)
                        throw new InvalidOperationException(_contextError.Message, _contextError);
                    while (_releases.TryDequeue(out var release))
                    {
                        release(_gl!);
                    }
                    action(_gl!);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Throw(error);
        }

        private BlockingCollection<Action> EnsureThread()
        {
            using var scope = _lock.EnterScope();
            if (_jobs == null)
            {
                var jobs = new BlockingCollection<Action>();
                _thread = new Thread(() => Run(jobs)) { IsBackground = true, Name = "GlService" };
                _jobs = jobs;
                _thread.Start();
            }
            return _jobs;
        }

        private void Run(BlockingCollection<Action> jobs)
        {
            EglContext? context = null;
            try
            {
                context = new EglContext();
                context.MakeCurrent();
                _gl = GL.GetApi(context.GetProcAddress);
            }
            catch (Exception ex)
            {
                _contextError = ex;
            }
            foreach (var job in jobs.GetConsumingEnumerable())
            {
                job();
            }
            _gl?.Dispose();
            context?.Dispose();
        }

        public void Dispose()
        {
            BlockingCollection<Action>? jobs;
            Thread? thread;
            using (_lock.EnterScope())
            {
                jobs = _jobs;
                thread = _thread;
                _jobs = null;
                _thread = null;
            }
            if (jobs == null)
                return;
            jobs.CompleteAdding();
            if (thread != Thread.CurrentThread)
                thread?.Join();
        }
    }
}
