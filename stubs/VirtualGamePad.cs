// Stand-in for the Xbox 360 controller: a keyboard-driven virtual pad that GamePad sees as
// PlayerIndex.One. It is an SDL virtual game controller (SDL 2.24 or later; older SDL: no pad) made in
// MonoGame's own SDL before Program.Main runs, and fed from the window's key events.
//
//   Left stick    W A S D          Left stick click    F
//   Right stick   I J K L          Right stick click   H
//   D-pad         arrow keys       A / B / X / Y       Enter / Backspace / X / Y
//   LB / RB       Q / E            LT / RT             Z / C
//   Start         Space            Back                Escape
//   Guide         Home
//
// Tests drive the same pad with Press, Release, SetLeftStick, SetRightStick and SetTriggers; the state
// shows in the next GamePad.GetState. SDL_Quit (a disposed Game) drops the pad: call Start again.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameFinder
{
    public static class VirtualGamePad
    {
        const string Sdl = "SDL2";

        // SDL_VirtualJoystickDesc (SDL 2.24+).
        [StructLayout(LayoutKind.Sequential)]
        struct Desc
        {
            public ushort Version, Type, Axes, Buttons, Hats, VendorId, ProductId, Padding;
            public uint ButtonMask, AxisMask;
            public IntPtr Name, UserData, Update, SetPlayerIndex, Rumble, RumbleTriggers, SetLed, SendEffect;
        }

        delegate void Callback(IntPtr userData);
        delegate int EventFilter(IntPtr userData, IntPtr sdlEvent);

        [DllImport(Sdl)] static extern int SDL_InitSubSystem(uint flags);
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtualEx(ref Desc desc);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern void SDL_JoystickUpdate();
        [DllImport(Sdl)] static extern void SDL_AddEventWatch(EventFilter filter, IntPtr userData);

        // Controls: the 15 SDL game controller buttons in SDL order, then left stick -X +X -Y(up) +Y,
        // right stick the same, left trigger, right trigger. keys holds each one's SDL scancode.
        static readonly Buttons[] buttons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back,
            Buttons.BigButton, Buttons.Start, Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder,
            Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
        static readonly int[] keys = { 40, 42, 27, 28, 41, 74, 44, 9, 11, 20, 8, 82, 81, 80, 79,
            4, 7, 26, 22, 13, 15, 12, 14, 29, 6 };
        static readonly float[] value = new float[25];
        static readonly long[] downAt = new long[25];
        static readonly long[] releaseAt = new long[25];

        static IntPtr library;
        static IntPtr joystick;
        // Kept here so the native side's pointers stay valid.
        static readonly Callback update = Update;
        static readonly EventFilter watch = OnEvent;

        [ModuleInitializer]
        internal static void Initialize()
        {
            // MonoGame's SDL: loading the library again by name would give a second SDL the game never reads.
            library = (IntPtr)typeof(Game).Assembly.GetType("Sdl")
                .GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
            NativeLibrary.SetDllImportResolver(typeof(VirtualGamePad).Assembly,
                (name, assembly, path) => name == Sdl ? library : IntPtr.Zero);
            Start();
        }

        /// <summary>
        /// Plugs the pad in; the next Game made (or the current one, before its first frame) sees it.
        /// </summary>
        public static void Start()
        {
            IntPtr unused;
            if (!NativeLibrary.TryGetExport(library, "SDL_JoystickAttachVirtualEx", out unused))
                return;

            // Joystick and game controller, before attaching, or no device-added event is queued.
            SDL_InitSubSystem(0x2200);
            Desc desc = new Desc { Version = 1, Type = 1, Axes = 6, Buttons = 15,
                Update = Marshal.GetFunctionPointerForDelegate(update) };
            joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtualEx(ref desc));
            SDL_AddEventWatch(watch, IntPtr.Zero);
        }

        public static void Press(Buttons b)
        {
            SetButtons(b, 1);
        }

        public static void Release(Buttons b)
        {
            SetButtons(b, 0);
        }

        public static void SetLeftStick(Vector2 stick)
        {
            SetStick(15, stick);
        }

        public static void SetRightStick(Vector2 stick)
        {
            SetStick(19, stick);
        }

        public static void SetTriggers(float left, float right)
        {
            value[23] = left;
            value[24] = right;
            Sync();
        }

        static void SetButtons(Buttons b, float v)
        {
            for (int i = 0; i < buttons.Length; i++)
                if ((b & buttons[i]) != 0)
                    value[i] = v;
            Sync();
        }

        static void SetStick(int first, Vector2 stick)
        {
            value[first] = Math.Max(-stick.X, 0);
            value[first + 1] = Math.Max(stick.X, 0);
            value[first + 2] = Math.Max(stick.Y, 0);
            value[first + 3] = Math.Max(-stick.Y, 0);
            Sync();
        }

        // Applies the state now, so a test that runs frames without Game.Run's event loop sees it too.
        static void Sync()
        {
            if (joystick != IntPtr.Zero)
                SDL_JoystickUpdate();
        }

        // Key events, as SDL queues them (type at byte 0, repeat at 13, scancode at 16).
        static int OnEvent(IntPtr userData, IntPtr e)
        {
            int type = Marshal.ReadInt32(e);
            int i = Array.IndexOf(keys, Marshal.ReadInt32(e, 16));
            if ((type != 0x300 && type != 0x301) || Marshal.ReadByte(e, 13) != 0 || i < 0)
                return 1;

            long now = System.Environment.TickCount64;
            if (type == 0x300)
            {
                value[i] = 1;
                downAt[i] = now;
                releaseAt[i] = 0;
            }
            // A press and release in one event pump would never be seen: hold a tap for 50 ms.
            else if (now - downAt[i] < 50)
                releaseAt[i] = downAt[i] + 50;
            else
                value[i] = 0;
            return 1;
        }

        // Called by SDL on each joystick update: hands it the current state.
        static void Update(IntPtr userData)
        {
            long now = System.Environment.TickCount64;
            for (int i = 0; i < value.Length; i++)
                if (releaseAt[i] != 0 && now >= releaseAt[i])
                {
                    value[i] = 0;
                    releaseAt[i] = 0;
                }

            for (int i = 0; i < buttons.Length; i++)
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(value[i] > 0 ? 1 : 0));
            // Sticks (SDL's Y points down), then triggers, which rest at -32768.
            for (int a = 0; a < 4; a++)
                SDL_JoystickSetVirtualAxis(joystick, a, (short)Math.Min((value[16 + 2 * a] - value[15 + 2 * a]) * 32768, 32767));
            for (int a = 4; a < 6; a++)
                SDL_JoystickSetVirtualAxis(joystick, a, (short)(value[19 + a] * 65535 - 32768));
        }
    }
}
