// Stand-in for the CsGL library (namespace CsGL.OpenGL), which no registry serves: only the members
// that gs2d.cs calls. It hands on to Mesa's OpenGL (libGL.so.1, libGLU.so.1; Debian's libgl1-mesa-dri
// and libglu1-mesa) through GLX on Mono's X11 windows.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CsGL.OpenGL {

    public class OpenGL {
        const string Lib = "libGL.so.1";

        public const uint GL_SRC_ALPHA = 0x0302, GL_ONE_MINUS_SRC_ALPHA = 0x0303, GL_BLEND = 0x0BE2,
            GL_TEXTURE_2D = 0x0DE1, GL_RGBA = 0x1908, GL_BGRA = 0x80E1, GL_UNSIGNED_BYTE = 0x1401, GL_PROJECTION = 0x1701,
            GL_MODELVIEW = 0x1700, GL_COLOR_BUFFER_BIT = 0x4000, GL_DEPTH_BUFFER_BIT = 0x0100, GL_QUADS = 0x0007;
        internal const uint GL_TEXTURE_MIN_FILTER = 0x2801, GL_TEXTURE_MAG_FILTER = 0x2800;
        internal const int GL_LINEAR = 0x2601;

        [DllImport(Lib)] public static extern void glBlendFunc(uint sfactor, uint dfactor);
        [DllImport(Lib)] public static extern void glEnable(uint cap);
        [DllImport(Lib)] public static extern void glDisable(uint cap);
        [DllImport(Lib)] public static extern void glMatrixMode(uint mode);
        [DllImport(Lib)] public static extern void glLoadIdentity();
        [DllImport(Lib)] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport(Lib)] public static extern void glViewport(int x, int y, int width, int height);
        [DllImport(Lib)] public static extern void glTranslatef(float x, float y, float z);
        [DllImport(Lib)] public static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport(Lib)] public static extern void glClear(uint mask);
        [DllImport(Lib)] public static extern void glBegin(uint mode);
        [DllImport(Lib)] public static extern void glEnd();
        [DllImport(Lib)] public static extern void glColor3ub(byte red, byte green, byte blue);
        [DllImport(Lib)] public static extern void glColor4ub(byte red, byte green, byte blue, byte alpha);
        [DllImport(Lib)] public static extern void glVertex2f(float x, float y);
        [DllImport(Lib)] public static extern void glTexCoord2f(float s, float t);
        [DllImport(Lib)] public static extern void glDrawPixels(int width, int height, uint format, uint type, IntPtr pixels);
        [DllImport(Lib)] public static extern void glFlush();

        [DllImport(Lib)] internal static extern void glGenTextures(int n, out uint texture);
        [DllImport(Lib)] internal static extern void glBindTexture(uint target, uint texture);
        [DllImport(Lib)] internal static extern void glTexParameteri(uint target, uint name, int param);
        [DllImport(Lib)] internal static extern void glTexImage2D(uint target, int level, int internalFormat, int width, int height,
                                                                  int border, uint format, uint type, IntPtr pixels);
    }

    public class GLU : OpenGL {
        const string Lib = "libGLU.so.1";

        [DllImport(Lib)] public static extern void gluLookAt(double eyeX, double eyeY, double eyeZ, double centerX, double centerY,
                                                             double centerZ, double upX, double upY, double upZ);
        [DllImport(Lib)] public static extern int gluBuild2DMipmaps(uint target, int internalFormat, int width, int height,
                                                                    uint format, uint type, IntPtr data);
    }

    public class GL : GLU {
    }

    public class OpenGLTexture2D {
        uint texture;

        public OpenGLTexture2D(string fileName) : this(new Bitmap(fileName)) {
        }

        public OpenGLTexture2D(Bitmap image) {
            using (Bitmap bmp = new Bitmap(image)) {
                bmp.RotateFlip(RotateFlipType.RotateNoneFlipY);
                BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                OpenGL.glGenTextures(1, out texture);
                Bind();
                OpenGL.glTexParameteri(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_LINEAR);
                OpenGL.glTexParameteri(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MAG_FILTER, OpenGL.GL_LINEAR);
                OpenGL.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, (int)OpenGL.GL_RGBA, bmp.Width, bmp.Height, 0,
                                    OpenGL.GL_BGRA, OpenGL.GL_UNSIGNED_BYTE, data.Scan0);
                bmp.UnlockBits(data);
            }
        }

        public void Bind() {
            OpenGL.glBindTexture(OpenGL.GL_TEXTURE_2D, texture);
        }
    }

    public class OpenGLControl : Control {
        const int GLX_RGBA = 4, GLX_DOUBLEBUFFER = 5, GLX_DEPTH_SIZE = 12;

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern int XDefaultScreen(IntPtr display);
        [DllImport("libGL.so.1")] static extern IntPtr glXChooseVisual(IntPtr display, int screen, int[] attributes);
        [DllImport("libGL.so.1")] static extern IntPtr glXCreateContext(IntPtr display, IntPtr visual, IntPtr shareList, bool direct);
        [DllImport("libGL.so.1")] static extern bool glXMakeCurrent(IntPtr display, IntPtr drawable, IntPtr context);
        [DllImport("libGL.so.1")] static extern void glXSwapBuffers(IntPtr display, IntPtr drawable);

        IntPtr display, context;

        public OpenGLControl() {
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        protected virtual void InitGLContext() {
        }

        public virtual void glDraw() {
        }

        protected override void OnPaint(PaintEventArgs e) {
            if (context == IntPtr.Zero) {
                display = XOpenDisplay(IntPtr.Zero);
                IntPtr visual = glXChooseVisual(display, XDefaultScreen(display),
                                                new int[] { GLX_RGBA, GLX_DOUBLEBUFFER, GLX_DEPTH_SIZE, 16, 0 });
                context = glXCreateContext(display, visual, IntPtr.Zero, true);
                glXMakeCurrent(display, Handle, context);
                InitGLContext();
            }
            glXMakeCurrent(display, Handle, context);
            glDraw();
            glXSwapBuffers(display, Handle);
        }
    }
}
