/*
 * Stand-in for the native paper SDK Garvitia\libGarvitiaPaper.dll (001 ValsaTix's GarvitiaSdk imports
 * it). It does no image processing: detection reports the corners of the whole image, read from the
 * image's header (BMP, PNG or JPEG), and enhancement hands the input image back unchanged.
 * Return codes follow the SDK's: 0 paper found (the whole image), -1 image missing, -3 detection failed,
 * -10 unknown.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FOUND 0
#define ERR_PATH -1
#define ERR_DETECT -3
#define ERR_UNKNOWN -10

static int be16(const unsigned char *p) { return (p[0] << 8) | p[1]; }
static int be32(const unsigned char *p) { return (p[0] << 24) | (p[1] << 16) | (p[2] << 8) | p[3]; }
static int le32(const unsigned char *p) { return p[0] | (p[1] << 8) | (p[2] << 16) | (p[3] << 24); }

/* Reads width and height from a BMP, PNG or JPEG header; 0 when the format is not recognised. */
static int image_size(const unsigned char *buf, int len, int *width, int *height)
{
    if (len >= 26 && buf[0] == 'B' && buf[1] == 'M')
    {
        *width = le32(buf + 18);
        *height = abs(le32(buf + 22));
        return 1;
    }
    if (len >= 24 && memcmp(buf, "\x89PNG", 4) == 0)
    {
        *width = be32(buf + 16);
        *height = be32(buf + 20);
        return 1;
    }
    if (len >= 4 && buf[0] == 0xFF && buf[1] == 0xD8)
    {
        /* Walks the segments up to the first start-of-frame marker (C0-CF except C4, C8, CC). */
        int i = 2;
        while (i + 9 < len && buf[i] == 0xFF)
        {
            int marker = buf[i + 1];
            if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
            {
                *height = be16(buf + i + 5);
                *width = be16(buf + i + 7);
                return 1;
            }
            i += 2 + be16(buf + i + 2);
        }
    }
    return 0;
}

/* Reads a whole file into a new buffer; NULL when it can't be opened or read. */
static unsigned char *read_file(const char *path, int *len)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f)
    {
        return NULL;
    }
    fseek(f, 0, SEEK_END);
    *len = (int)ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *buf = malloc(*len > 0 ? *len : 1);
    if (*len <= 0 || fread(buf, 1, *len, f) != (size_t)*len)
    {
        free(buf);
        buf = NULL;
    }
    fclose(f);
    return buf;
}

int detectPaperByBuffer(const unsigned char *imgBuf, int bufLen, int *paper, int paperLen)
{
    int w, h;
    if (!imgBuf || !image_size(imgBuf, bufLen, &w, &h))
    {
        return ERR_DETECT;
    }
    /* Corners 0-1 along the top, 3-2 along the bottom. */
    int corners[8] = { 0, 0, w, 0, w, h, 0, h };
    memcpy(paper, corners, sizeof corners);
    return FOUND;
}

int detectPaperByPath(const char *inputImgPath, int *paper, int paperLen)
{
    int len;
    unsigned char *buf = read_file(inputImgPath, &len);
    if (!buf)
    {
        return ERR_PATH;
    }
    int r = detectPaperByBuffer(buf, len, paper, paperLen);
    free(buf);
    return r;
}

/* Writes the input image to the output path. */
static int enhance_by_path(const char *inputImgPath, const char *outputImgPath)
{
    int len;
    unsigned char *buf = read_file(inputImgPath, &len);
    if (!buf)
    {
        return ERR_PATH;
    }
    FILE *f = outputImgPath ? fopen(outputImgPath, "wb") : NULL;
    int r = f && fwrite(buf, 1, len, f) == (size_t)len ? 0 : ERR_UNKNOWN;
    if (f && fclose(f) != 0)
    {
        r = ERR_UNKNOWN;
    }
    free(buf);
    return r;
}

/* Returns a copy of the input image and writes its length into rtn. */
static unsigned char *enhance_by_buffer(const unsigned char *imgBuf, int bufLen, int *rtn)
{
    if (!imgBuf || bufLen <= 0)
    {
        *rtn = ERR_PATH;
        return NULL;
    }
    unsigned char *out = malloc(bufLen);
    memcpy(out, imgBuf, bufLen);
    *rtn = bufLen;
    return out;
}

int enhancePaperByPath(const char *in, int *paper, int paperLen, const char *out) { return enhance_by_path(in, out); }
int enhanceWhiteboardByPath(const char *in, int *paper, int paperLen, const char *out) { return enhance_by_path(in, out); }
int enhanceCardByPath(const char *in, int *paper, int paperLen, const char *out) { return enhance_by_path(in, out); }
int enhancePhotoByPath(const char *in, int *paper, int paperLen, const char *out) { return enhance_by_path(in, out); }

unsigned char *enhancePaperByBuffer(const unsigned char *buf, int len, int *paper, int paperLen, int *rtn) { return enhance_by_buffer(buf, len, rtn); }
unsigned char *enhanceWhiteboardByBuffer(const unsigned char *buf, int len, int *paper, int paperLen, int *rtn) { return enhance_by_buffer(buf, len, rtn); }
unsigned char *enhanceCardByBuffer(const unsigned char *buf, int len, int *paper, int paperLen, int *rtn) { return enhance_by_buffer(buf, len, rtn); }
unsigned char *enhancePhotoByBuffer(const unsigned char *buf, int len, int *paper, int paperLen, int *rtn) { return enhance_by_buffer(buf, len, rtn); }

void releaseBuffer(unsigned char *buf)
{
    free(buf);
}
