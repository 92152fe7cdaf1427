/*
 * Runs a fixed, non-empty set of commands as one: Execute goes through them in order and Undo in
 * reverse, so the last one applied is undone first.
 */
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using System.Linq;
namespace AlbeDor.Model.Services.CommandBuilder.Commands;
public class CommandsContainer : IAppCommand
{
	protected IAppCommand[] args;
	public CommandsContainer(string name, params IAppCommand[] arguments)
	{
		if(arguments == null || !arguments.Any())
		{
			throw new System.Exception("CommandsContainer contructor: arguments is none");
		}
		// The container counts as changing the project when at least one child does, and with a
		// null or empty name it takes the first child's DisplayName.
		CommandChangesProject = arguments.Any(x => x.CommandChangesProject);
		DisplayName = string.IsNullOrEmpty(name) ? arguments.FirstOrDefault().DisplayName : name;
		args = arguments;
	}

	public bool CommandChangesProject { get; }

	public virtual string DisplayName { get; set; }

	public virtual void Execute()
	{
		foreach (IAppCommand arg in args)
		{
			arg.Execute();
		}
	}

	public virtual void Undo()
	{
		//NOTE:Это происходит при ошибке в команде - отменах в стеке
		if(args.Any(a => a == null)) { return; }
		foreach (IAppCommand arg in args.OfType<IAppCommand>().Reverse())
		{
			arg.Undo();
		}
	}
}
