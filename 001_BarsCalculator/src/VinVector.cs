/*
 * Immutable 3D vector supporting addition, subtraction, negation, dot product, cross product,
 * length and unit vector, each returning a new instance. Components are read by index 0 to 2 or by
 * name "X", "Y", "Z". A Vector3d converts implicitly by copying its three indexed components.
 */
using System;
using XmlIOsystem;

namespace BarsCalculator
{
	public class VinVector
	{
		public readonly double X;
		public readonly double Y;
		public readonly double Z;

		public VinVector(double aX, double aY, double aZ)
		{
			X = aX;
			Y = aY;
			Z = aZ;
		}
		
		public VinVector(VinVector V)
		{
			X = V[0];
			Y = V[1];
			Z = V[2];
		}

		public static VinVector operator+(VinVector V1, VinVector V2)
		{
			return new VinVector(V1[0] + V2[0], V1[1] + V2[1], V1[2] + V2[2]);
		}
		
		public static VinVector operator-(VinVector V1, VinVector V2)
		{
			return new VinVector(V1[0] - V2[0], V1[1] - V2[1], V1[2] - V2[2]);
		}
		
		/// <summary>
		/// Returns the scalar dot product, e.g. (1,2,3)*(4,5,6) = 4+10+18 = 32.
		/// </summary>
		public static double operator*(VinVector V1, VinVector V2)
		{
			return V1[0]*V2[0] + V1[1]*V2[1] + V1[2]*V2[2];
		}
		
		public static VinVector operator-(VinVector V)
		{
			return new VinVector(-V[0], -V[1], -V[2]);
		}
		
		
		public double norm()
		{
			double u,v,w;
			u = this.X * this.X;
			v = this.Y * this.Y;
			w = this.Z * this.Z;
			return Math.Pow((u + v + w),0.5);
		}

		public VinVector normalize()
		{
			double N = this.norm();
			// For a zero vector N is 0, and 0/0 makes every component NaN.
			return new VinVector(this[0]/N, this[1]/N, this[2]/N);

		}

		/// <summary>
		/// Indexing with another vector returns the cross product this × V2, e.g. (1,0,0)[(0,1,0)]
		/// gives (0,0,1).
		/// </summary>
		public VinVector this[VinVector V2]
		{
			get{return new VinVector(this[1]*V2[2]-this[2]*V2[1],this[2]*V2[0]-this[0]*V2[2],this[0]*V2[1]-this[1]*V2[0]);}
		}
		
		/// <summary>
		/// Matching is case-sensitive, so "x" throws ArgumentException.
		/// </summary>
		public double this[string name]
		{
			get{
				if (name=="X") return X;
				if (name=="Y") return Y;
				if (name=="Z") return Z;
				throw new ArgumentException("name must be equal 'X', 'Y' or 'Z'","name");
			}
		}

		public double this[int index]
		{
			get{switch (index) {
					case 0: return X;
					case 1: return Y;
					case 2: return Z;
					default :throw new ArgumentOutOfRangeException();
				}
			}
		}
		
		public static implicit operator VinVector(Vector3d V)
		{
			return new VinVector(V[0],V[1],V[2]);
		}
	}
}
