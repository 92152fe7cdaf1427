/*
 * Base for view models holding one model object, fixed at construction.
 */
namespace AlbeDor.ViewModel.Base
{
    public abstract class BaseViewModel<T> : Notifier
    {
        protected BaseViewModel(T model)
        {
            Model = model;
        }

        public T Model { get; }
    }
}
