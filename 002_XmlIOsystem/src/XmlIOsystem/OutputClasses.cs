/*
 * Turns the rows of five input grids and a compiled set of user functions into numbered
 * dictionaries of read-only records. SetDictionaries fills the function table first, so a compile
 * failure raises FormatException before any grid is read, and then walks nodes, bars, cross areas,
 * materials and loads in turn. Each grid loop skips the placeholder new row, unboxes one column as
 * the dictionary key and passes the row to a matching builder that reads the other columns by
 * fixed index. Node vectors pass through CorrectV3d, and bar, cross-area, material and function
 * records reject negative numbers in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace XmlIOsystem
{
	public class OutputClass
	{
		/// <summary>
		/// Replaces the vector with a new zero vector when it is null or when its absolute
		/// components sum below 1e-15, e.g. (1e-16, -2e-16, 0) sums to 3e-16 and is replaced; any
		/// other vector is kept as given.
		/// </summary>
		private static void CorrectV3d(ref Vector3d Vector)
		{
			if (Vector == null)
				Vector = new Vector3d(new double[] { 0, 0, 0 });
			else
			{
				double Norma = 0;
				for (int i = 0; i < 3; i++)
					Norma += Math.Abs(Vector[i]);
				if (Norma < 1e-15)
					Vector = new Vector3d(new double[] { 0, 0, 0 });
			}
		}
		/// <summary>
		/// Each dictionary is filled with Add under the number read from its grid, so a repeated
		/// number throws ArgumentException, and nothing clears the dictionaries between calls.
		/// </summary>
		public Dictionary<int, NodeStruct> NodeList = new Dictionary<int, NodeStruct>();
		public Dictionary<int, BarStruct> BarList = new Dictionary<int, BarStruct>();

		public Dictionary<int, CrossAreaStruct> CrossAreaList = new Dictionary<int, CrossAreaStruct>();

		public Dictionary<int, MaterialStruct> MaterialList = new Dictionary<int, MaterialStruct>();

		public Dictionary<int, LoadsStruct> LoadList = new Dictionary<int, LoadsStruct>();
		/// <summary>
		/// Stays null until SetFuncsDictionary succeeds.
		/// </summary>
		public Dictionary<int, FuncsStruct> FuncsList = null;

		/// <summary>
		/// If a later grid throws, the dictionaries filled before it keep their entries.
		/// </summary>
		public void SetDictionaries(InputDataForm IDF, DataGridView NodesDGV,
									DataGridView BarsDGV,
									DataGridView CrossAreasDGV,
									DataGridView MaterialsDGV,
									DataGridView LoadsDGV)
		{
			SetFuncsDictionary(IDF);
			SetNodesDictionary(NodesDGV);
			SetBarsDictionary(BarsDGV);
			SetCrossAreasDictionary(CrossAreasDGV);
			SetMaterialsDictionary(MaterialsDGV);
			SetLoadsDictionary(LoadsDGV);
		}
		//=========================================
		// Functions from form to dictionaries
		//=========================================
		protected NodeStruct GetNodeStruct(int i, DataGridViewRow Row)
		{
			// Column 2 supplies X and column 1 supplies Y; columns 4 and 5 are the force
			// constraints, 8 and 9 the moment constraints, 6 and 7 the force and moment, and 10
			// and 11 must hold boxed bools.
			return new NodeStruct(
				(double)Row.Cells[2].Value,
				(double)Row.Cells[1].Value,
				(double)Row.Cells[3].Value,
				new Vector3d(Row.Cells[4].Value),
				new Vector3d(Row.Cells[5].Value),
				new Vector3d(Row.Cells[8].Value),
				new Vector3d(Row.Cells[9].Value),
				new Vector3d(Row.Cells[6].Value),
				new Vector3d(Row.Cells[7].Value),
				(bool)Row.Cells[10].Value,
				(bool)Row.Cells[11].Value);
		}

		protected void SetNodesDictionary(DataGridView NodesDGV)
		{
			for (int i = 0; i < NodesDGV.RowCount; i++)
				if (!NodesDGV.Rows[i].IsNewRow)
				{
					// The key cell must hold a boxed ulong: another boxed type throws
					// InvalidCastException and an empty cell throws NullReferenceException before
					// the value is narrowed to int.
					int number = (int)(ulong)NodesDGV.Rows[i].Cells[0].Value;
					NodeList.Add(number, GetNodeStruct(i, NodesDGV.Rows[i]));
				}
		}

		protected BarStruct GetBarStruct(int i, DataGridViewRow Row)
		{
			// Columns 0 and 1 give the end nodes, 4 the material, 5 the loads, 6 the XY node and 3
			// the cross area; column 2 is the key used by SetBarsDictionary.
			return new BarStruct(
				(int)(ulong)Row.Cells[0].Value,
				(int)(ulong)Row.Cells[1].Value,
				(int)(ulong)Row.Cells[4].Value,
				(int)(ulong)Row.Cells[5].Value,
				(int)(ulong)Row.Cells[6].Value,
				(int)(ulong)Row.Cells[3].Value);
		}
		protected void SetBarsDictionary(DataGridView BarsDGV)
		{
			for (int i = 0; i < BarsDGV.RowCount; i++)
				if (!BarsDGV.Rows[i].IsNewRow)
					BarList.Add((int)(ulong)BarsDGV.Rows[i].Cells[2].Value, GetBarStruct(i, BarsDGV.Rows[i]));
		}

		protected CrossAreaStruct GetCAStruct(int i, DataGridViewRow Row)
		{
			// Column 7 supplies A and columns 1 to 6 supply Iy through Zm in order; column 0 is
			// the key.
			return new CrossAreaStruct(
				(int)(ulong)Row.Cells[7].Value,
				(int)(ulong)Row.Cells[1].Value,
				(int)(ulong)Row.Cells[2].Value,
				(int)(ulong)Row.Cells[3].Value,
				(int)(ulong)Row.Cells[4].Value,
				(int)(ulong)Row.Cells[5].Value,
				(int)(ulong)Row.Cells[6].Value);
		}
		protected void SetCrossAreasDictionary(DataGridView CrossAreasDGV)
		{
			for (int i = 0; i < CrossAreasDGV.RowCount; i++)
				if (!CrossAreasDGV.Rows[i].IsNewRow)
					CrossAreaList.Add((int)(ulong)CrossAreasDGV.Rows[i].Cells[0].Value, GetCAStruct(i, CrossAreasDGV.Rows[i]));
		}

		protected MaterialStruct GetMStruct(int i, DataGridViewRow Row)
		{
			// Columns 1 to 3 give E, aT and G; column 0 is the key.
			return new MaterialStruct(
				(int)(ulong)Row.Cells[1].Value,
				(int)(ulong)Row.Cells[2].Value,
				(int)(ulong)Row.Cells[3].Value);
		}
		protected void SetMaterialsDictionary(DataGridView MaterialsDGV)
		{
			for (int i = 0; i < MaterialsDGV.RowCount; i++)
				if (!MaterialsDGV.Rows[i].IsNewRow)
					MaterialList.Add((int)(ulong)MaterialsDGV.Rows[i].Cells[0].Value, GetMStruct(i, MaterialsDGV.Rows[i]));
		}


		protected LoadsStruct GetLStruct(int i, DataGridViewRow Row)
		{
			// Columns 0 and 1 become the force and moment vectors, 2 gives T0 and 4 and 5 give Ty
			// and Tz; column 3 is the key used by SetLoadsDictionary.
			return new LoadsStruct(
				new Vector3i(Row.Cells[0].Value),
				new Vector3i(Row.Cells[1].Value),
				(int)(ulong)Row.Cells[2].Value,
				(int)(ulong)Row.Cells[4].Value,
				(int)(ulong)Row.Cells[5].Value);
		}
		protected void SetLoadsDictionary(DataGridView LoadsDGV)
		{
			for (int i = 0; i < LoadsDGV.RowCount; i++)
				if (!LoadsDGV.Rows[i].IsNewRow)
					LoadList.Add((int)(ulong)LoadsDGV.Rows[i].Cells[3].Value, GetLStruct(i, LoadsDGV.Rows[i]));
		}
		protected void SetFuncsDictionary(InputDataForm IDF)
		{
			// A null container is turned into FormatException, which leaves FuncsList null and
			// stops SetDictionaries before any grid is read.
			DelegateContainer DC = IDF.CompileAndGetDelegateContainer(IDF.FuncDGV);
			if (DC != null)
				FuncsList = DC.GetFunctions();
			else
				throw new FormatException();
		}
		/// <summary>
		/// Immutable node record whose six vectors are never null after construction.
		/// </summary>
		public struct NodeStruct
		{
			public readonly double X, Y, Z;
			public readonly Vector3d KinematicConstrainsF1, KinematicConstrainsF2,
			KinematicConstrainsM1, KinematicConstrainsM2;

			public readonly Vector3d Force;
			public readonly Vector3d Moment;
			public readonly bool blockTransitions, blockRotate;
			public NodeStruct(double aX, double aY, double aZ,
							  Vector3d KCF1, Vector3d KCF2,
							  Vector3d KCM1, Vector3d KCM2,
							  Vector3d F, Vector3d M, bool ablockTransitions,
							  bool ablockRotate)
			{
				// The corrections run on the parameter copies because the readonly fields can only
				// be set once, below.
				CorrectV3d(ref KCF1);
				CorrectV3d(ref KCF2);
				CorrectV3d(ref KCM1);
				CorrectV3d(ref KCM2);
				CorrectV3d(ref F);
				CorrectV3d(ref M);




				X = aX;
				Y = aY;
				Z = aZ;
				KinematicConstrainsF1 = KCF1;
				KinematicConstrainsF2 = KCF2;
				KinematicConstrainsM1 = KCM1;
				KinematicConstrainsM2 = KCM2;
				blockTransitions = ablockTransitions;
				blockRotate = ablockRotate;
				Force = F;
				Moment = M;

			}

		}

		/// <summary>
		/// Immutable bar record of six numbers taken from the bar grid.
		/// </summary>
		public struct BarStruct
		{
			public readonly int BeginNode;
			public readonly int EndNode;
			public readonly int MaterialNumber;
			public readonly int LoadsNumber;
			public readonly int XYNodeNumber;
			public readonly int CrossAreaNumber;


			public BarStruct(int aBeginNode, int aEndNode, int aMaterialNumber, int aLoadsNumber, int aXYNodeNumber, int aCrossAreaNumber)
			{
				BeginNode = aBeginNode;
				EndNode = aEndNode;
				MaterialNumber = aMaterialNumber;
				LoadsNumber = aLoadsNumber;
				XYNodeNumber = aXYNodeNumber;
				CrossAreaNumber = aCrossAreaNumber;
				// Only negative values throw ArgumentException and zero passes; in an unchecked
				// context a cell value above int.MaxValue narrows to a negative int and is
				// rejected here.
				if (BeginNode < 0)
					throw new ArgumentException("Number of BeginNode > 0 required", "aBeginNode");
				if (EndNode < 0)
					throw new ArgumentException("Number of EndNode > 0 required", "aEndNod");
				if (MaterialNumber < 0)
					throw new ArgumentException("Number of MaterialNumber > 0 required", "aMaterialNumber");
				if (LoadsNumber < 0)
					throw new ArgumentException("Number of Yp > 0 required", "aLoadsNumber");
				if (XYNodeNumber < 0)
					throw new ArgumentException("Number of XYNodeNumber > 0 required", "aXYNodeNumber");
				if (CrossAreaNumber < 0)
					throw new ArgumentException("Number of CrossAreaNumber > 0 required", "aCrossAreaNumber");
			}


		}

		public struct CrossAreaStruct
		{
			public readonly int A;
			public readonly int Iy;
			public readonly int Iz;
			public readonly int Yp;
			public readonly int Ym;
			public readonly int Zp;
			public readonly int Zm;


			/// <summary>
			/// Each of the seven values is checked after assignment, and any negative one throws
			/// ArgumentException while zero is accepted.
			/// </summary>
			public CrossAreaStruct(int aA, int aIy, int aIz, int aYp, int aYm, int aZp, int aZm)
			{
				A = aA;
				Iy = aIy;
				Iz = aIz;
				Yp = aYp;
				Ym = aYm;
				Zp = aZp;
				Zm = aZm;
				if (A < 0)
					throw new ArgumentException("Number of cross area > 0 required", "aA");
				if (Iy < 0)
					throw new ArgumentException("Number of Iy > 0 required", "aIy");
				if (Iz < 0)
					throw new ArgumentException("Number of Iz > 0 required", "aIz");
				if (Yp < 0)
					throw new ArgumentException("Number of Yp > 0 required", "aYp");
				if (Ym < 0)
					throw new ArgumentException("Number of Ym > 0 required", "aYm");
				if (Zp < 0)
					throw new ArgumentException("Number of Zp > 0 required", "aZp");
				if (Zm < 0)
					throw new ArgumentException("Number of Zm > 0 required", "aZm");
			}



		}

		public struct MaterialStruct
		{
			public readonly int E;
			public readonly int aT;
			public readonly int G;





			/// <summary>
			/// Any negative E, aT or G throws ArgumentException, and zero is accepted.
			/// </summary>
			public MaterialStruct(int aE, int aaT, int aG)
			{
				E = aE;
				aT = aaT;
				G = aG;

				if (E < 0)
					throw new ArgumentException("E  > 0 required", "aE");
				if (aT < 0)
					throw new ArgumentException("aT > 0 required", "aaT");
				if (G < 0)
					throw new ArgumentException("G  > 0 required", "aG");
			}


		}

		public struct LoadsStruct
		{
			public readonly Vector3i LoadF;
			public readonly Vector3i LoadM;
			public readonly int T0;
			public readonly int Ty;
			public readonly int Tz;




			/// <summary>
			/// No range checks are made here, so negative T0, Ty or Tz values are stored as given.
			/// </summary>
			public LoadsStruct(Vector3i aLoadF, Vector3i aLoadM, int aT0, int aTy, int aTz)
			{
				LoadF = aLoadF;
				LoadM = aLoadM;
				T0 = aT0;
				Ty = aTy;
				Tz = aTz;

			}
		}
	}
	/// <summary>
	/// Pairs a compiled function with its MinPointCount value.
	/// </summary>
	public struct FuncsStruct
	{
		public readonly CalclulatorFunction Proc;

		public readonly int MinPointCount;

		public FuncsStruct(CalclulatorFunction aProc, int aMinPointCount)
		{
			// A null delegate throws ArgumentNullException and a negative count throws
			// ArgumentException; a count of zero is accepted.
			if (aProc == null) throw new ArgumentNullException("aProc");
			if (aMinPointCount < 0) throw new ArgumentException("MinPointCount > 0 required", "aMinPointCount");
			MinPointCount = aMinPointCount;
			Proc = aProc;

		}
	}
}
