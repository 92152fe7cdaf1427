/*
 * An exception raised when no view is found for a view model type or for a view name.
 */
using System;

namespace AlbeDor.ViewModel.Exceptions
{
    public class ViewNotFoundException : Exception
    {
        public ViewNotFoundException(Type viewModelType) : base($"View not found for {viewModelType} type.")
        {
            ViewModelType = viewModelType;
        }

        public ViewNotFoundException(Type viewModelType, string message) : base(message)
        {
            ViewModelType = viewModelType;
        }

        /// <summary>
        /// This constructor leaves ViewModelType null, so handlers should check it before use.
        /// </summary>
        public ViewNotFoundException(string viewName) : base($"View with name {viewName} is not found.")
        {
        }

        /// <summary>
        /// ViewModelType is set by the two constructors that take a Type.
        /// </summary>
        public Type ViewModelType { get; set; }
    }
}
