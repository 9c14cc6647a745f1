using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Dorbelor.Boardgame.Swea.Commands;
using Dorbelor.Boardgame.Swea.Engine;

namespace Dorbelor.Boardgame.Swea.Reporting;

/// <summary>
/// The recorded command log: one JSON object per line, with a <c>type</c>
/// discriminator, so a game can be replayed, inspected and shared as plain text.
///
/// Commands are polymorphic records (see <see cref="IGameCommand"/>); their
/// derived types are registered here — see <see cref="Options"/>.
/// </summary>
public static class CommandLog
{
    /// <summary>
    /// Every concrete command, discovered by reflection and <b>sorted by name</b>
    /// so the log format is deterministic.
    /// </summary>
    private static readonly Type[] CommandTypes = typeof(IGameCommand).Assembly.GetTypes()
        .Where(t => t is { IsClass: true, IsAbstract: false } && typeof(IGameCommand).IsAssignableFrom(t))
        .OrderBy(t => t.Name, StringComparer.Ordinal)
        .ToArray();

    private static readonly JsonSerializerOptions Options = new()
    {
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers = { TagCommandTypes },
        },
    };

    private static void TagCommandTypes(JsonTypeInfo info)
    {
        // Only the interface contract is tagged, so ToLine must serialize through the IGameCommand
        // static type to write "type".
        if (info.Type != typeof(IGameCommand)) return;

        // Only concrete classes from the interface's assembly are registered, so any other
        // implementation throws instead of writing an untagged line.
        info.PolymorphismOptions = new JsonPolymorphismOptions
        {
            TypeDiscriminatorPropertyName = "type",
            UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FailSerialization,
        };
        // The discriminator is the simple type name, so renaming a command makes saved lines
        // unreadable.
        foreach (var type in CommandTypes)
            info.PolymorphismOptions.DerivedTypes.Add(new JsonDerivedType(type, type.Name));
    }

    public static string ToLine(IGameCommand command) => JsonSerializer.Serialize(command, Options);

    /// <summary>
    /// A line holding the JSON literal null would otherwise yield null.
    /// </summary>
    public static IGameCommand FromLine(string line) =>
        JsonSerializer.Deserialize<IGameCommand>(line, Options)
            ?? throw new JsonException("A recorded command line was null.");

    public static IReadOnlyList<IGameCommand> Read(IEnumerable<string> lines)
    {
        var commands = new List<IGameCommand>();
        // Blank lines, such as a trailing newline, are skipped. A malformed line throws and no
        // list is returned.
        commands.AddRange(lines.Where(l => !string.IsNullOrWhiteSpace(l)).Select(FromLine));
        return commands.AsReadOnly();
    }

    /// <summary>
    /// Replay a log onto a fresh game, returning the resulting engine.
    /// </summary>
    public static GameEngine Replay(IEnumerable<IGameCommand> commands)
    {
        var engine = GameEngine.Empty();
        foreach (var command in commands) engine.Execute(command);
        return engine;
    }
}
