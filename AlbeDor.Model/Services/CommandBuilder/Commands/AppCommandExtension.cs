/*
 * Tries to merge cmd2 into thisCmd. It returns false when thisCmd is not IGroupable or refuses
 * cmd2; otherwise it calls GroupWithPrevious and returns true, and thisCmd then holds the merged
 * change.
 */
using AlbeDor.Model.Services.CommandBuilder.Interfaces;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    public static class AppCommandExtension
    {
        public static bool Union(this IAppCommand thisCmd, IAppCommand cmd2)
        {
            var grCommand = thisCmd as IGroupable;
            if (grCommand == null || !grCommand.CanGroupWithPrevious(cmd2))
                return false;
            grCommand.GroupWithPrevious(cmd2);
            return true;
        }
    }
}
