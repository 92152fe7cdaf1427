// Stand-in for DevExpress.Mvvm (not served by any registry): the POCO view model attribute, written
// from this project's callers (PivotPointComponentVM).
namespace DevExpress.Mvvm.DataAnnotations
{
    /// <summary>
    /// Marks a class as a POCO view model. Nothing here builds view models from it: the class is
    /// created with new and raises its own notifications.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class POCOViewModelAttribute : Attribute
    {
    }
}
