using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// One game per process: every test that drives it runs in the "Game" collection, one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rocketgirl.Tests
{
    /// <summary>Test classes that drive the game take [Collection("Game")] and a GameDriver in their constructor.</summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameDriver> { }

    /// <summary>
    /// Runs the real MyGame frame by frame on a thread of its own (SDL, GL and MonoGame stay on the thread that
    /// made them) and feeds it real input under Xvfb: keys as SDL key events, clicks as X pointer events through
    /// XTest, pads as SDL virtual joysticks. Every call waits for the game thread. A frame is what Game.Run does
    /// once: pump SDL's events, then RunOneFrame (at least one fixed 1/60 s update, caught up in real time, then a
    /// draw). Press, Click and PressButton hold for one frame and release in the next, so they step two frames.
    /// The save file goes to a fresh folder: XDG_DATA_HOME, which .NET's isolated storage sits under on Linux.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        const string Sdl = "SDL2", X11 = "libX11.so.6", Xtst = "libXtst.so.6";
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly Assembly Mg = typeof(Game).Assembly;
        // Buttons in SDL_GameControllerButton order, which the virtual pad's buttons 0..14 follow.
        static readonly Buttons[] PadButtons = { Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton,
            Buttons.Start, Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };

        // "SDL2" binds to the very library MonoGame loaded, whichever file that was.
        static GameDriver() => NativeLibrary.SetDllImportResolver(typeof(GameDriver).Assembly,
            (name, _, _) => name == Sdl ? (nint)Mg.GetType("Sdl").GetField("NativeLibrary").GetValue(null) : 0);

        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        readonly Dictionary<PlayerIndex, nint> pads = new Dictionary<PlayerIndex, nint>();
        readonly Dictionary<Keys, int> syms;
        readonly HashSet<Keys> held = new HashSet<Keys>();
        Action pump;
        nint display;
        Vector2 pointer;

        public MyGame Game { get; private set; }
        /// <summary>Set once the game has called Exit (it then keeps running frames: RunOneFrame does not close it).</summary>
        public bool ExitRequested { get; private set; }
        /// <summary>The temporary XDG_DATA_HOME that holds this run's isolated storage (the save file).</summary>
        public string DataHome { get; } = Directory.CreateTempSubdirectory("rocketgirl-tests-").FullName;

        public GameDriver()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            setenv("ALSOFT_DRIVERS", "null", 0); // OpenAL reads the native environment; no sound card here
            var map = (Dictionary<int, Keys>)Mg.GetType("Microsoft.Xna.Framework.Input.KeyboardUtil").GetField("_map", Any).GetValue(null);
            syms = map.GroupBy(p => p.Value).ToDictionary(g => g.Key, g => g.First().Key);
            thread = new Thread(() => { foreach (var a in work.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "Game" };
            thread.Start();
            Run(() =>
            {
                Game = new MyGame { InactiveSleepTime = TimeSpan.Zero };
                Game.Exiting += (_, _) => ExitRequested = true;
                var platform = typeof(Game).GetField("Platform", Any).GetValue(Game);
                pump = platform.GetType().GetMethod("SdlRunLoop", Any).CreateDelegate<Action>(platform);
                Game.RunOneFrame(); // initialises: device, Initialize, LoadContent; then one update and draw
                SDL_ShowWindow(Game.Window.Handle); // as Game.Run does
                display = XOpenDisplay(0);
            });
        }

        /// <summary>Runs f on the game thread and returns its result (exceptions come back to the caller).</summary>
        public T Run<T>(Func<T> f)
        {
            if (Thread.CurrentThread == thread) return f();
            var t = new Task<T>(f);
            work.Add(() => t.RunSynchronously());
            return t.GetAwaiter().GetResult();
        }
        public void Run(Action a) => Run(() => { a(); return 0; });

        void Frame() { pump(); Game.RunOneFrame(); }
        public void Step(int frames = 1) => Run(() => { for (int i = 0; i < frames; i++) Frame(); });
        /// <summary>Steps until condition holds (checked before each frame and after the last); false if it never did.</summary>
        public bool StepUntil(Func<bool> condition, int maxFrames) => Run(() =>
        {
            for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
            return condition();
        });

        // Keyboard: an SDL_KeyboardEvent (type, timestamp, window, state, repeat, pad, keysym {scancode, sym, mod}).
        void Key(Keys key, bool down)
        {
            var e = new byte[56];
            BitConverter.TryWriteBytes(e, down ? 0x300 : 0x301);
            e[12] = (byte)(down ? 1 : 0);
            BitConverter.TryWriteBytes(e.AsSpan(20), syms[key]);
            if (SDL_PushEvent(e) != 1) throw new InvalidOperationException("SDL_PushEvent failed");
            if (down) held.Add(key); else held.Remove(key);
        }
        /// <summary>Down from the next frame on.</summary>
        public void KeyDown(Keys key) => Run(() => Key(key, true));
        public void KeyUp(Keys key) => Run(() => Key(key, false));
        public void Press(Keys key) => Run(() => { Key(key, true); Frame(); Key(key, false); Frame(); });

        // Mouse: MonoGame reads SDL_GetGlobalMouseState, that is the X pointer, so the button goes through XTest;
        // SDL's warp places the pointer and makes SDL ask X again (it caches the state between pointer moves).
        void Pointer(Vector2 at, bool? down)
        {
            if (down != null) { XTestFakeButtonEvent(display, 1, down.Value, 0); XSync(display, false); }
            SDL_WarpMouseInWindow(Game.Window.Handle, (int)at.X, (int)at.Y);
            pointer = at;
        }
        /// <summary>A left click at a point of the window (the 1280x720 back buffer): down one frame, up the next.</summary>
        public void Click(Vector2 at) => Run(() => { Pointer(at, true); Frame(); Pointer(at, false); Frame(); });
        public void MoveMouse(Vector2 at) => Run(() => Pointer(at, null));

        // Pads: SDL virtual game controllers (6 axes, 15 buttons). MonoGame opens one when it pumps SDL's
        // device-added event and gives it the lowest free PlayerIndex.
        /// <summary>Plugs in a pad; it shows as connected right away, in the slot returned.</summary>
        public PlayerIndex ConnectPad() => Run(() =>
        {
            var joy = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
            if (joy == 0) throw new InvalidOperationException("SDL virtual joystick: " + Marshal.PtrToStringUTF8(SDL_GetError()));
            pump();
            var slot = Enumerable.Range(0, 4).Select(i => (PlayerIndex)i).First(i => !pads.ContainsKey(i) && GamePad.GetState(i).IsConnected);
            pads[slot] = joy;
            return slot;
        });
        void Set(PlayerIndex pad, Buttons buttons, bool down)
        {
            for (int i = 0; i < PadButtons.Length; i++)
                if ((buttons & PadButtons[i]) != 0) SDL_JoystickSetVirtualButton(pads[pad], i, (byte)(down ? 1 : 0));
        }
        /// <summary>Down from the next frame on (any combination of the 15 buttons above).</summary>
        public void Hold(PlayerIndex pad, Buttons buttons) => Run(() => Set(pad, buttons, true));
        public void Release(PlayerIndex pad, Buttons buttons) => Run(() => Set(pad, buttons, false));
        public void PressButton(PlayerIndex pad, Buttons buttons) => Run(() => { Set(pad, buttons, true); Frame(); Set(pad, buttons, false); Frame(); });
        /// <summary>Unplugs the pad; it shows as disconnected right away.</summary>
        public void DisconnectPad(PlayerIndex pad) => Run(() =>
        {
            var joy = pads[pad];
            pads.Remove(pad);
            int id = SDL_JoystickInstanceID(joy);
            SDL_JoystickClose(joy);
            for (int i = SDL_NumJoysticks() - 1; i >= 0; i--)
                if (SDL_JoystickGetDeviceInstanceID(i) == id) SDL_JoystickDetachVirtual(i);
            pump();
        });
        /// <summary>Lets go of every key, pad button and the mouse button (from the next frame on), e.g. after a failed test.</summary>
        public void ReleaseAll() => Run(() =>
        {
            foreach (var k in held.ToList()) Key(k, false);
            foreach (var p in pads.Keys) Set(p, (Buttons)~0, false);
            Pointer(pointer, false);
        });
        public void DisconnectPads() => Run(() => { foreach (var p in pads.Keys.ToList()) DisconnectPad(p); });

        public void Dispose()
        {
            Run(() => { DisconnectPads(); Game?.Dispose(); });
            work.CompleteAdding();
            thread.Join();
            try { Directory.Delete(DataHome, true); } catch (IOException) { }
        }

        [DllImport(Sdl)] static extern int SDL_PushEvent(byte[] e);
        [DllImport(Sdl)] static extern void SDL_ShowWindow(nint window);
        [DllImport(Sdl)] static extern void SDL_WarpMouseInWindow(nint window, int x, int y);
        [DllImport(Sdl)] static extern nint SDL_GetError();
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern nint SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern void SDL_JoystickClose(nint joy);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(nint joy, int button, byte value);
        [DllImport(Sdl)] static extern int SDL_JoystickInstanceID(nint joy);
        [DllImport(Sdl)] static extern int SDL_NumJoysticks();
        [DllImport(Sdl)] static extern int SDL_JoystickGetDeviceInstanceID(int deviceIndex);
        [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
        [DllImport(X11)] static extern nint XOpenDisplay(nint name);
        [DllImport(X11)] static extern int XSync(nint display, bool discard);
        [DllImport(Xtst)] static extern int XTestFakeButtonEvent(nint display, uint button, bool press, nuint delay);
    }
}
