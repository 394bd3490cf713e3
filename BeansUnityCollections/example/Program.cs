// Copies the numbers read from standard input into NativeArrays with NativeArrayx.MemCpy, and back.
using System;
using System.Globalization;
using System.Linq;
using Beans.Unity.Collections;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		var numbers = Console.In.ReadToEnd().Split( (char[])null, StringSplitOptions.RemoveEmptyEntries )
			.Select( n => float.Parse( n, CultureInfo.InvariantCulture ) ).ToArray();
		// Groups the numbers in threes, and the integer division drops any remainder, so 7 numbers
		// give 2 vectors and the seventh appears only in the float arrays.
		var vectors = Enumerable.Range( 0, numbers.Length / 3 )
			.Select( i => new Vector3( numbers[i * 3], numbers[i * 3 + 1], numbers[i * 3 + 2] ) ).ToArray();
		// Persistent native memory stays allocated until Dispose, which is why both arrays are
		// disposed once the copies back have been printed.
		var nativeFloats = new NativeArray<float>( numbers.Length, Allocator.Persistent );
		var nativeVectors = new NativeArray<float3>( vectors.Length, Allocator.Persistent );
		numbers.MemCpy( nativeFloats );
		vectors.MemCpy( nativeVectors );
		Print( "NativeArray<float> ", Enumerable.Range( 0, nativeFloats.Length ).Select( i => nativeFloats[i] ) );
		Print( "NativeArray<float3>", Enumerable.Range( 0, nativeVectors.Length ).Select( i => Text( nativeVectors[i].x, nativeVectors[i].y, nativeVectors[i].z ) ) );

		var floatsBack = new float[nativeFloats.Length];
		var vectorsBack = new Vector3[nativeVectors.Length];
		nativeFloats.MemCpy( floatsBack );
		nativeVectors.MemCpy( vectorsBack );
		Print( "float[]            ", floatsBack );
		Print( "Vector3[]          ", vectorsBack.Select( v => Text( v.x, v.y, v.z ) ) );
		nativeFloats.Dispose();
		nativeVectors.Dispose();
	}

	static string Text( float x, float y, float z ) => FormattableString.Invariant( $"({x} {y} {z})" );

	static void Print<T>( string label, System.Collections.Generic.IEnumerable<T> values ) =>
		Console.WriteLine( $"{label}: {string.Join( " ", values.Select( v => FormattableString.Invariant( $"{v}" ) ) )}" );
}
