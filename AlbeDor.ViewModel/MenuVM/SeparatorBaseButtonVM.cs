using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.MenuVM
{
    /// <summary>
    /// Создает разделитель между секциями.
    /// </summary>
    public class SeparatorBaseButtonVM : BaseButtonVM
    {
        /// <summary>
        /// Empty caption; only the type marks this as a divider between sections.
        /// </summary>
        public SeparatorBaseButtonVM() : base(string.Empty)
        {
        }



    }
}
