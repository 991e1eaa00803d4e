using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace Direct3DDemo
{
	public class PlaceholderClass{
		public PlaceholderClass(){}
	}

	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class D3DForm : System.Windows.Forms.Form
	{
		private PresentParameters PresentParams = new PresentParameters();
		private Device device = null;
		private System.ComponentModel.IContainer components = null;
		private Microsoft.DirectX.Vector3 RotationAxis				 =	new Vector3(1.0f, 0.0f, 0.0f);
		private float CameraDistance                         = 1.0f;
		private Vector3 CameraPosition = new Vector3(0.0f, 0.0f, 0.0f);
		private Vector3 CameraTarget = new Vector3(0.0f, 0.0f, 1.0f);
		private Vector3 UpAxis = new Vector3(0.0f, 1.0f, 0.0f);
		private Matrix WorldRotation = new Matrix();

		public D3DForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Close is called from the constructor, so the return keeps later constructor code
			// from running on a form with no device.
			if (!InitializeDirect3D())
			{
				//Не удалось инициализировать Direct3D поэтому прекращаем работу программы
				MessageBox.Show("Инициализация Direct 3D не удалась",
					"Ошибка инициализации Direct 3D",
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				Close();
				return;
			}
		}

		public void Render() 
		{
			// Depth is cleared to 1.0, the far end of the depth range, so any drawn pixel passes
			// the depth test. The target is cleared to color 0.
			device.Clear(ClearFlags.ZBuffer | ClearFlags.Target, 0, 1.0f, 0 );

			// Lights and transforms are set before BeginScene so they apply to every draw call in
			// this frame.
			SetLights();
			CalcMatrix();



			device.BeginScene();		//Начало построения сцены

			device.VertexFormat = CustomVertex.PositionNormalColored.Format;
			DrawConstruction(); //Draw our vertexes and all that stuff

			device.EndScene();			//Конец построения сцены

			device.Present();
		}

		private void D3DForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Render();
		}

		//Calc matrix
		public void CalcMatrix()
			/*
			 * Настройка матриц преобразования сцены
			 */ 
		{
			Matrix matWorld, matView, matProjection;

			matWorld = WorldRotation;

			//Матрица камеры
			matView = Matrix.LookAtLH(CameraPosition, //Позиция камеры
				CameraTarget, //Точка на которую напраивена камера
				UpAxis); //Верх камеры

			//Матрица трансформации (сжатия и масштабирования 3D в 2D)
			matProjection = Matrix.PerspectiveFovLH((float)Math.PI / 4.0f, //Угловой размер поля видимости
				1.0f,		//соотношение сторон
				0.1f,
					//Ближнаяя и дальняяя плоскости отсечения (все что не попадает в этот диапазон не отображается)
				100f);					

			// These transforms apply to all later draw calls until they are set again.
			device.Transform.World = matWorld;
			device.Transform.View = matView;
			device.Transform.Projection = matProjection;
		}

		public void SetLights() 
		{
			// Only indices 0 and 1 are set, so just the switch branches for 0 and 1 run.
			for(int i=0; i<2;i++){
			device.Lights[i].Type = LightType.Point;
			// 255*65536 + 255*256 + 255 sets the red, green and blue bytes to 255 each.
			device.Lights[i].Diffuse = Color.FromArgb(255*256*256+255*256+255);
			device.Lights[i].Direction = CameraTarget - CameraPosition;
			switch (i)
			{
				case 0:
					// Light 0 sits at the camera and light 1 is offset from it by (1,1,1), so both
					// follow the camera when it moves.
					device.Lights[i].Position = CameraPosition;
					break;
				case 1:
					device.Lights[i].Position = CameraPosition+new Vector3(1f,1f,1f);
					break;
					
				case 2:
					device.Lights[i].Position = new Vector3(1.5f, 0f, 0f);
					break;
				case 3:
					device.Lights[i].Position = new Vector3(0f, 1.5f, 0f);
					break;
				case 4:
					device.Lights[i].Position = new Vector3(0f, -1.5f, 0f);
					break;
				case 5:
					device.Lights[i].Position = new Vector3(0f, 0f, -1.5f);
					break;
				case 6:
					device.Lights[i].Position = new Vector3(0f, 0f, 1.5f);
					break;
			}
			device.Lights[i].Range = 100.0f;
			// Commit pushes the changed light values to the device before the light is enabled.
			device.Lights[i].Commit();
			device.Lights[i].Enabled = true;
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
				if (device != null)
					device.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// D3DForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "D3DForm";
			this.Text = "D3DForm";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.D3DForm_Paint);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.D3DForm_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
		private void D3DForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.Shift)
			{
				switch (e.KeyCode){
					case Keys.Up:
						// Target and position move in opposite directions. Each press changes the
						// gap between them by 1 along z, or by 0.5 along x for Left and Right. Up
						// stops while the gap along z is 1, before the camera reaches its target.
						if (CameraTarget.Z-CameraPosition.Z<=1f) return;
						CameraTarget-=new Vector3(0f,0f,0.5f);
						CameraPosition+=new Vector3(0f,0f,0.5f);
						break;
					case Keys.Down:
						CameraTarget+=new Vector3(0f,0f,0.5f);
						CameraPosition-=new Vector3(0f,0f,0.5f);
						break;
					case Keys.Left:
						CameraTarget-=new Vector3(.25f,0f,0f);
						CameraPosition+=new Vector3(.25f,0f,0f);
						break;
					case Keys.Right:
						CameraTarget+=new Vector3(.25f,0f,0f);
						CameraPosition-=new Vector3(.25f,0f,0f);
						break;
					default:
						return;
				}
				// This is the Euclidean distance between target and camera. For example, position
				// (0,0,0) and target (0,0,1) give 1.
				CameraDistance = (float)Math.Pow(Math.Pow(CameraTarget.X-CameraPosition.X, 2) + Math.Pow(CameraTarget.Y-CameraPosition.Y, 2) + Math.Pow(CameraTarget.Z-CameraPosition.Z, 2), 1/2f);
			}
			else
			{
				switch (e.KeyCode)
				{
					case Keys.Up:
						Matrix tempRX = new Matrix();
						// 0.17453294 radians is 10 degrees.
						tempRX.RotateX(0.17453294f); //Ненавижу градусы
						// Each press is composed onto the accumulated WorldRotation, so rotations
						// add up rather than replace each other.
						WorldRotation.Multiply(tempRX);
						break;
					case Keys.Down:
						Matrix tempRXminus = new Matrix();
						tempRXminus.RotateX(-0.17453294f);
						WorldRotation.Multiply(tempRXminus);
						break;
					case Keys.Left:
						Matrix tempRY = new Matrix();
						tempRY.RotateY(0.17453294f);
						WorldRotation.Multiply(tempRY);
						break;
					case Keys.Right:
						Matrix tempRYminus = new Matrix();
						tempRYminus.RotateY(-0.17453294f);
						WorldRotation.Multiply(tempRYminus);
						break;
					default:
						return;
				}
			}
			// A key press does not invalidate the form, so the scene is redrawn here directly.
			this.Render();
		}

		public bool InitializeDirect3D()
		{

			try
			{
				PresentParams.Windowed                  = true; // Оконный режим
				PresentParams.SwapEffect				= SwapEffect.Discard; //Отбрасывание "лишних" кадров
				PresentParams.EnableAutoDepthStencil	= true; //Включаем буфер глубины
				PresentParams.AutoDepthStencilFormat	= DepthFormat.D16; //Формат буфера глубины
				
				// The depth buffer set up here is what lets Render clear ZBuffer and lets
				// ZBufferEnable work.
				device = new Device(0, //Номер адаптера
									DeviceType.Hardware, //Аппаратное устройство
									this, //Связанная форма
									CreateFlags.SoftwareVertexProcessing, //Где станет работать. Vertex processing - 
									PresentParams); //и параметры показа

		//при события создания или возобновления рабочего окна
				device.DeviceCreated += new System.EventHandler(this.device_DeviceCreated);
				device.DeviceReset += new System.EventHandler(this.device_DeviceReset);
				// The device already exists when these handlers are attached, so each one is
				// called by hand once to apply render states and build buffers for this first
				// device.
				this.device_DeviceCreated(device,null);
				this.device_DeviceReset(device,null);
			}
			catch (DirectXException)
			{
				return false;
			}
			catch 
			{
				return false;
			}
   
			// A new Matrix starts all zeros, so multiplying key rotations into it would stay zero.
			// RotateAxis overwrites it with a rotation by 0.48*0 = 0 radians, which is the
			// identity.
			WorldRotation.RotateAxis(new Microsoft.DirectX.Vector3(1f,0f,0f), 0.48f*0);
			return true;
		}

		public void OnCreateVertexBuffer(object sender, System.EventArgs e)
		{
			this.InitializeVertexBuffers( (VertexBuffer)sender );
		}

		private void InitializeVertexBuffers(VertexBuffer vertexes)
		{
			// Every Lock needs a matching Unlock before the buffer is drawn.
			CustomVertex.PositionNormalColored[] verts = (CustomVertex.PositionNormalColored[])vertexes.Lock(0, LockFlags.NoDirtyUpdate);
			verts[0].SetPosition(new Vector3(0f,0f,1f));
			verts[1].SetPosition(new Vector3(0f,1f,1f));
			verts[0].SetNormal(new Vector3(0f,0f,-1f));
			verts[1].SetNormal(new Vector3(0f,0f,-1f));
			verts[0].Color=255*256*256+255*256;
			verts[1].Color=255*256*256+255*256;
			verts[2].SetPosition(new Vector3(1f,0f,1f));
			verts[2].SetNormal(new Vector3(0f,0f,-1f));
			verts[2].Color=255*256*256+255*256+255;
			vertexes.Unlock(); // разлочим буфер
		}

		//Метод вызываемый при событии создания устройства(или его сброса)
		//это очень удобное место для отметки моментов, когда можно применить эффекты
		//не проверяя не сбросилось ли устройство
		//в нашей программе мы используем эти методы для того чтобы установить состояния и свойства 3D
		private void device_DeviceCreated(object sender, System.EventArgs e)
		{
			device = (Device)sender; // получаем указатель на то что породило событие
			// Faces whose vertices appear counter-clockwise on screen are not drawn.
			device.RenderState.CullMode = Cull.CounterClockwise; //Не прорисовывать поверхности
			// которые повернуты от нас
			device.RenderState.ZBufferEnable = true; //Использовать Z-буффер для работы
			device.RenderState.Lighting	= true;


		}
		private void device_DeviceReset(object sender, System.EventArgs e)
		{
			device = (Device)sender;
			// Vertex buffers are rebuilt on every device reset.
			this.CreateVertexBuffers();
		}


		private void DrawConstruction(){
			int i=0;
			while (i<StripVertexes.Length) {
				this.device.SetStreamSource(0, StripVertexes[i], 0);
				// A triangle strip or fan of n vertices holds n-2 triangles. For example, 3
				// vertices make 1 triangle.
				this.device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, this.StripVertexesCount[i]-2);
				i++;
			}
			i=0;
			while (i<FanVertexes.Length) {
				this.device.SetStreamSource(0, FanVertexes[i], 0);
				this.device.DrawPrimitives(PrimitiveType.TriangleFan, 0, this.FanVertexesCount[i]-2);
				i++;
			}

		}
		private VertexBuffer[] StripVertexes, FanVertexes;
		private int[] StripVertexesCount, FanVertexesCount;

		private void CreateVertexBuffers()
		{
			// The strip arrays are sized for one buffer of three vertices, one triangle; no fan is
			// built, so the fan arrays are empty. The draw loops walk these arrays by their Length.
			this.StripVertexes = new VertexBuffer[1];
			this.FanVertexes = new VertexBuffer[0];
			this.StripVertexesCount = new int[1];
			this.FanVertexesCount = new int[0];
			for (int i=0;i<1;i++)
			{
				//Задаем строку V0 V1
				StripVertexes[i] = new VertexBuffer(typeof(CustomVertex.PositionNormalColored), 3, device, Usage.WriteOnly, CustomVertex.PositionNormalColored.Format, Pool.Managed); // Создаем буфер
				StripVertexesCount[i] = 3;
				StripVertexes[i].Created += new System.EventHandler(this.OnCreateVertexBuffer); // Назначаем метод обработки (только при создании/сбросе объекта)
				this.OnCreateVertexBuffer( StripVertexes[i], null ); // Вызываем ручками один раз
			}

		}
	}
}
