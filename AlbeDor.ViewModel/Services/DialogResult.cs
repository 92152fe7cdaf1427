/*
 * Answer from a yes, no or cancel dialog. None is the default zero value.
 */
namespace AlbeDor.ViewModel.Services;

public enum DialogResult
{
    None,
    Yes,
    No,
    Cancel,
}
