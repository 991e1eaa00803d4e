using System;
using System.Reflection;
using System.Windows.Forms;
using Direct3DDemo;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Xunit;

namespace Tests
{
    public class Direct3DDemoTests
    {
        class KeyedForm : D3DForm
        {
            public void Press(Keys keys)
            {
                OnKeyDown(new KeyEventArgs(keys));
            }

            public Device Device
            {
                get { return (Device)typeof(D3DForm).GetField("device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
            }
        }

        [Fact]
        public void LeftTurnsTheWorldAndShiftDownMovesTheCamera()
        {
            using (var form = new KeyedForm())
            {
                form.Press(Keys.Left);
                Matrix world = form.Device.Transform.World;
                float c = (float)Math.Cos(Math.PI / 18), s = (float)Math.Sin(Math.PI / 18);
                Assert.Equal(new[] { c, 0, -s, 0, 1, 0, s, 0, c }, new[] { world.M11, world.M12, world.M13, world.M21, world.M22, world.M23, world.M31, world.M32, world.M33 }, new Close());

                form.Press(Keys.Shift | Keys.Down);
                Light light = form.Device.Lights[0];
                Assert.Equal(-0.5f, light.Position.Z);
                Assert.Equal(1.5f, light.Position.Z + light.Direction.Z);
            }
        }

        [Fact]
        public void PaintingDrawsAndShiftUpKeepsTheCameraOffItsTarget()
        {
            using (var form = new KeyedForm())
            {
                form.Render();
                Assert.NotNull(form.Device.Streams[0]);
                Matrix p = form.Device.Transform.Projection;
                Assert.True((1 * p.M33 + p.M43) / 1 < (50 * p.M33 + p.M43) / 50);

                form.Press(Keys.Shift | Keys.Up);
                Matrix view = form.Device.Transform.View;
                Assert.False(float.IsNaN(view.M11 + view.M22 + view.M33 + view.M43));
            }
        }

        class Close : System.Collections.Generic.IEqualityComparer<float>
        {
            public bool Equals(float a, float b) { return Math.Abs(a - b) < 1e-6; }
            public int GetHashCode(float a) { return 0; }
        }
    }
}
