using System;

namespace AlbeDor.ShaderEffects.Interfaces
{
    /// <summary>
    /// Runs OpenGL work on the thread the program gives to it (the UI thread in the applications).
    /// An implementation may run the action at once or queue it.
    /// </summary>
    public interface IGlDispatcher
    {
        void Invoke(Action action);
    }
}
