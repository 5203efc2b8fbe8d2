/*
 * Opens the Windows 10 action center by injecting the Win+A shortcut through the user32 SendInput
 * function. TriggerActionCenter holds left Windows, sends a complete A press and release, then
 * releases Windows. The order matters: A must arrive while Windows is down. Each helper builds
 * INPUT records that set only the virtual key, plus the KeyUp flag for releases. Each helper
 * throws a plain Exception when SendInput reports that no events were inserted.
 */
namespace LANLAREL.Common.Agent.Modules
{
    using System;
    using System.Diagnostics.Eventing.Reader;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    using WindowActionCenter;

    public class Win10ActionCenter
    {
        /// <summary>
        /// SetLastError lets the Win32 error code be read with Marshal.GetLastWin32Error after a
        /// failed call.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint numberOfInputs, INPUT[] inputs, int sizeOfInputStructure);

        public void TriggerActionCenter()
        {
            // This function simulates keyboard input windows + A to trigger action center pop-up
            SendKeyDown(KeyCode.LWIN);
            // If this throws, the next line does not run and no Windows key release is sent.
            SendKeyPress(KeyCode.KEY_A);
            SendKeyUp(KeyCode.LWIN);
        }

        private void SendKeyPress(KeyCode keyCode)
        {
            var down = new INPUT { Type = (uint)InputType.Keyboard };
            down.Data.Keyboard = new KEYBDINPUT()
            {
                Vk = (ushort)keyCode,
                Scan = 0,
                Flags = 0,
                Time = 0,
                ExtraInfo = IntPtr.Zero
            };
            var up = new INPUT { Type = (uint)InputType.Keyboard };
            up.Data.Keyboard = new KEYBDINPUT()
            {
                Vk = (ushort)keyCode,
                Scan = 0,
                Flags = (uint)KeyEventF.KeyUp,
                Time = 0,
                ExtraInfo = IntPtr.Zero
            };

            // Down and up go in one array, so SendInput inserts them as one uninterrupted
            // sequence.
            var inputs = new INPUT[] { down, up };

            // SendInput returns the number of events inserted; zero means none were, for example
            // when input is blocked. The size argument must match the native INPUT size or the
            // call fails.
            if (Win10ActionCenter.SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT))) == 0)
            {
                throw new Exception();
            }
        }

        private void SendKeyDown(KeyCode keyCode)
        {
            var down = new INPUT { Type = (uint)InputType.Keyboard };
            down.Data.Keyboard = new KEYBDINPUT();
            down.Data.Keyboard.Vk = (ushort)keyCode;
            down.Data.Keyboard.Scan = 0;
            down.Data.Keyboard.Flags = 0;
            down.Data.Keyboard.Time = 0;
            down.Data.Keyboard.ExtraInfo = IntPtr.Zero;

            var inputs = new INPUT[] { down };

            if (Win10ActionCenter.SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT))) == 0)
            {
                throw new Exception();
            }
        }

        private void SendKeyUp(KeyCode keyCode)
        {
            var up = new INPUT { Type = (uint)InputType.Keyboard };
            up.Data.Keyboard = new KEYBDINPUT();
            up.Data.Keyboard.Vk = (ushort)keyCode;
            up.Data.Keyboard.Scan = 0;
            // The KeyUp flag is the only difference from the key-down record.
            up.Data.Keyboard.Flags = (uint)KeyEventF.KeyUp;
            up.Data.Keyboard.Time = 0;
            up.Data.Keyboard.ExtraInfo = IntPtr.Zero;

            var inputs = new INPUT[] { up };

            if (Win10ActionCenter.SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(INPUT))) == 0)
            {
                throw new Exception();
            }
        }
    }
}
