/*
 * Stand-in for the handheld's camera (libvideocam.so, beside the program): one camera that one
 * user at a time opens, and that yields numbered frames. Each frame is a 32-bit BGRA picture of
 * colour bars that move one step a frame, with the frame number's low byte as a grey bar at the
 * bottom, so that two frames differ.
 */
#include <stdint.h>

static int opened;
static uint32_t frame;

/* Opens the camera; -1 when it is already open. */
int CameraOpen(void)
{
    if (opened)
        return -1;
    opened = 1;
    return 0;
}

void CameraClose(void)
{
    opened = 0;
}

/* Fills buf (width*height BGRA pixels) with the next frame and returns its number, or -1 when
 * the camera is not open. */
int CameraGrab(uint32_t *buf, int width, int height)
{
    static const uint32_t bars[] = {0xFFFFFFFF, 0xFFFFFF00, 0xFF00FFFF, 0xFF00FF00,
                                    0xFFFF00FF, 0xFFFF0000, 0xFF0000FF, 0xFF000000};
    if (!opened || !buf || width <= 0 || height <= 0)
        return -1;
    frame++;
    uint32_t grey = 0xFF000000u | (frame & 0xFF) * 0x010101u;
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
            buf[y * width + x] = y >= height * 7 / 8 ? grey
                : bars[((x + (int)frame) * 8 / width) % 8];
    return (int)frame;
}
