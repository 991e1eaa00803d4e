// Stand-in for part of Managed DirectX (namespace Microsoft.DirectX): the vector and matrix math that
// 003_Direct3DDemo uses, computed for real with the left-handed, row-vector conventions of Direct3D.
using System;

namespace Microsoft.DirectX
{
	public class DirectXException : Exception
	{
	}

	public struct Vector3
	{
		public float X, Y, Z;

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		internal static float Dot(Vector3 a, Vector3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		internal static Vector3 Normalize(Vector3 a)
		{
			float n = (float)Math.Sqrt(Dot(a, a));
			return new Vector3(a.X / n, a.Y / n, a.Z / n);
		}
	}

	/// <summary>
	/// A 4x4 matrix applied to row vectors (v * M); a new Matrix() is all zeros.
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

		private static Matrix FromRows(float[,] m)
		{
			Matrix r = new Matrix();
			r.M11 = m[0, 0]; r.M12 = m[0, 1]; r.M13 = m[0, 2]; r.M14 = m[0, 3];
			r.M21 = m[1, 0]; r.M22 = m[1, 1]; r.M23 = m[1, 2]; r.M24 = m[1, 3];
			r.M31 = m[2, 0]; r.M32 = m[2, 1]; r.M33 = m[2, 2]; r.M34 = m[2, 3];
			r.M41 = m[3, 0]; r.M42 = m[3, 1]; r.M43 = m[3, 2]; r.M44 = m[3, 3];
			return r;
		}

		private float[,] Rows()
		{
			return new float[,] { { M11, M12, M13, M14 }, { M21, M22, M23, M24 }, { M31, M32, M33, M34 }, { M41, M42, M43, M44 } };
		}

		/// <summary>
		/// Makes this matrix a rotation by angle radians about the axis.
		/// </summary>
		public void RotateAxis(Vector3 axisRotation, float angle)
		{
			Vector3 a = Vector3.Normalize(axisRotation);
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
			this = FromRows(new float[,] {
				{ t * a.X * a.X + c, t * a.X * a.Y + s * a.Z, t * a.X * a.Z - s * a.Y, 0 },
				{ t * a.X * a.Y - s * a.Z, t * a.Y * a.Y + c, t * a.Y * a.Z + s * a.X, 0 },
				{ t * a.X * a.Z + s * a.Y, t * a.Y * a.Z - s * a.X, t * a.Z * a.Z + c, 0 },
				{ 0, 0, 0, 1 } });
		}

		public void RotateX(float angle)
		{
			RotateAxis(new Vector3(1, 0, 0), angle);
		}

		public void RotateY(float angle)
		{
			RotateAxis(new Vector3(0, 1, 0), angle);
		}

		/// <summary>
		/// Sets this matrix to this * source.
		/// </summary>
		public void Multiply(Matrix source)
		{
			float[,] a = Rows(), b = source.Rows(), r = new float[4, 4];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i, j] += a[i, k] * b[k, j];
			this = FromRows(r);
		}

		public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			Vector3 z = Vector3.Normalize(cameraTarget - cameraPosition);
			Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
			Vector3 y = Vector3.Cross(z, x);
			return FromRows(new float[,] {
				{ x.X, y.X, z.X, 0 },
				{ x.Y, y.Y, z.Y, 0 },
				{ x.Z, y.Z, z.Z, 0 },
				{ -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1 } });
		}

		public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
		{
			float yScale = 1 / (float)Math.Tan(fieldOfViewY / 2);
			float q = zfarPlane / (zfarPlane - znearPlane);
			return FromRows(new float[,] {
				{ yScale / aspectRatio, 0, 0, 0 },
				{ 0, yScale, 0, 0 },
				{ 0, 0, q, 1 },
				{ 0, 0, -znearPlane * q, 0 } });
		}
	}
}
