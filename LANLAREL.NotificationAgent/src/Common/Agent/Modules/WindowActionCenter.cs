namespace LANLAREL.Common.Agent.Modules.WindowActionCenter
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Win32 INPUT structure that SendInput takes; its size must be what Windows expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INPUT
    {
        public uint Type;
        public InputUnion Data;
    }

    /// <summary>
    /// The union of INPUT: MOUSEINPUT is its largest member, so it sets the union's size.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct InputUnion
    {
        [FieldOffset(0)]
        public MOUSEINPUT Mouse;

        [FieldOffset(0)]
        public KEYBDINPUT Keyboard;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MOUSEINPUT
    {
        public int X;
        public int Y;
        public uint MouseData;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KEYBDINPUT
    {
        public ushort Vk;
        public ushort Scan;
        public uint Flags;
        public uint Time;
        public IntPtr ExtraInfo;
    }

    public enum InputType : uint
    {
        Keyboard = 1,
    }

    [Flags]
    public enum KeyEventF : uint
    {
        KeyUp = 0x0002,
    }

    public enum KeyCode : ushort
    {
        KEY_A = 0x41,
        LWIN = 0x5B,
    }
}
