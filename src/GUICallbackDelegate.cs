/// <summary>
/// Callback that receives the index of the selected item.
/// </summary>
public delegate void GUICallbackDelegate(int selectedItem);
