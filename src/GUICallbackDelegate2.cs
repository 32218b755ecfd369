/// <summary>
/// Callback that takes two integer parameters and returns nothing.
/// </summary>
public delegate void GUICallbackDelegate2(int param1, int param2);
