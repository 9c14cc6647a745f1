using System;
using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;
using Spectre.Console;

internal static class CardPrompt
{
    /// <summary>
    /// A hand holds identical copies, which as records are equal, so the prompt chooses a position
    /// and the card at that position is returned.
    /// </summary>
    public static Card Pick(string title, IReadOnlyList<Card> cards, Func<Card, string> display)
    {
        int index = AnsiConsole.Prompt(new SelectionPrompt<int>()
            .Title(title)
            .PageSize(Math.Max(3, cards.Count))
            .UseConverter(i => display(cards[i]))
            .AddChoices(Enumerable.Range(0, cards.Count)));
        return cards[index];
    }
}
