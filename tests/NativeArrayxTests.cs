/*
 * Checks that NativeArrayx.MemCpy copies managed arrays into NativeArray buffers and back,
 * including Unity vector and colour types paired with Unity.Mathematics types. Each assertion
 * hands MemCpy as a delegate to the In or Out helper, and the helper's type arguments pick which
 * overload runs.
 */
using System;
using System.Linq;
using Beans.Unity.Collections;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using Xunit;

public class NativeArrayxTests
{
    [Fact]
    public void ManagedArraysCopyIntoNativeArrays()
    {
        Assert.Equal(new[] { 7, -3 }, In<int, int>(new[] { 7, -3 }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { 1.5f, -2.25f }, In<float, float>(new[] { 1.5f, -2.25f }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new float2(1, 2) }, In<Vector2, float2>(new[] { new Vector2(1, 2) }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new float3(1, 2, 3) }, In<Vector3, float3>(new[] { new Vector3(1, 2, 3) }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new float4(1, 2, 3, 4) }, In<Vector4, float4>(new[] { new Vector4(1, 2, 3, 4) }, NativeArrayx.MemCpy));
        // Color's r, g, b, a are expected to land in float4's x, y, z, w in that order.
        Assert.Equal(new[] { new float4(0.1f, 0.2f, 0.3f, 0.4f) }, In<Color, float4>(new[] { new Color(0.1f, 0.2f, 0.3f, 0.4f) }, NativeArrayx.MemCpy));
    }

    [Fact]
    public void NativeArraysCopyBackIntoManagedArrays()
    {
        Assert.Equal(new[] { 9, -8 }, Out<int, int>(new[] { 9, -8 }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { 0.5f, 6.75f }, Out<float, float>(new[] { 0.5f, 6.75f }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new Vector2(5, 6) }, Out<Vector2, float2>(new[] { new float2(5, 6) }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new Vector3(9, 8, 7) }, Out<Vector3, float3>(new[] { new float3(9, 8, 7) }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new Vector4(4, 3, 2, 1) }, Out<Vector4, float4>(new[] { new float4(4, 3, 2, 1) }, NativeArrayx.MemCpy));
        Assert.Equal(new[] { new Color(0.4f, 0.3f, 0.2f, 0.1f) }, Out<Color, float4>(new[] { new float4(0.4f, 0.3f, 0.2f, 0.1f) }, NativeArrayx.MemCpy));
    }

    /// <summary>
    /// Allocates a native buffer of the same length as values, so an empty input gives an empty
    /// result, and lets the copy delegate fill it.
    /// </summary>
    private static U[] In<T, U>(T[] values, Action<T[], NativeArray<U>> copy) where U : struct
    {
        var native = new NativeArray<U>(values.Length, Allocator.Temp);
        copy(values, native);
        // Elements are read into a managed array before Dispose, because the native memory cannot
        // be read after it is freed.
        var result = Enumerable.Range(0, native.Length).Select(i => native[i]).ToArray();
        native.Dispose();
        return result;
    }

    /// <summary>
    /// Fills the native buffer one element at a time, so the source does not depend on the MemCpy
    /// being tested.
    /// </summary>
    private static T[] Out<T, U>(U[] values, Action<NativeArray<U>, T[]> copy) where U : struct
    {
        var native = new NativeArray<U>(values.Length, Allocator.Temp);
        for (int i = 0; i < values.Length; i++)
            native[i] = values[i];
        var result = new T[values.Length];
        copy(native, result);
        native.Dispose();
        return result;
    }
}
