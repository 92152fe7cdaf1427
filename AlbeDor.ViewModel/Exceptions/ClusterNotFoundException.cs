/*
 * An exception with the fixed message "Cluster not found"; it takes no arguments.
 */
using System;

namespace AlbeDor.ViewModel.Exceptions
{
    public class ClusterNotFoundException : Exception
    {
		public ClusterNotFoundException() : base("Cluster not found")
		{
		}
	}
}
