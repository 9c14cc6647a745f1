/*
 * Lists the four organizations, each with an id, a display name and a card color, and offers Ids
 * and Exists over them. Location entries point to these ids through OrganizationId.
 */
using System.Collections.Generic;
using System.Linq;
using Dorbelor.Boardgame.Swea.State;

namespace Dorbelor.Boardgame.Swea.Content;

/// <summary>The game's organizations.</summary>
public static class Organizations
{
    public static IReadOnlyList<Organization> All { get; } =
    [
        new("org-denmark", "Danmark", CardColor.Red),
        new("org-hansa", "Hansan", CardColor.Grey),
        new("org-papacy", "Påvestolen", CardColor.PapalGold),
        new("org-folkungar", "Folkungarna", CardColor.FolkungarBlue)
    ];

    public static IReadOnlyList<string> Ids { get; } = [.. All.Select(o => o.Id)];

    /// <summary>
    /// Exists does a case-sensitive linear match on the id.
    /// </summary>
    public static bool Exists(string organizationId) => All.Any(o => o.Id == organizationId);
}
