/// <summary>
/// The type of a callback that takes no arguments and returns nothing.
/// </summary>
public delegate void SimpleCallback();
