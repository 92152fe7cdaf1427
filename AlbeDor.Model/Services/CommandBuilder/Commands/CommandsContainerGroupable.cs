using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands;
/// <summary>
/// A bundle that merges with a previous bundle only when both hold the same command types in the
/// same order and every pair can group.
/// </summary>
public class CommandsContainerGroupable : CommandsContainer, IGroupable
{
	public CommandsContainerGroupable(string name, params IAppCommand[] arguments) : base(name, arguments)
	{

	}
	public bool CanGroupWithPrevious(IAppCommand command)
	{
		if (command is not CommandsContainerGroupable prevCmd)
		{
			return false;
		}

		//NOTE:Сравниваем типы по попарно - это violit LSP
		if (args.Length != prevCmd.args.Length || prevCmd.args.Where((t, i) => t.GetType() != args[i].GetType()).Any())
		{
			return false;
		}

		for (int i = 0; i < args.Length; i++)
		{
			// Any non-groupable member blocks grouping of the whole bundle.
			if(args.ElementAt(i) is not IGroupable groupable)
			{
				//NOTE:Если после сравнения типов(они абсолютно одинаковые, то у всех очевидно должен быть один общий член структуры
				// и тут проверка на то что члены обьединения все гарантированно наследуются от IGroupable( за всю историю этого не
				// было и будет вряд ли) выпади сдохни.
				return false;
			}

			IAppCommand groupWith = prevCmd.args.ElementAt(i)!;

			if(groupWith == null)
			{
				//NOTE:misspoint Это должно всегда отрабатывать в if(args.ElementAt(i) is not IGroupable groupable
				return false;
			}

			if (!groupable.CanGroupWithPrevious(groupWith))
			{
				return false;
			}
		}

		return true;
	}

	public void GroupWithPrevious(IAppCommand command)
	{
		if(command is not CommandsContainerGroupable prevCmd)
		{
			//NOTE:Очевидно это из - за того что в истории есть другая кмнда
			return;
		}

		// Each member merges with the member at the same index in the previous bundle;
		// CanGroupWithPrevious must have returned true first, or the pairing may not line up.
		for (int i = 0; i < args.Length; i++)
		{
			if (args.ElementAt(i) is not IGroupable groupable)
			{
				//NOTE: Допустим CommandsContainerGroupable есть в CommandsContainerGroupable и мы не дошли до низу
				// но по идее сюда мы можем попасть при вызове CanGroupWithPrevious
				return;
			}
			IAppCommand groupWith = prevCmd.args.ElementAt(i)!;

			groupable.GroupWithPrevious(groupWith);
			
		}
	}
}
