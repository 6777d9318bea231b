/*
 * Hides the mouse cursor while a gamepad is present at start or when one is added, and shows it
 * again once the last gamepad is removed.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CursorManager : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		if (Gamepad.current != null)
        {
			HideCursor();
        }

		// Setup input system callback
		InputSystem.onDeviceChange += InputSystem_onDeviceChange;
	}

	private void InputSystem_onDeviceChange(InputDevice inputDevice, InputDeviceChange changeType)
    {
		// handle logic
		if (changeType == InputDeviceChange.Removed && Gamepad.all.Count == 0)
        {
			// Runs when any device is removed, not only a gamepad, as long as no gamepads remain.
			ShowCursor();
            return;
        }

		if (changeType == InputDeviceChange.Added && inputDevice is Gamepad)
		{
			HideCursor();
		}
	}

	void HideCursor()
	{
		Cursor.visible = false;
	}

	void ShowCursor()
    {
		Cursor.visible = true;
	}
}
