/// <summary>
/// An interaction trigger; PlayerInteractScript runs Execute on interact, both to enter and to leave.
/// </summary>
public interface ITriggerEvent
{
    void Execute();
}

/// <summary>
/// Marks a component that has its own Inspector drawer; it has no members.
/// </summary>
public interface ICustomEditor
{
}
