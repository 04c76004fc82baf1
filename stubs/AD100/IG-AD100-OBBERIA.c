/*
 * Stand-in for IG-AD100-OBBERIA.DLL, the native library of the iris camera, which is a device
 * that is not here. It exports only what the VDM calls: it reports one attached camera and plays
 * a capture with a synthetic eye image. The build compiles it with gcc into the program's output
 * folder under the library's file name.
 */
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

#define WIDTH 640
#define HEIGHT 480
#define EYE_BOTH 2                      /* AD100.eEyes */
#define STATUS_COMPLETED 0              /* IrisCaptureStatus */
#define STATUS_TRACKING 1
#define PREVIEW_INTERVAL_US 100000
#define PREVIEW_FRAMES 30               /* completes on its own after about 3 s */
#define AD100_ERROR_NOT_CAPTURING ((int32_t)0x80000007)
#define AD100_ERROR_CAPTURE_ACTIVE ((int32_t)0x8000000B)
#define AD100_ERROR_CREATE_THREAD ((int32_t)0x8000000C)

typedef void (*image_callback)(uint8_t *image, int32_t which);
typedef void (*status_callback)(int32_t status);

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t ended = PTHREAD_COND_INITIALIZER;
static int capturing, forced, aborted;

static struct {
    uint8_t *image1, *image2;
    int32_t which_eye;
    int32_t *result1, *quality1, *result2, *quality2;
    int16_t *rotation, *rotation_uncertainty;
    image_callback on_image;
    status_callback on_status;
} capture;

/* A dark pupil inside a textured iris on a light background, moved a little by seed. */
static void draw_eye(uint8_t *image, int seed)
{
    int x, y;
    for (y = 0; y < HEIGHT; y++) {
        for (x = 0; x < WIDTH; x++) {
            int dx = x - WIDTH / 2 - seed % 8, dy = y - HEIGHT / 2;
            int d2 = dx * dx + dy * dy;
            image[y * WIDTH + x] = d2 < 40 * 40 ? 20 : d2 < 120 * 120 ? (uint8_t)(90 + ((x * 7 + y * 13 + seed) & 31)) : 200;
        }
    }
}

static int stop_requested(void)
{
    int stop;
    pthread_mutex_lock(&lock);
    stop = forced || aborted;
    pthread_mutex_unlock(&lock);
    return stop;
}

static void *run_capture(void *unused)
{
    static uint8_t preview[WIDTH * HEIGHT];
    int frame;
    (void)unused;

    /* The camera tracks the eye, or both eyes, before it shows them. */
    capture.on_status(STATUS_TRACKING);
    for (frame = 0; frame < PREVIEW_FRAMES && !stop_requested(); frame++) {
        draw_eye(preview, frame);
        capture.on_image(preview, capture.which_eye);
        usleep(PREVIEW_INTERVAL_US);
    }

    pthread_mutex_lock(&lock);
    int completed = !aborted;
    pthread_mutex_unlock(&lock);
    if (completed) {
        /* A single eye is always returned in the first buffer. */
        draw_eye(capture.image1, 1);
        *capture.result1 = 0;
        *capture.quality1 = 80;
        if (capture.which_eye == EYE_BOTH) {
            draw_eye(capture.image2, 2);
            *capture.result2 = 0;
            *capture.quality2 = 78;
        } else {
            *capture.result2 = -1;
            *capture.quality2 = 0;
        }
        *capture.rotation = 0;
        *capture.rotation_uncertainty = 5;
        capture.on_status(STATUS_COMPLETED);
    }

    pthread_mutex_lock(&lock);
    capturing = 0;
    pthread_cond_broadcast(&ended);
    pthread_mutex_unlock(&lock);
    return NULL;
}

int32_t GetCameraStatus(void)
{
    return 0;
}

int32_t GetCameraData(uint8_t *batch_week, uint8_t *batch_year, int32_t *serial_number,
                      uint8_t *version_major, uint8_t *version_minor, uint8_t *xml_text)
{
    static const char text[] = "<CameraData serialNumber=\"10427\"/>";
    *batch_week = 12;
    *batch_year = 24;
    *serial_number = 10427;
    *version_major = 2;
    *version_minor = 1;
    memcpy(xml_text, text, sizeof text);
    return 0;
}

int32_t WriteLCD(const char *top_line, const char *bottom_line)
{
    (void)top_line;
    (void)bottom_line;
    return 0;
}

int32_t StartCaptureIrisImages(uint8_t *image1, uint8_t *image2, int32_t num_images, int32_t which_eye,
                               int32_t *result1, int32_t *quality1, int32_t *result2, int32_t *quality2,
                               int16_t *rotation, int16_t *rotation_uncertainty, const char *language,
                               int32_t min_focus, int32_t max_time, image_callback on_image,
                               status_callback on_status, int32_t restart)
{
    pthread_t thread;
    (void)num_images; (void)language; (void)min_focus; (void)max_time; (void)restart;

    pthread_mutex_lock(&lock);
    if (capturing) {
        pthread_mutex_unlock(&lock);
        return AD100_ERROR_CAPTURE_ACTIVE;
    }
    capture.image1 = image1;
    capture.image2 = image2;
    capture.which_eye = which_eye;
    capture.result1 = result1;
    capture.quality1 = quality1;
    capture.result2 = result2;
    capture.quality2 = quality2;
    capture.rotation = rotation;
    capture.rotation_uncertainty = rotation_uncertainty;
    capture.on_image = on_image;
    capture.on_status = on_status;
    forced = aborted = 0;
    if (pthread_create(&thread, NULL, run_capture, NULL) != 0) {
        pthread_mutex_unlock(&lock);
        return AD100_ERROR_CREATE_THREAD;
    }
    pthread_detach(thread);
    capturing = 1;
    pthread_mutex_unlock(&lock);
    return 0;
}

int32_t ForceCapture(void)
{
    int32_t result = 0;
    pthread_mutex_lock(&lock);
    if (capturing)
        forced = 1;
    else
        result = AD100_ERROR_NOT_CAPTURING;
    pthread_mutex_unlock(&lock);
    return result;
}

/* Ends the capture with no completion and returns once its thread has stopped calling back. */
int32_t AbortCapture(int32_t which)
{
    int32_t result = 0;
    (void)which;
    pthread_mutex_lock(&lock);
    if (!capturing)
        result = AD100_ERROR_NOT_CAPTURING;
    aborted = 1;
    while (capturing)
        pthread_cond_wait(&ended, &lock);
    pthread_mutex_unlock(&lock);
    return result;
}

int64_t ResetAD100(void)
{
    AbortCapture(2);
    return 0;
}
