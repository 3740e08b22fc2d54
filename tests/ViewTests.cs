using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace OpenGL2DSample.Tests {

    // Each test shows Form1 as Main creates it, under Xvfb, and reads the drawn view back from the screen.
    public class ViewTests {

        /// <summary>
        /// The colour of the bars beside the scene and of any part the scene leaves bare.
        /// </summary>
        static readonly Color ClearColour = Color.FromArgb(0, 0, 77);

        static Form1 Show(int width, int height) {
            Form1 form = new Form1();
            form.Show();
            form.ClientSize = new Size(width, height);
            return form;
        }

        // Lets the form run (its timer redraws the view) and returns what the screen shows of the view.
        static Bitmap Shot(Form1 form) {
            // No message loop runs in a test, so DoEvents pumps messages for two seconds to let
            // paints and timer ticks reach the view.
            for (DateTime end = DateTime.Now.AddSeconds(2); DateTime.Now < end; Thread.Sleep(10)) {
                Application.DoEvents();
            }
            Control view = form.Controls[0];
            Bitmap shot = new Bitmap(view.Width, view.Height);
            using (Graphics g = Graphics.FromImage(shot)) {
                // This reads what the display shows rather than asking the control to draw itself,
                // so the GL output swapped to the window is what gets compared.
                g.CopyFromScreen(view.PointToScreen(Point.Empty), Point.Empty, view.Size);
            }
            return shot;
        }

        static void Near(Color expected, Color actual) {
            // Each channel may be off by up to 11, which leaves room for rounding in blending and
            // texture filtering.
            Assert.True(Math.Abs(expected.R - actual.R) < 12 && Math.Abs(expected.G - actual.G) < 12
                        && Math.Abs(expected.B - actual.B) < 12, "expected " + expected + ", drawn " + actual);
        }

        [Fact]
        public void StartsAndDrawsTheSceneAgainOnEachTick() {
            // started in a folder whose google.png is red, so that a swap of red and blue shows
            Directory.CreateDirectory("red");
            // Copied so that the form still finds this image after the working folder changes
            // below.
            File.Copy("lena512.bmp", "red/lena512.bmp", true);
            Bitmap red = new Bitmap(256, 256);
            Graphics.FromImage(red).Clear(Color.Red);
            red.Save("red/google.png");
            // The folder must change before the form is created, because the form loads its images
            // relative to this folder.
            Environment.CurrentDirectory = "red";
            using (Form1 form = Show(1200, 768)) {
                // 1200x768 is wider than 4:3: the scene is drawn 1:1, centred, with a bar 88 pixels wide each side.
                Bitmap shot = Shot(form);
                // This goes back to the parent folder so that later tests resolve files from it
                // again.
                Environment.CurrentDirectory = "..";
                // This maps scene coordinates, with the origin at the view's centre and y pointing
                // up, to bitmap pixels; at(-296, 296) is pixel (304, 88).
                Func<int, int, Color> at = (x, y) => shot.GetPixel(600 + x, 384 - y);
                Assert.Equal("Form1", form.Text);
                Assert.Equal(form.ClientSize, form.Controls[0].Size);
                Near(ClearColour, shot.GetPixel(40, 40));
                Near(Color.White, at(-450, 300));
                Near(Color.White, at(-296, -296));
                Near(Color.Red, at(-296, 296));
                Near(Color.Lime, at(296, 296));
                Near(Color.Blue, at(296, -296));
                Near(Color.Red, at(100, 100));
                Color below = at(-175, -255);
                // This is grey 128 at alpha 100/255 laid over the colour ten pixels lower: black
                // gives 50 and white gives 205.
                Func<int, int> over = c => (int)((128 * 100 + c * 155) / 255.0);
                Near(Color.FromArgb(over(below.R), over(below.G), over(below.B)), at(-175, -245));
                // google's red at the bottom-left corner, modulated by lena's grey as GL does for drawn pixels
                Near(Color.FromArgb(128, 0, 0), shot.GetPixel(40, 760));

                // painted over, the scene comes back only through the timer's redraws
                using (Graphics g = form.Controls[0].CreateGraphics()) {
                    g.Clear(Color.Black);
                }
                // Pixel (150, 84) lies inside the scene, so white here means the scene was drawn
                // again after the black clear.
                Near(Color.White, Shot(form).GetPixel(150, 84));
            }
        }

        [Fact]
        public void FitsTheSceneToTallAndWideWindows() {
            using (Form1 form = Show(512, 600)) {
                // taller than 4:3: the scene is 512x384, with bars of 108 pixels above and below
                Bitmap shot = Shot(form);
                // The bar is (600 - 384) / 2 = 108 pixels high, so row 100 falls in it and row 112
                // falls in the scene.
                Near(ClearColour, shot.GetPixel(300, 100));
                Near(Color.White, shot.GetPixel(300, 112));
                Near(Color.White, shot.GetPixel(508, 300));
                Near(ClearColour, shot.GetPixel(300, 496));

                // resized wider than 4:3: the scene is 400x300, with bars of 100 pixels left and right
                form.ClientSize = new Size(600, 300);
                shot = Shot(form);
                // The bar is (600 - 400) / 2 = 100 pixels wide, so columns 96 and 504 fall in the
                // bars and 104 and 496 fall in the scene.
                Near(ClearColour, shot.GetPixel(96, 20));
                Near(Color.White, shot.GetPixel(104, 20));
                Near(Color.White, shot.GetPixel(496, 20));
                Near(ClearColour, shot.GetPixel(504, 20));
            }
        }
    }
}
