/*
 * A Windows Forms window fills itself with an OpenGL control and invalidates it on every timer
 * tick. The control hands context setup to MyGL.Init and each repaint to MyGL.Draw. Init turns on
 * alpha blending and loads two images into textures; one of them is uploaded from a bitmap whose
 * pixels stay locked, and bmpData keeps that buffer. Draw maps a fixed 1024x768 scene into a
 * centred viewport. It paints a background, a colour-gradient quad, two textured quads and the raw
 * locked pixels. Init must run before Draw, because Draw uses both textures and bmpData.
 */
using System;
using System.Windows.Forms;
using CsGL.OpenGL;
using System.Drawing;

using System.Drawing.Imaging;

namespace OpenGL2DSample {

    public class Form1 : Form {

        private MyGLView view;
        private MyGL gl;

        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components = null;

        public Form1() {
            // The timer is already enabled after this call, but its ticks come through the message
            // loop, which cannot run before this constructor returns, so view is set by the first
            // tick.
            InitializeComponent();

            
            view = new MyGLView();
            gl = view.gl;

            view.Dock = DockStyle.Fill;
            this.Controls.Add(view);
        }

        private void timer1_Tick(object sender, EventArgs e) {

          // Invalidate only marks the control for repaint; the drawing itself runs later, on the
          // control's paint path.
          view.Invalidate();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(711, 389);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);

        }

    }

    public class MyGLView : OpenGLControl {

        /// <summary>
        /// Public so that Form1 can reach the renderer through the view.
        /// </summary>
        public MyGL gl;


        public MyGLView() {
            gl = new MyGL(this);
        }

        protected override void InitGLContext() {
            // Runs with a GL context available, which the texture creation and uploads in Init
            // need.
            gl.Init();
        }

        public override void glDraw() {
            gl.Draw();
        }

        protected override void OnSizeChanged(EventArgs e) {
            base.OnSizeChanged(e);
        }

    }




    public class MyGL
      : GL
    {
        /// <summary>
        /// Logical scene size; Draw builds its orthographic projection and its letterboxing ratio
        /// from it, not from the window size.
        /// </summary>
        public Size renderSize = new Size(1024, 768);

        MyGLView view = null;

        OpenGLTexture2D googleTexture = null;
        OpenGLTexture2D lenaTexture = null;
        /// <summary>
        /// Never unlocked, so Scan0 stays valid for the glDrawPixels call in every frame.
        /// </summary>
        private System.Drawing.Imaging.BitmapData bmpData = null;
        private System.Drawing.Bitmap googleBmp = null;



        public MyGL(MyGLView view) {
            this.view = view;
        }

        public void Init() {
            OpenGL.glBlendFunc(OpenGL.GL_SRC_ALPHA, OpenGL.GL_ONE_MINUS_SRC_ALPHA);
            OpenGL.glEnable(OpenGL.GL_BLEND);

            googleBmp = new Bitmap("google.png");
            googleTexture = new OpenGLTexture2D(googleBmp);
            // Rotate180FlipX turns the rows upside down, so the first row in memory is the bottom
            // of the image, which is the row order OpenGL reads.
            googleBmp.RotateFlip(RotateFlipType.Rotate180FlipX);
            // In memory, Format32bppArgb stores bytes in B, G, R, A order, which matches the
            // GL_BGRA and GL_UNSIGNED_BYTE used below.
            bmpData = googleBmp.LockBits(new Rectangle(0, 0, googleBmp.Width, googleBmp.Height),
                                        ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // Binding first makes the mipmap upload replace the image data of googleTexture with
            // the flipped rows.
            googleTexture.Bind();
            GL.gluBuild2DMipmaps(OpenGL.GL_TEXTURE_2D, 4, googleBmp.Width, googleBmp.Height, OpenGL.GL_BGRA, OpenGL.GL_UNSIGNED_BYTE, bmpData.Scan0);


            lenaTexture = new OpenGLTexture2D("lena512.bmp");

        }

        public void Draw() {
            int renderWidth = renderSize.Width;
            int renderHeight = renderSize.Height;

            OpenGL.glMatrixMode(OpenGL.GL_PROJECTION);
            OpenGL.glLoadIdentity();

            double ratio = (double)renderWidth / renderHeight;
            // With 1024x768 this gives x from -512 to 512 and y from -384 to 384, one unit per
            // scene pixel.
            OpenGL.glOrtho(-renderWidth / 2, renderWidth / 2, -renderHeight / 2, renderHeight / 2, 0.1, 100);

            double centerx = 0.0f;
            double centery = 0.0f;
            double centerz = 0.0f;

            double eyex = 0.0f;
            double eyey = 0.0f;
            double eyez = 10.0f;
            GLU.gluLookAt(eyex, eyey, eyez, centerx, centery, centerz, centerx, centery + 1.0f, centerz);

            Size viewSize = view.Size;
            double aspectRatio = (double)viewSize.Width / viewSize.Height;
            // Example for a 711x389 client area: 1.828 is not less than 1.333, so the else branch
            // runs, with a width of (int)(389*1.333)=518 and x=(711-518)/2=96, leaving bars at
            // both sides.
            if (ratio > aspectRatio)
            {
                int viewportHeight = (int)(viewSize.Width / ratio);
                int viewportY = (viewSize.Height - viewportHeight) / 2;
                OpenGL.glViewport(0, viewportY, viewSize.Width, viewportHeight);
            }
            else
            {
                int viewportWidth = (int)(viewSize.Height * ratio);
                int viewportX = (viewSize.Width - viewportWidth) / 2;
                OpenGL.glViewport(viewportX, 0, viewportWidth, viewSize.Height);
            }

            OpenGL.glMatrixMode(OpenGL.GL_MODELVIEW);
            OpenGL.glLoadIdentity();
            OpenGL.glTranslatef(0, 0, 0);

            OpenGL.glClearColor(0f, 0, 0.3f, 1);

            OpenGL.glClear(OpenGL.GL_COLOR_BUFFER_BIT | OpenGL.GL_DEPTH_BUFFER_BIT);

            // Texturing is off, so this quad fills the whole 1024x768 scene area in plain white.
            OpenGL.glDisable(OpenGL.GL_TEXTURE_2D);
            OpenGL.glBegin(OpenGL.GL_QUADS);


            OpenGL.glColor3ub(255, 255, 255);
            OpenGL.glVertex2f(-512, -384);

            OpenGL.glVertex2f(-512, 384);

            OpenGL.glVertex2f(512, 384);
            OpenGL.glVertex2f(512, -384);

            OpenGL.glEnd();

            OpenGL.glLoadIdentity();
            OpenGL.glTranslatef(0, 0, 0.5f);

            OpenGL.glBegin(OpenGL.GL_QUADS);

            // Each corner gets its own colour, so the quad shows a blend from white to red, green
            // and blue.
            OpenGL.glColor3ub(255, 255, 255);
            OpenGL.glVertex2f(-300f, -300);


            OpenGL.glColor3ub(255, 0, 0);
            OpenGL.glVertex2f(-300f, 300);

            OpenGL.glColor3ub(0, 255, 0);
            OpenGL.glVertex2f(300, 300);


            OpenGL.glColor3ub(0, 0, 255);
            OpenGL.glVertex2f(300, -300);
            OpenGL.glEnd();

            OpenGL.glLoadIdentity();
            OpenGL.glTranslatef(0, 0, 1);

            // A white, fully opaque vertex colour leaves the texture colours as they are.
            OpenGL.glColor4ub(255, 255, 255, 255);
            OpenGL.glEnable(OpenGL.GL_TEXTURE_2D);
            googleTexture.Bind();
            

            OpenGL.glBegin(OpenGL.GL_QUADS);

            OpenGL.glTexCoord2f(0, 0);
            OpenGL.glVertex2f(0, 0);
            OpenGL.glTexCoord2f(0, 1);
            OpenGL.glVertex2f(0, 200);

            OpenGL.glTexCoord2f(1, 1);
            OpenGL.glVertex2f(200, 200);

            OpenGL.glTexCoord2f(1, 0);
            OpenGL.glVertex2f(200, 0);

            OpenGL.glEnd();

            // An alpha of 100 out of 255 makes this image about 39% opaque under the blend
            // function set in Init.
            OpenGL.glColor4ub(255, 255, 255, 100);
            OpenGL.glEnable(OpenGL.GL_TEXTURE_2D);
            lenaTexture.Bind();
            

            OpenGL.glBegin(OpenGL.GL_QUADS);


            OpenGL.glTexCoord2f(0, 0);
            OpenGL.glVertex2f(-250, -250);

            OpenGL.glTexCoord2f(0, 1);
            OpenGL.glVertex2f(-250, -100);

            OpenGL.glTexCoord2f(1, 1);
            OpenGL.glVertex2f(-100, -100);

            OpenGL.glTexCoord2f(1, 0);
            OpenGL.glVertex2f(-100, -250);

            OpenGL.glEnd();

            // Copies the locked bitmap bytes straight to the framebuffer in every frame, without
            // going through any texture.
            GL.glDrawPixels(bmpData.Width, bmpData.Height, OpenGL.GL_BGRA, OpenGL.GL_UNSIGNED_BYTE, bmpData.Scan0);

            OpenGL.glFlush();
        }


    }
}
