/*
 * A Windows Forms control that owns a Win32 device context and an OpenGL rendering context for it,
 * both created in the constructor and released in Dispose. A frame is drawn with immediate-mode
 * calls in a fixed order: InitDrawing, then for each shape InitTool, SetPenColor and Draw calls,
 * DeinitTool, and finally DeinitDrawing. The rendering context is made current only between
 * InitDrawing and DeinitDrawing and inside OnSizeChanged, and is released again afterwards, so
 * between frames no context is left bound to the thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Permissions;

namespace Minolio.SoundProcessor.View.Primitives
{
    public class OpenGLCanvas : Control
    {
        /// <summary>
        /// Each value is the OpenGL primitive mode handed unchanged to glBegin by InitTool.
        /// </summary>
        public enum Tool : uint
        {
            Lines = 0x1,
            LineLoop = 0x2,
            LineStrip = 0x3,
            Quads = 0x7,
            Polygon = 0x9
        }

        #region "PlatformInvocation: OpenGL"

        #region "PlatformInvocation: WGL"

        [DllImport("opengl32.dll", SetLastError = true)]
        private static extern IntPtr wglCreateContext(IntPtr hdc);

        [DllImport("opengl32.dll", SetLastError = true)]
        private static extern int wglMakeCurrent(IntPtr hdc, IntPtr hglrc);

        [DllImport("opengl32.dll", SetLastError = true)]
        private static extern int wglDeleteContext(IntPtr hglrc);

        #endregion

        #region "Platform Invocation: Structs "

        /// <summary>
        /// Mirrors the Win32 pixel format descriptor field for field; the declaration order and
        /// types must not change because the struct is passed by reference to ChoosePixelFormat and
        /// SetPixelFormat.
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
                // The size field must hold the marshaled size of the struct itself.
                nSize = (ushort)Marshal.SizeOf(this);
                nVersion = 1;
                dwFlags = 0x25;
                iPixelType = 0;
                // Requests 24-bit color and a 32-bit depth buffer with no alpha, accumulation or
                // stencil; ChoosePixelFormat returns the closest match the driver offers, which
                // may differ.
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

        #endregion

        #region "PlatformInvocation: GL"

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glBegin(uint mode);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glClear(uint mask);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glClearColor(float red, float green, float blue, float alpha);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glColor3f(float red, float green, float blue);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glColor3ub(byte red, byte green, byte blue);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glEnd();

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glFlush();

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glLoadIdentity();

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glMatrixMode(uint mode);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glVertex2f(float x, float y);

        [DllImport("opengl32.dll", SetLastError = false)]
        private static extern void glViewport(int x, int y, int width, int height);

        #endregion

        #region "PlatformInvocation: GLU"

        [DllImport("glu32.dll", SetLastError = false)]
        private static extern void gluPerspective(
            double fovy,
            double aspect,
            double zNear,
            double zFar);

        #endregion

        #region "PlatformInvocation: GDI32"

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int SetPixelFormat(IntPtr hdc, int iPixelFormat, ref PIXELFORMATDESCRIPTOR ppfd);

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int SwapBuffers(IntPtr hdc);

        #endregion

        #region "PlatformInvocation: USER32"

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        #endregion

        #endregion

        /// <summary>
        /// Set once cleanup has run, so a second Dispose call does nothing.
        /// </summary>
        private bool disposed;

        private IntPtr hDC = IntPtr.Zero;
        private IntPtr hRC = IntPtr.Zero;

        public OpenGLCanvas()
            : base()
        {
            // Adjust control style
            SetStyle(ControlStyles.Selectable, false);
            // The control never takes keyboard focus and is skipped by tabbing.
            TabStop = false;
            Size = new Size(100, 208);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Reading Handle forces the window to be created here, so the DC is bound to this
            // control's window from the start. Each failed Win32 step throws a Win32Exception
            // carrying the last error code.
            try
            {
                // Get the device context for the control
                hDC = GetDC(Handle);

                // Request a RC pixel format
                PIXELFORMATDESCRIPTOR pixDesc = new PIXELFORMATDESCRIPTOR();
                pixDesc.Initialize();
                // The DC check comes after Initialize, which only fills the local struct and
                // touches no native state.
                if (hDC == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                int format = ChoosePixelFormat(hDC, ref pixDesc);
                if (format == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Set the pixel format
                if (SetPixelFormat(hDC, format, ref pixDesc) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                //Create an OpenGL rendering context from the device context
                hRC = wglCreateContext(hDC);
                if (hRC == IntPtr.Zero)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Set the rendering context
                if (wglMakeCurrent(hDC, hRC) == 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Making the context current once proves it works; it is then released right away,
                // matching the bind-draw-release pattern of the drawing methods.
                wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception)
            {
                // Whatever was created before the failure is freed before the exception is
                // rethrown, so a failed constructor leaves no native context or DC behind.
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
            if (disposed)
            {
                return;
            }
            else
            {
                try
                {
                    // The context is unbound before deletion. Cleanup runs whether or not
                    // disposing is true, since both handles are native, and base.Dispose runs even
                    // if a call throws.
                    wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                    if (hRC != IntPtr.Zero)
                    {
                        wglDeleteContext(hRC);
                    }
                    if (hDC != IntPtr.Zero)
                    {
                        // The DC was taken for this control's own window.
                        ReleaseDC(Handle, hDC);
                    }
                    disposed = true;
                    hDC = hRC = IntPtr.Zero;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
            // Projection setup needs the context bound, so it is bound here and released at the
            // end.
            wglMakeCurrent(hDC, hRC);

            glViewport(0, 0, Width, Height);  // set glviewport to new width, height
            glMatrixMode(0x1701);                // projection mode
            glLoadIdentity();                 // load identity matrix
            // Aspect is always the longer side over the shorter, so it is at least 1: 200x100 and
            // 100x200 both give 2.
            float aspect = (Width <= Height) ? ((Height / (float)Width)) : ((Width / (float)Height));
            // 45-degree vertical field of view, with near and far clip planes at 0.01 and 10000.
            gluPerspective(45, aspect, 0.01, 10000.0); // FOV,AspectRatio,NearClip,FarClip

            wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Background erasing is skipped entirely; the visible pixels come only from the OpenGL
            // frame.
            return;
        }

        public void InitDrawing(Color backColor)
        {
            // Binds the context for the whole frame; it stays bound until DeinitDrawing.
            wglMakeCurrent(hDC, hRC);

            // Color channels go from 0..255 to 0..1; for example, 128 becomes about 0.502.
            glClearColor(backColor.R / 255f, backColor.G / 255f, backColor.B / 255f, backColor.A / 255f);	// bg color
            glClear(0x4000 | 0x100);
            glMatrixMode(0x0DD2);
            glLoadIdentity();
        }

        public void InitTool(Tool tool)
        {
            // Opens a primitive; every InitTool must be closed by DeinitTool before another begins
            // or the frame ends.
            glBegin((uint)tool);
        }

        public void SetPenColor(Color penColor)
        {
            // Only red, green and blue are used; the alpha channel is ignored.
            glColor3ub(penColor.R, penColor.G, penColor.B);
        }

        public void Draw(float x, float y)
        {
            // x in 0..1 is mapped to -1..1 (0 gives -1, 0.5 gives 0, 1 gives 1), while y is passed
            // through unchanged, so y must already be in the target coordinate range.
            glVertex2f(x * 2 - 1, y);
        }

        public void DeinitTool()
        {
            glEnd();
        }

        public void DeinitDrawing()
        {
            // Presents the finished frame and unbinds the context; it must follow InitDrawing in
            // the same frame.
            SwapBuffers(hDC);
            wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
        }

    }
}
