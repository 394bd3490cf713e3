// Stand-ins for outside packages that can't be had here, not the packages themselves: Unity.Collections,
// Unity.Jobs, Unity.Mathematics, TextMeshPro (TMPro), PathCreation and Rewired. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    /// <summary>
    /// Imitates the package members the project calls: unmanaged arrays and math structs, a label
    /// that logs each assignment, an empty path component, and per-player input held in sets that
    /// the host fills.
    /// </summary>
    public enum Allocator { Temp, TempJob, Persistent }

    // A fixed-length array over unmanaged memory.
    public unsafe struct NativeArray<T> : IDisposable where T : struct
    {
        internal void* buffer;
        public int Length { get; }

        /// <summary>
        /// This stub ignores the allocator, whereas Unity uses it to choose the memory's lifetime.
        /// </summary>
        public NativeArray(int length, Allocator allocator)
        {
            buffer = NativeMemory.AllocZeroed((nuint)length, (nuint)Unsafe.SizeOf<T>());
            Length = length;
        }

        public T this[int index]
        {
            get => Unsafe.Read<T>((byte*)buffer + (long)index * Unsafe.SizeOf<T>());
            set => Unsafe.Write((byte*)buffer + (long)index * Unsafe.SizeOf<T>(), value);
        }

        public void Dispose() => NativeMemory.Free(buffer);
    }
}

namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class UnsafeUtility
    {
        public static void MemCpy(void* destination, void* source, long size) => Buffer.MemoryCopy(source, destination, size, size);
        public static int SizeOf<T>() where T : struct => System.Runtime.CompilerServices.Unsafe.SizeOf<T>();
    }

    public static unsafe class NativeArrayUnsafeUtility
    {
        public static void* GetUnsafeBufferPointerWithoutChecks<T>(this NativeArray<T> nativeArray) where T : struct => nativeArray.buffer;
    }
}

namespace Unity.Jobs
{
    public struct JobHandle
    {
    }
}

namespace Unity.Mathematics
{
    public struct float2
    {
        public float x, y;
        public float2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct float4
    {
        public float x, y, z, w;
        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        private string _text;

        public string text
        {
            get => _text;
            set
            {
                _text = value;
                // Unlike TextMeshPro, this stub writes each new text to the console.
                Console.WriteLine($"[ui] {name}: {value}");
            }
        }
    }
}

namespace PathCreation
{
    // The path itself is art that the engine draws; the game only uses the component and its children.
    public class PathCreator : UnityEngine.MonoBehaviour
    {
    }
}

namespace Rewired
{
    public class Player
    {
        // Stand-in only: what the host holds this frame.
        public readonly HashSet<string> buttons = new HashSet<string>();
        public readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private HashSet<string> _lastButtons = new HashSet<string>();

        public float GetAxis(string actionName) => axes.TryGetValue(actionName, out var value) ? value : 0;
        public bool GetButton(string actionName) => buttons.Contains(actionName);
        public bool GetButtonDown(string actionName) => buttons.Contains(actionName) && !_lastButtons.Contains(actionName);
        public bool GetButtonUp(string actionName) => !buttons.Contains(actionName) && _lastButtons.Contains(actionName);

        internal void EndFrame()
        {
            _lastButtons = new HashSet<string>(buttons);
            buttons.Clear();
            axes.Clear();
        }
    }

    public class PlayerHelper
    {
        private readonly List<Player> _players = new List<Player> { new Player(), new Player() };
        public Player GetPlayer(int playerId) => _players[playerId];
        internal void EndFrame() => _players.ForEach(p => p.EndFrame());
    }

    public static class ReInput
    {
        public static readonly PlayerHelper players = new PlayerHelper();
    }
}
