namespace MessageCenterUI.Tests;

/// <summary>
/// Tests that change environment variables or the localizer's global state run apart from the others.
/// </summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public class GlobalStateCollection
{
    public const string Name = "Global state";
}
