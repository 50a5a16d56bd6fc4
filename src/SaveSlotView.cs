/*
 * A menu button for one save slot that also exposes a separate delete button assigned in the
 * inspector.
 */
using UnityEngine;

public class SaveSlotView : MenuButton {
    [SerializeField] private MenuButton deleteButton;
    public MenuButton DeleteButton => deleteButton;
}
