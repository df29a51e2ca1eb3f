/*
 * Checks native vector and matrix wrappers. It covers normalization, identity, copies that outlive
 * disposed originals, scaling and negation, rotation, multiplication, perspective, inversion, text
 * output and transposed rows. Row reads four components through a wrapper's native pointer, and
 * Near compares to four decimal places.
 */
using System;
using System.Collections.Generic;
using Xunit;

public unsafe class VectorTests
{
	private static float[] Row(ColorVector row)
	{
		NativeVector4* v = row.Pointer;
		return new[] { v->X, v->Y, v->Z, v->W };
	}

	private static void Near(float[] expected, float[] actual)
	{
		for (int i = 0; i < expected.Length; i++)
		{
			Assert.Equal(expected[i], actual[i], 4);
		}
	}

	[Fact]
	public void ColorVectorNormalizesAndSetsIdentity()
	{
		using (ColorVector vector = new ColorVector(0, 3, 0, 4))
		{
			// (0, 3, 0, 4) has length 5, so it normalizes to (0, 0.6, 0, 0.8).
			vector.Normalize();
			Near(new[] { 0f, 0.6f, 0f, 0.8f }, Row(vector));
			vector.SetIdentity();
			Assert.Equal(new[] { 1f, 1f, 1f, 1f }, Row(vector));
		}
	}

	[Fact]
	public void NativeBuffer3CopyOutlivesTheOriginal()
	{
		BufferDesc desc = new BufferDesc { X = 3, Y = 4 };
		// The wrapper copies desc: normalizing it leaves desc.X at 3. The GetValue copy keeps its
		// values after the original is disposed twice.
		NativeBuffer3 original = new NativeBuffer3(&desc);
		original.Normalize();
		NativeBuffer3 copy = (NativeBuffer3)original.GetValue();
		original.Dispose();
		original.Dispose();
		Assert.True(original.Pointer == null);
		Assert.Equal(0.6f, copy.X, 5);
		Assert.Equal(0.8f, copy.Pointer->Y, 5);
		Assert.Equal(3f, desc.X);
		copy.Dispose();
	}

	[Fact]
	public void NativeTransformScalesNegatesAndMeasures()
	{
		// (1, 2, 2) has length 3. Scaling by 2 and negating gives (-2, -4, -4), whose squared
		// length is 4 + 16 + 16 = 36.
		using (NativeTransform vector = new NativeTransform(1, 2, 2))
		{
			Assert.Equal(3f, vector.Length(), 5);
			vector.Scale(2);
			vector.Invert();
			Assert.Equal(-2f, vector.X);
			Assert.Equal(-4f, vector.Pointer->Z);
			Assert.Equal(36f, vector.LengthSquared(), 4);
		}
	}

	[Fact]
	public void Matrix4RotatesMultipliesAndPrints()
	{
		using (Matrix4 matrix = new Matrix4())
		{
			// A 90-degree rotation about the z axis gives rows (0, 1, 0, 0) and (-1, 0, 0, 0).
			// Multiplying it by itself gives 180 degrees, so row 0 becomes (-1, 0, 0, 0).
			matrix.RotateDegrees(90, 0, 0, 2);
			Near(new[] { 0f, 1f, 0f, 0f }, Row(matrix.GetRow(0)));
			Near(new[] { -1f, 0f, 0f, 0f }, Row(matrix.GetRow(1)));
			matrix.MultiplySelf();
			Near(new[] { -1f, 0f, 0f, 0f }, Row(matrix.GetRow(0)));
			// The rows match 2·1/(2-(-2)) = 0.5, 2·1/(1-(-1)) = 1, 11/(11-1) = 1.1 and -1·11/10 =
			// -1.1.
			matrix.SetPerspective(-2, 2, 1, -1, 1, 11);
			Near(new[] { 0.5f, 0f, 0f, 0f }, Row(matrix.GetRow(0)));
			Near(new[] { 0f, 1f, 0f, 0f }, Row(matrix.GetRow(1)));
			Near(new[] { 0f, 0f, 1.1f, 1f }, Row(matrix.GetRow(2)));
			Near(new[] { 0f, 0f, -1.1f, 0f }, Row(matrix.GetRow(3)));
			string text = new Matrix4().ToString();
			Assert.StartsWith("--------\n           1,            0,            0,            0\n", text);
			Assert.EndsWith("\n--------", text);
			matrix.Dispose();
			matrix.Dispose();
		}
	}

	[Fact]
	public void InverseTimesMatrixIsIdentity()
	{
		Matrix4 matrix = new Matrix4();
		// Inverting a copy of an arbitrary rotation and multiplying the original by it in place
		// should leave the identity.
		matrix.RotateDegrees(30, 1, 2, 3);
		Matrix4 inverse = (Matrix4)matrix.GetValue();
		inverse.InvertSelf();
		Module1.Multiply(matrix.Pointer, inverse.Pointer);
		for (int row = 0; row < 4; row++)
		{
			float[] expected = new float[4];
			expected[row] = 1;
			Near(expected, Row(matrix.GetRow(row)));
		}
	}

	[Fact]
	public void AppendRowsAddsTheTransposedRows()
	{
		Matrix4 matrix = new Matrix4();
		// With these bounds, row 0 has 2/4 = 0.5 at x, and row 2 has (0+4)/(0-4) = -1 at x and 1
		// at w. The transposed rows are therefore (0.5, 0, -1, 0) and (0, 0, 1, 0).
		matrix.SetPerspective(0, 4, 0, 2, 1, 1000);
		List<ColorVector> rows = new List<ColorVector>();
		VideoEngine.AppendRows(rows, matrix);
		Assert.Equal(4, rows.Count);
		Near(new[] { 0.5f, 0f, -1f, 0f }, Row(rows[0]));
		Near(new[] { 0f, 0f, 1f, 0f }, Row(rows[3]));
	}
}
