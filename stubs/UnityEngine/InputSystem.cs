// Stand-in for Unity's Input System package: devices, the gamepad and its controls.
// The host sets a control's value; pressed and released are the changes since the frame before.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public enum InputDeviceChange
    {
        Added,
        Removed
    }

    public class InputDevice
    {
        internal List<InputControl> m_Controls = new List<InputControl>();

        internal T Control<T>() where T : InputControl, new()
        {
            T control = new T();
            m_Controls.Add(control);
            return control;
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }
        public static IReadOnlyList<Gamepad> all => InputSystem.m_Devices.OfType<Gamepad>().ToList();

        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public ButtonControl aButton { get; }
        public ButtonControl bButton { get; }
        public ButtonControl xButton { get; }
        public ButtonControl yButton { get; }
        public ButtonControl rightStickButton { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl rightTrigger { get; }

        // The speeds last set, which the motors run at.
        public float lowFrequencyMotorSpeed { get; private set; }
        public float highFrequencyMotorSpeed { get; private set; }

        public Gamepad()
        {
            leftStick = Control<StickControl>();
            rightStick = Control<StickControl>();
            aButton = Control<ButtonControl>();
            bButton = Control<ButtonControl>();
            xButton = Control<ButtonControl>();
            yButton = Control<ButtonControl>();
            rightStickButton = Control<ButtonControl>();
            rightShoulder = Control<ButtonControl>();
            rightTrigger = Control<ButtonControl>();
        }

        /// <summary>
        /// Only records the two speeds for the properties to report; on a real device Unity also
        /// sends them to the gamepad's motors.
        /// </summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            lowFrequencyMotorSpeed = lowFrequency;
            highFrequencyMotorSpeed = highFrequency;
        }
    }

    public static class InputSystem
    {
        internal static List<InputDevice> m_Devices = new List<InputDevice>();

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        // An added gamepad becomes the current one.
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            T device = new T();
            m_Devices.Add(device);
            if (device is Gamepad gamepad)
            {
                Gamepad.current = gamepad;
            }
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            m_Devices.Remove(device);
            if (Gamepad.current == device)
            {
                Gamepad.current = null;
            }
            onDeviceChange?.Invoke(device, InputDeviceChange.Removed);
        }

        internal static void NextFrame()
        {
            foreach (InputDevice device in m_Devices)
            {
                foreach (InputControl control in device.m_Controls)
                {
                    control.NextFrame();
                }
            }
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public abstract class InputControl
    {
        internal abstract void NextFrame();
    }

    // A button or trigger, pressed from half way down.
    public class ButtonControl : InputControl
    {
        private const float m_flPressPoint = 0.5f;

        internal float m_flValue;
        private float m_flThisFrame;
        private float m_flLastFrame;

        public bool isPressed => m_flThisFrame >= m_flPressPoint;
        public bool wasPressedThisFrame => isPressed && m_flLastFrame < m_flPressPoint;
        public bool wasReleasedThisFrame => !isPressed && m_flLastFrame >= m_flPressPoint;

        public float ReadValue() => m_flThisFrame;

        internal override void NextFrame()
        {
            m_flLastFrame = m_flThisFrame;
            m_flThisFrame = m_flValue;
        }
    }

    public class StickControl : InputControl
    {
        internal Vector2 m_vecValue;
        private Vector2 m_vecThisFrame;

        /// <summary>
        /// Returns the vector exactly as the host set it; Unity's gamepad sticks pass through a
        /// stick dead-zone processor by default, so small deflections read as zero there but not
        /// here.
        /// </summary>
        public Vector2 ReadValue() => m_vecThisFrame;

        internal override void NextFrame()
        {
            m_vecThisFrame = m_vecValue;
        }
    }
}
