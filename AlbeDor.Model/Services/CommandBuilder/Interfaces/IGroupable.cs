/*
 * Lets a command check for, and merge into, the previous command.
 */
namespace AlbeDor.Model.Services.CommandBuilder.Interfaces;

internal interface IGroupable
{
    bool CanGroupWithPrevious(IAppCommand command);

    void GroupWithPrevious(IAppCommand command);
}
