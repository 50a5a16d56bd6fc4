using System;

/// <summary>
/// Attribute used to mark a console command
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
internal sealed class ConsoleCommandAttribute : Attribute
{
    private readonly string description;

    /// <summary>
    /// The description is stored exactly as passed; null or empty is not rejected here.
    /// </summary>
    public ConsoleCommandAttribute(string description)
    {
        this.description = description;
    }

    /// <summary>
    /// Read-only, so a command's description cannot change after the attribute is applied.
    /// </summary>
    public string Description { get { return description; } }
}
