/// <summary>
/// Callback that receives the selected item index and a flag for a long press.
/// </summary>
public delegate void GUICallbackDelegateActionPanel(int selectedItem, bool flagLongPress);
