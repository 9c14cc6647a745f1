/*
 * Defines a bot that picks one command, given the game state and the legal commands.
 */
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Ai;

public interface IPlayerBot
{
    IGameCommand Choose(GameState state, IReadOnlyList<IGameCommand> legal);
}
