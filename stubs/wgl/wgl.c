/*
 * Stand-in for the Windows calls of src/View/Primitives/OpenGLCanvas.cs: user32's GetDC and
 * ReleaseDC, gdi32's ChoosePixelFormat, SetPixelFormat and SwapBuffers, and opengl32's wgl
 * functions. They are mapped onto GLX for the control's X window, which is its Handle under Mono;
 * the gl and glu calls themselves go to Mesa (see the dllmaps in src/App.config). Not a renderer.
 */
#include <GL/glx.h>
#include <stdlib.h>

/* Drawing goes to a GLX window on the control's window, made anew when its size changes: Mesa's
 * software GLX sizes a drawable's buffers only when it is made or after a swap. */
typedef struct { Window window; XVisualInfo *visual; GLXWindow drawable; unsigned width, height; } DeviceContext;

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
    if (dc->drawable) glXDestroyWindow(display, dc->drawable);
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
    glXSwapBuffers(display, dc->drawable);
    return 1;
}

GLXContext wglCreateContext(DeviceContext *dc) {
    return dc && dc->visual ? glXCreateContext(display, dc->visual, NULL, True) : NULL;
}

int wglMakeCurrent(DeviceContext *dc, GLXContext context) {
    Window root;
    int x, y, count, i, id;
    unsigned width, height, border, depth;
    if (!get_display()) return 0;
    if (!dc) return glXMakeCurrent(display, None, NULL);
    if (!XGetGeometry(display, dc->window, &root, &x, &y, &width, &height, &border, &depth)) return 0;
    if (!dc->drawable || width != dc->width || height != dc->height) {
        GLXFBConfig *configs = glXGetFBConfigs(display, dc->visual->screen, &count);
        glXMakeCurrent(display, None, NULL);
        if (dc->drawable) glXDestroyWindow(display, dc->drawable);
        dc->drawable = None;
        for (i = 0; configs && i < count && !dc->drawable; i++)
            if (!glXGetFBConfigAttrib(display, configs[i], GLX_VISUAL_ID, &id) && id == (int)dc->visual->visualid)
                dc->drawable = glXCreateWindow(display, configs[i], dc->window, NULL);
        if (configs) XFree(configs);
        dc->width = width;
        dc->height = height;
    }
    return glXMakeCurrent(display, dc->drawable, context);
}

int wglDeleteContext(GLXContext context) {
    glXDestroyContext(display, context);
    return 1;
}
