/*
 * Copies whole arrays between managed C# arrays and Unity NativeArray buffers as raw bytes,
 * without converting any element. Each overload pairs a managed element type with a native type of
 * the same memory layout, such as Vector3 with float3 (three floats each). The managed array is
 * pinned with fixed so the garbage collector cannot move it during the copy. In both directions
 * the byte count comes from the managed array's length, and the native buffer's length is never
 * checked. Callers must therefore give a NativeArray holding at least as many elements as the
 * managed array.
 */
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using Unity.Mathematics;

using UnityEngine;

namespace Beans.Unity.Collections
{
	public static class NativeArrayx
	{
		/// <summary>
		/// Called as intArray.MemCpy(native). It copies source.Length ints into the start of
		/// destination, and any native elements past that count keep their old values.
		/// </summary>
		public unsafe static void MemCpy( this int[] source, NativeArray<int> destination )
		{
			fixed( void* void_pointer_source = source )
			{
				// The length is cast to long before multiplying so that very large arrays do not
				// overflow int. For example, 600 million ints take 2.4 billion bytes, which is
				// more than int.MaxValue.
				UnsafeUtility.MemCpy(
					destination       : destination.GetUnsafeBufferPointerWithoutChecks(),
					source            : void_pointer_source,
					size              : (long)source.Length * UnsafeUtility.SizeOf<int>()
				);
			}
		}
		
		public unsafe static void MemCpy( this float[] source, NativeArray<float> destination )
		{
			fixed( void* void_pointer_source = source )
			{
				UnsafeUtility.MemCpy(
					destination       : destination.GetUnsafeBufferPointerWithoutChecks(),
					source            : void_pointer_source,
					size              : (long)source.Length * UnsafeUtility.SizeOf<float>()
				);
			}
		}
		
		/// <summary>
		/// Vector2 and float2 are both two consecutive floats (8 bytes), so a byte copy gives
		/// matching x and y values.
		/// </summary>
		public unsafe static void MemCpy( this Vector2[] source, NativeArray<float2> destination )
		{
			fixed( void* void_pointer_source = source )
			{
				UnsafeUtility.MemCpy(
					destination       : destination.GetUnsafeBufferPointerWithoutChecks(),
					source            : void_pointer_source,
					size              : (long)source.Length * UnsafeUtility.SizeOf<Vector2>()
				);
			}
		}
		
		/// <summary>
		/// A 100-element Vector3 array copies 100 × 12 = 1200 bytes, filling float3 elements 0 to
		/// 99.
		/// </summary>
		public unsafe static void MemCpy( this Vector3[] source, NativeArray<float3> destination )
		{
			fixed( void* void_pointer_source = source )
			{
				UnsafeUtility.MemCpy(
					destination       : destination.GetUnsafeBufferPointerWithoutChecks(),
					source            : void_pointer_source,
					size              : (long)source.Length * UnsafeUtility.SizeOf<Vector3>()
				);
			}
		}
		
		public unsafe static void MemCpy( this Vector4[] source, NativeArray<float4> destination )
		{
			fixed( void* void_pointer_source = source )
			{
				UnsafeUtility.MemCpy(
					destination       : destination.GetUnsafeBufferPointerWithoutChecks(),
					source            : void_pointer_source,
					size              : (long)source.Length * UnsafeUtility.SizeOf<Vector4>()
				);
			}
		}
		
		/// <summary>
		/// Color is four floats in r, g, b, a order, 16 bytes each, so its channels land in the x,
		/// y, z and w of each float4.
		/// </summary>
		public unsafe static void MemCpy( this Color[] source, NativeArray<float4> destination )
		{
			fixed( void* void_pointer_source = source )
			{
				UnsafeUtility.MemCpy(
					destination       : destination.GetUnsafeBufferPointerWithoutChecks(),
					source            : void_pointer_source,
					size              : (long)source.Length * UnsafeUtility.SizeOf<Color>()
				);
			}
		}
		
		
		/// <summary>
		/// This overload and those after it copy the other way, from native to managed. The size
		/// comes from destination.Length, so the NativeArray must hold at least that many elements.
		/// </summary>
		public unsafe static void MemCpy( this NativeArray<int> source, int[] destination )
		{
			fixed( void* void_pointer_destination = destination )
			{
				UnsafeUtility.MemCpy(
					destination       : void_pointer_destination,
					source            : source.GetUnsafeBufferPointerWithoutChecks(),
					size              : (long)destination.Length * UnsafeUtility.SizeOf<int>()
				);
			}
		}
		
		/// <summary>
		/// int and float are both 4 bytes, so the size here equals destination.Length × 4 bytes.
		/// </summary>
		public unsafe static void MemCpy( this NativeArray<float> source, float[] destination )
		{
			fixed( void* void_pointer_destination = destination )
			{
				UnsafeUtility.MemCpy(
					destination       : void_pointer_destination,
					source            : source.GetUnsafeBufferPointerWithoutChecks(),
					size              : (long)destination.Length * UnsafeUtility.SizeOf<int>()
				);
			}
		}
		
		public unsafe static void MemCpy( this NativeArray<float2> source, Vector2[] destination )
		{
			fixed( void* void_pointer_destination = destination )
			{
				UnsafeUtility.MemCpy(
					destination       : void_pointer_destination,
					source            : source.GetUnsafeBufferPointerWithoutChecks(),
					size              : (long)destination.Length * UnsafeUtility.SizeOf<Vector2>()
				);
			}
		}
		
		/// <summary>
		/// Filling a 50-element Vector3 array reads 600 bytes, the first 50 float3 values of the
		/// source.
		/// </summary>
		public unsafe static void MemCpy( this NativeArray<float3> source, Vector3[] destination )
		{
			fixed( void* void_pointer_destination = destination )
			{
				UnsafeUtility.MemCpy(
					destination       : void_pointer_destination,
					source            : source.GetUnsafeBufferPointerWithoutChecks(),
					size              : (long)destination.Length * UnsafeUtility.SizeOf<Vector3>()
				);
			}
		}
		
		public unsafe static void MemCpy( this NativeArray<float4> source, Vector4[] destination )
		{
			fixed( void* void_pointer_destination = destination )
			{
				UnsafeUtility.MemCpy(
					destination       : void_pointer_destination,
					source            : source.GetUnsafeBufferPointerWithoutChecks(),
					size              : (long)destination.Length * UnsafeUtility.SizeOf<Vector4>()
				);
			}
		}
		
		/// <summary>
		/// Each float4's x, y, z and w become the r, g, b and a of one Color.
		/// </summary>
		public unsafe static void MemCpy( this NativeArray<float4> source, Color[] destination )
		{
			fixed( void* void_pointer_destination = destination )
			{
				UnsafeUtility.MemCpy(
					destination       : void_pointer_destination,
					source            : source.GetUnsafeBufferPointerWithoutChecks(),
					size              : (long)destination.Length * UnsafeUtility.SizeOf<Color>()
				);
			}
		}

	}


}
