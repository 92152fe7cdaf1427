/*
 * An internal class with no members.
 */
using System.Windows.Forms;

namespace AlbeDor.ViewModel.Utils
{
    class KeyDownEventParameter
    {
    }
}
