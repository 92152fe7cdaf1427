/*
 * An exception raised for a view model type that does not implement BaseDialogViewModel; its
 * message names that type.
 */
using System;

namespace AlbeDor.ViewModel.Exceptions
{
    public class BaseDialogViewModeIsNotImplementedException : Exception
    {
        public BaseDialogViewModeIsNotImplementedException(Type viewModelType) : base($"BaseDialogViewModel is not implemented by {viewModelType}")
        {

        }
    }
}
