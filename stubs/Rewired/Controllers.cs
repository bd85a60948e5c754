// Stand-in for Rewired's controllers (Controller, Mouse, Keyboard, Joystick with vibration, CustomController), headless.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    public abstract class Controller
    {
        // Element values by index (for custom controllers index and element id are the same).
        internal readonly Dictionary<int, bool> buttonValues = new Dictionary<int, bool>();
        internal readonly Dictionary<int, float> axisValues = new Dictionary<int, float>();
        internal int playerId = -1;

        internal Controller(ControllerType controllerType, int controllerId, string controllerName, string controllerTag)
        {
            type = controllerType;
            id = controllerId;
            name = controllerName;
            tag = controllerTag;
        }

        public ControllerType type { get; private set; }

        public int id { get; private set; }

        public string name { get; private set; }

        public string tag { get; private set; }

        public bool GetButton(int index)
        {
            bool v;
            return buttonValues.TryGetValue(index, out v) && v;
        }
    }

    public sealed class Mouse : Controller
    {
        internal Mouse(int controllerId)
            : base(ControllerType.Mouse, controllerId, "Mouse", null)
        {
        }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard(int controllerId)
            : base(ControllerType.Keyboard, controllerId, "Keyboard", null)
        {
        }
    }

    public sealed class Joystick : Controller
    {
        readonly float[] levels;
        readonly float[] durations;
        readonly float[] stopTimes;

        internal Joystick(int controllerId, string joystickName, string joystickTag, int motors)
            : base(ControllerType.Joystick, controllerId, joystickName, joystickTag)
        {
            int n = Math.Max(0, motors);
            levels = new float[n];
            durations = new float[n];
            stopTimes = new float[n];
        }

        public bool supportsVibration
        {
            get { return levels.Length > 0; }
        }

        public int vibrationMotorCount
        {
            get { return levels.Length; }
        }

        // Recorded motor levels (0..1) and the duration of the last SetVibration per motor (0 = until changed).
        public float[] vibrationLevels
        {
            get { return (float[])levels.Clone(); }
        }

        public float[] vibrationDurations
        {
            get { return (float[])durations.Clone(); }
        }

        public float GetVibration(int motorIndex)
        {
            return motorIndex >= 0 && motorIndex < levels.Length ? levels[motorIndex] : 0f;
        }

        public void SetVibration(int motorIndex, float motorLevel, bool stopOtherMotors)
        {
            SetVibration(motorIndex, motorLevel, 0f, stopOtherMotors);
        }

        // A duration of 0 or less keeps the motor running until it is changed or stopped.
        public void SetVibration(int motorIndex, float motorLevel, float duration, bool stopOtherMotors)
        {
            if (stopOtherMotors)
            {
                for (int i = 0; i < levels.Length; i++)
                {
                    if (i != motorIndex)
                    {
                        SetMotor(i, 0f, 0f);
                    }
                }
            }
            if (motorIndex >= 0 && motorIndex < levels.Length)
            {
                SetMotor(motorIndex, Math.Clamp(motorLevel, 0f, 1f), duration);
            }
        }

        public void StopVibration()
        {
            for (int i = 0; i < levels.Length; i++)
            {
                SetMotor(i, 0f, 0f);
            }
        }

        void SetMotor(int i, float level, float duration)
        {
            // Only the level, duration and stop time are recorded here. Unlike Rewired, which
            // drives the device's motors, nothing vibrates.
            levels[i] = level;
            durations[i] = duration > 0f ? duration : 0f;
            stopTimes[i] = duration > 0f && level > 0f ? UnityEngine.Time.unscaledTime + duration : float.PositiveInfinity;
        }

        internal void StopExpiredMotors(float now)
        {
            for (int i = 0; i < levels.Length; i++)
            {
                if (levels[i] > 0f && stopTimes[i] <= now)
                {
                    levels[i] = 0f;
                    stopTimes[i] = float.PositiveInfinity;
                }
            }
        }
    }

    public sealed class CustomController : Controller
    {
        internal CustomController(int controllerId, string controllerName, string controllerTag)
            : base(ControllerType.Custom, controllerId, controllerName, controllerTag)
        {
        }

        public void SetButtonValue(int index, bool value)
        {
            buttonValues[index] = value;
        }

        public void SetButtonValueById(int elementId, bool value)
        {
            buttonValues[elementId] = value;
        }

        public void SetAxisValueById(int elementId, float value)
        {
            axisValues[elementId] = value;
        }
    }
}
