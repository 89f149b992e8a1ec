/*
 * Hosts an OpenGL rendering context inside a WinForms control so derived controls can draw 2D
 * primitives. The constructor gets the window's device context, picks and sets a pixel format,
 * creates a rendering context and then detaches it from the thread. Each drawing pass must run
 * InitDrawing, then any number of InitTool, SetPenColor, Draw and DeinitTool groups, then
 * DeinitDrawing, which swaps buffers and detaches the context again. OnSizeChanged rebuilds the
 * viewport and projection, and Dispose frees the context and device context once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Minolio.SoundProcessor.GUI.Primitives
{
    public class Canvas : Control
    {
        /// <summary>
        /// Values are the OpenGL primitive modes handed straight to glBegin, so they must not be
        /// renumbered.
        /// </summary>
        public enum Tool : uint
        {
            Quads = 0x0007,
            Lines = 0x0001,
            LineLoop = 0x0002,
            LineStrip = 0x0003,
        }

        private bool disposed = false;
        private IntPtr hDC = IntPtr.Zero;
        private IntPtr hRC = IntPtr.Zero;

        /// <summary>
        /// Field order and sizes follow the Win32 pixel format struct, because it is marshaled by
        /// ref to ChoosePixelFormat and SetPixelFormat; reordering or resizing a field corrupts the
        /// call.
        /// </summary>
        private struct PIXELFORMATDESCRIPTOR
        {
            public ushort nSize;
            public ushort nVersion;
            public uint dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;
            public byte cGreenBits;
            public byte cGreenShift;
            public byte cBlueBits;
            public byte cBlueShift;
            public byte cAlphaBits;
            public byte cAlphaShift;
            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public uint dwLayerMask;
            public uint dwVisibleMask;
            public uint dwDamageMask;

            public void Initialize()
            {
                // The native API checks this size field, so it is taken from the marshaled layout
                // rather than hard-coded.
                nSize = (ushort)Marshal.SizeOf(this);
                nVersion = 1;
                dwFlags = (32 | 4 | 1);
                iPixelType = 0;
                cColorBits = 24;
                cRedBits = 24;
                cRedShift = 0;
                cGreenBits = 24;
                cGreenShift = 0;
                cBlueBits = 24;
                cBlueShift = 0;
                cAlphaBits = 0;
                cAlphaShift = 0;
                cAccumBits = cAccumRedBits = cAccumGreenBits = cAccumBlueBits = cAccumAlphaBits = 0;
                cDepthBits = 32;
                cStencilBits = 0;
                cAuxBuffers = 0;
                iLayerType = 0;
                bReserved = 0;
                dwLayerMask = dwVisibleMask = dwDamageMask = 0;
            }
        }

        [DllImport("opengl32.dll", SetLastError = true)]
        static extern IntPtr wglCreateContext(IntPtr hdc);
        [DllImport("opengl32.dll", SetLastError = true)]
        static extern int wglMakeCurrent(IntPtr hdc, IntPtr hglrc);
        [DllImport("opengl32.dll", SetLastError = true)]
        static extern int wglDeleteContext(IntPtr hglrc);
        [DllImport("opengl32.dll")]
        static extern void glBegin(uint mode);
        [DllImport("opengl32.dll")]
        static extern void glClear(uint mask);
        [DllImport("opengl32.dll")]
        static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport("opengl32.dll")]
        static extern void glColor3f(float red, float green, float blue);
        [DllImport("opengl32.dll")]
        static extern void glColor3ub(byte red, byte green, byte blue);
        [DllImport("opengl32.dll")]
        static extern void glEnd();
        [DllImport("opengl32.dll")]
        static extern void glFlush();
        [DllImport("opengl32.dll")]
        static extern void glLoadIdentity();
        [DllImport("opengl32.dll")]
        static extern void glMatrixMode(uint mode);
        [DllImport("opengl32.dll")]
        static extern void glVertex2f(float x, float y);
        [DllImport("opengl32.dll")]
        static extern void glViewport(int x, int y, int width, int height);
        [DllImport("glu32.dll")]
        static extern void gluPerspective(double fovy, double aspect, double zNear, double zFar);

        [DllImport("gdi32.dll", SetLastError = true)]
        static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR ppfd);
        [DllImport("gdi32.dll", SetLastError = true)]
        static extern int SetPixelFormat(IntPtr hdc, int iPixelFormat, ref PIXELFORMATDESCRIPTOR ppfd);
        [DllImport("gdi32.dll", SetLastError = true)]
        static extern int SwapBuffers(IntPtr hdc);

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        public Canvas() : base()
        {
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Size = new Size(100, 208);
            SetStyle(ControlStyles.ResizeRedraw, true);

            try
            {
                PIXELFORMATDESCRIPTOR pfd = new PIXELFORMATDESCRIPTOR();
                pfd.Initialize();

                // Reading Handle forces the window handle to be created, so GetDC has a real
                // window even while the constructor runs.
                hDC = GetDC(Handle);

                if (hDC == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // ChoosePixelFormat returns the closest format the device offers, not necessarily
                // these exact bit counts; zero means no format could be chosen.
                int pf = ChoosePixelFormat(hDC, ref pfd);

                if (pf == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                int status = SetPixelFormat(hDC, pf, ref pfd);

                if (status == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                hRC = wglCreateContext(hDC);

                if (hRC == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Binding once proves the context is usable on this device context before the
                // control is handed out.
                status = wglMakeCurrent(hDC, hRC);

                if (status == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // The context is left unbound so no thread holds it between paints; every drawing
                // entry point binds it again.
                wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
                // On any failure, the context and device context obtained so far are released
                // before the exception is rethrown, so a half-built control leaks neither.
                if (hRC != IntPtr.Zero)
                {
                    wglDeleteContext(hRC);
                }

                if (hDC != IntPtr.Zero)
                {
                    ReleaseDC(Handle, hDC);
                }

                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeat calls do nothing, so the context and device context are
            // released only once.
            if (disposed)
            {
                return;
            }

            try
            {
                wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);

                if (hRC != IntPtr.Zero)
                {
                    wglDeleteContext(hRC);
                }

                if (hDC != IntPtr.Zero)
                {
                    ReleaseDC(Handle, hDC);
                }

                disposed = true;
                hDC = hRC = IntPtr.Zero;
            }
            finally
            {
                // Base teardown runs in finally so the window is still destroyed even if releasing
                // a handle throws.
                base.Dispose(disposing);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            wglMakeCurrent(hDC, hRC);

            glViewport(0, 0, Width, Height);
            glMatrixMode(0x1701);
            glLoadIdentity();

            // The ratio is always at least 1: with the default 100 by 208 size it is 208 / 100 =
            // 2.08.
            float aspect = (Width <= Height) ?
                (float)Height / Width :
                (float)Width / Height;

            gluPerspective(45.0, aspect, 0.01, 10000.0);

            wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Left empty so WinForms does not erase the window; InitDrawing clears it with glClear,
        /// which avoids flicker between the two.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        public void InitDrawing(Color backColor)
        {
            wglMakeCurrent(hDC, hRC);

            // Converts byte channels to the 0 to 1 range OpenGL expects, e.g. 255 becomes 1.0 and
            // 128 about 0.502.
            glClearColor(backColor.R / 255f, backColor.G / 255f, backColor.B / 255f, backColor.A / 255f);
            glClear(0x00004000 | 0x00000100);
            glMatrixMode(0x0DD2);
            glLoadIdentity();
        }

        public void InitTool(Tool tool)
        {
            // Must follow InitDrawing, which binds the context, and be closed by DeinitTool before
            // another tool starts.
            glBegin((uint)tool);
        }

        public void SetPenColor(Color penColor)
        {
            // Only red, green and blue are passed; the color's alpha is ignored.
            glColor3ub(penColor.R, penColor.G, penColor.B);
        }

        public void Draw(float x, float y)
        {
            // Maps x from 0 to 1 onto -1 to 1 (0 goes to -1, 0.5 to 0, 1 to 1); y is passed
            // unchanged, so callers give it from -1 to 1.
            glVertex2f(x * 2 - 1, y);
        }

        public void DeinitTool()
        {
            glEnd();
        }

        public void DeinitDrawing()
        {
            // Shows the frame drawn into the back buffer, then releases the context from the
            // thread until the next pass.
            SwapBuffers(hDC);

            wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
        }
    }
}
