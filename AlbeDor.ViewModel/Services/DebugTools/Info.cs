/*
 * Pairs an object with one of its reflected properties.
 */
using System.Reflection;

namespace AlbeDor.ViewModel.Services.DebugTools
{
    public class Info
    {
        public object Instance { get; set; }

        public PropertyInfo Property { get; set; }
    }
}
