// Stand-in for part of Managed DirectX (namespace Microsoft.DirectX.Direct3D), with only the members
// that 003_Direct3DDemo uses. The device is a plain stand-in: it keeps what it is given (transforms,
// lights, render states, streams) and draws nothing; it refuses a draw with no vertex buffer bound or no
// primitives.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
	public enum SwapEffect { Discard }
	public enum DepthFormat { D16 }
	public enum DeviceType { Hardware }
	public enum CreateFlags { SoftwareVertexProcessing }
	[Flags] public enum ClearFlags { Target = 1, ZBuffer = 2 }
	public enum LightType { Point }
	public enum Cull { CounterClockwise }
	[Flags] public enum LockFlags { Discard = 1, NoDirtyUpdate = 2 }
	public enum Usage { WriteOnly }
	public enum Pool { Managed }
	public enum PrimitiveType { TriangleStrip, TriangleFan }
	[Flags] public enum VertexFormats { Position = 1, Normal = 2, Diffuse = 4 }

	public class InvalidCallException : DirectXException
	{
	}

	public class PresentParameters
	{
		public bool Windowed;
		public SwapEffect SwapEffect;
		public bool EnableAutoDepthStencil;
		public DepthFormat AutoDepthStencilFormat;
	}

	public class Transforms
	{
		public Matrix World, View, Projection;
	}

	public class RenderStates
	{
		public Cull CullMode;
		public bool ZBufferEnable;
		public bool Lighting;
	}

	public class Light
	{
		public LightType Type;
		public Color Diffuse;
		public Vector3 Direction;
		public Vector3 Position;
		public float Range;
		public bool Enabled;

		public void Commit()
		{
		}
	}

	public class Lights
	{
		private readonly Dictionary<int, Light> lights = new Dictionary<int, Light>();

		public Light this[int index]
		{
			get
			{
				if (!lights.ContainsKey(index)) lights[index] = new Light();
				return lights[index];
			}
		}
	}

	public class Device : IDisposable
	{
		public readonly Transforms Transform = new Transforms();
		public readonly RenderStates RenderState = new RenderStates();
		public readonly Lights Lights = new Lights();
		public readonly Dictionary<int, VertexBuffer> Streams = new Dictionary<int, VertexBuffer>();
		public VertexFormats VertexFormat;

		public event EventHandler DeviceCreated;
		public event EventHandler DeviceReset;

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, PresentParameters presentationParameters)
		{
		}

		public void Clear(ClearFlags flags, int color, float zdepth, int stencil)
		{
		}

		public void BeginScene()
		{
		}

		public void EndScene()
		{
		}

		public void Present()
		{
		}

		public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
		{
			Streams[streamNumber] = streamData;
		}

		/// <summary>
		/// Draws nothing, but refuses, as Direct3D does, a draw with no vertex buffer bound or with
		/// fewer than one primitive.
		/// </summary>
		public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
		{
			if (!Streams.ContainsKey(0) || Streams[0] == null || primitiveCount < 1)
				throw new InvalidCallException();
		}

		public void Dispose()
		{
		}
	}

	public class VertexBuffer
	{
		private readonly Array vertices;

		public event EventHandler Created;

		public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
		{
			vertices = Array.CreateInstance(typeVertexType, numVerts);
		}

		public Array Lock(int offsetToLock, LockFlags flags)
		{
			return vertices;
		}

		public void Unlock()
		{
		}
	}

	public class CustomVertex
	{
		public struct PositionNormalColored
		{
			public const VertexFormats Format = VertexFormats.Position | VertexFormats.Normal | VertexFormats.Diffuse;
			public float X, Y, Z, Nx, Ny, Nz;
			public int Color;

			public void SetPosition(Vector3 value)
			{
				X = value.X;
				Y = value.Y;
				Z = value.Z;
			}

			public void SetNormal(Vector3 value)
			{
				Nx = value.X;
				Ny = value.Y;
				Nz = value.Z;
			}
		}
	}
}
