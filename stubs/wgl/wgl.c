/*
 * Stand-in for the Windows calls of src/View/Primitives/OpenGLCanvas.cs: user32's GetDC and
 * ReleaseDC, gdi32's ChoosePixelFormat, SetPixelFormat and SwapBuffers, and opengl32's wgl
 * functions. They are mapped onto GLX for the control's X window, which is its Handle under Mono;
 * the gl and glu calls themselves go to Mesa (see the dllmaps in src/App.config). Not a renderer.
 */
#include <GL/glx.h>
#include <stdlib.h>

typedef struct { Window window; XVisualInfo *visual; } DeviceContext;

static Display *display;

static Display *get_display(void) {
    if (!display) display = XOpenDisplay(NULL);
    return display;
}

DeviceContext *GetDC(Window window) {
    if (!get_display()) return NULL;
    DeviceContext *dc = calloc(1, sizeof(DeviceContext));
    dc->window = window;
    return dc;
}

int ReleaseDC(Window window, DeviceContext *dc) {
    if (!dc) return 0;
    if (dc->visual) XFree(dc->visual);
    free(dc);
    return 1;
}

/* The pixel format is the window's own visual. */
int ChoosePixelFormat(DeviceContext *dc, void *descriptor) {
    XWindowAttributes attributes;
    XVisualInfo wanted;
    int count;
    if (!dc || !XGetWindowAttributes(display, dc->window, &attributes)) return 0;
    wanted.visualid = XVisualIDFromVisual(attributes.visual);
    dc->visual = XGetVisualInfo(display, VisualIDMask, &wanted, &count);
    return dc->visual ? 1 : 0;
}

int SetPixelFormat(DeviceContext *dc, int format, void *descriptor) {
    return dc && dc->visual ? 1 : 0;
}

int SwapBuffers(DeviceContext *dc) {
    if (!dc) return 0;
    glFlush();
    glXSwapBuffers(display, dc->window);
    return 1;
}

GLXContext wglCreateContext(DeviceContext *dc) {
    return dc && dc->visual ? glXCreateContext(display, dc->visual, NULL, True) : NULL;
}

int wglMakeCurrent(DeviceContext *dc, GLXContext context) {
    if (!get_display()) return 0;
    return dc ? glXMakeCurrent(display, dc->window, context) : glXMakeCurrent(display, None, NULL);
}

int wglDeleteContext(GLXContext context) {
    glXDestroyContext(display, context);
    return 1;
}
