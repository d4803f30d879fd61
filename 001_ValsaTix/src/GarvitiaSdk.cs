/*
 * Wraps a native paper-imaging library through P/Invoke. It detects a paper's four corners and
 * enhances images in four modes (paper, whiteboard, card, photo), each with a file-path form and
 * an in-memory BitmapImage form. Path forms give file paths to the native call, which reads and
 * writes the files itself. Buffer forms encode the image as BMP bytes, copy the native result
 * buffer back, free it with ReleaseBuffer and decode it into a BitmapImage. Detected coordinates
 * can be passed back as lastFramePaper on the next frame and as paper to the enhancers. Every
 * wrapper passes negative codes through and turns non-negative ones into 0.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Sytazo.RemoteObject;

namespace ValsaTix
{
    /// <summary>
    /// sdk原生接口（建议：优先使用C#接口，有问题再使用C++接口）
    /// 加此特性，代码就可以远程运行
    /// </summary>
    [Remote]
    public class GarvitiaSdk : MarshalByRefObject
    {
        // dll接口路径
        const string DllPath = @"Garvitia\libGarvitiaPaper.dll";

        #region 声明原生接口

        /// <summary>
        /// DllPath is relative, so it is looked up in the process's DLL search locations, and the
        /// library loads on the first call to any import; a missing file then raises
        /// DllNotFoundException from that call rather than returning a code. LPStr sends strings as
        /// ANSI char pointers, and the int arrays are blittable, so values the native side writes
        /// into them are visible to the caller.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "detectPaperByPath", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int DetectPaperByPath(
            [MarshalAs(UnmanagedType.LPStr)] string inputImgPath,
            int[] paper, int paperLen);

        /// <summary>
        /// Takes encoded image bytes instead of a file; the wrapper here always passes BMP bytes
        /// produced by BitmapImageToBmpBytes.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "detectPaperByBuffer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int DetectPaperByBuffer(
            byte[] imgBuf, int bufLen, int[] paper, int paperLen);

        [DllImport(DllPath, EntryPoint = "enhancePaperByPath", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int EnhancePaperByPath(
            [MarshalAs(UnmanagedType.LPStr)] string inputImgPath,
            int[] paper, int paperLen,
            [MarshalAs(UnmanagedType.LPStr)] string outputImgPath);

        /// <summary>
        /// The buffer enhancers return a pointer to an image buffer and report through rtn; the
        /// wrappers read a non-negative rtn as that buffer's length in bytes and a negative one as
        /// an error code.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "enhancePaperByBuffer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EnhancePaperByBuffer(
            byte[] imgBuf, int bufLen, int[] paper, int paperLen, ref int rtn);

        [DllImport(DllPath, EntryPoint = "enhanceWhiteboardByPath", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int EnhanceWhiteboardByPath(
            [MarshalAs(UnmanagedType.LPStr)] string inputImgPath,
            int[] paper, int paperLen,
            [MarshalAs(UnmanagedType.LPStr)] string outputImgPath);

        [DllImport(DllPath, EntryPoint = "enhanceWhiteboardByBuffer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EnhanceWhiteboardByBuffer(
            byte[] imgBuf, int bufLen, int[] paper, int paperLen, ref int rtn);

        [DllImport(DllPath, EntryPoint = "enhanceCardByPath", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int EnhanceCardByPath(
           [MarshalAs(UnmanagedType.LPStr)] string inputImgPath,
           int[] paper, int paperLen,
           [MarshalAs(UnmanagedType.LPStr)] string outputImgPath);

        [DllImport(DllPath, EntryPoint = "enhanceCardByBuffer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EnhanceCardByBuffer(
            byte[] imgBuf, int bufLen, int[] paper, int paperLen, ref int rtn);

        [DllImport(DllPath, EntryPoint = "enhancePhotoByPath", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern int EnhancePhotoByPath(
           [MarshalAs(UnmanagedType.LPStr)] string inputImgPath,
           int[] paper, int paperLen,
           [MarshalAs(UnmanagedType.LPStr)] string outputImgPath);

        [DllImport(DllPath, EntryPoint = "enhancePhotoByBuffer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EnhancePhotoByBuffer(
            byte[] imgBuf, int bufLen, int[] paper, int paperLen, ref int rtn);

        /// <summary>
        /// Frees a pointer returned by one of the ByBuffer enhancers; each wrapper calls it once,
        /// after copying the bytes out and before decoding them.
        /// </summary>
        [DllImport(DllPath, EntryPoint = "releaseBuffer", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        static extern void ReleaseBuffer(IntPtr buf);

        #endregion // 声明原生接口

        /// <summary>
        /// 将BitmapImage编码成BmpBytes
        /// </summary>
        /// <param name="bmp"></param>
        /// <returns></returns>
        public byte[] BitmapImageToBmpBytes(BitmapImage bmp)
        {
            byte[] array;
            using (var stream = new MemoryStream())
            {
                // A single BMP frame is written, so the native library receives BMP data however
                // bmp was originally loaded, for example from a PNG file.
                var BmpEncoder = new BmpBitmapEncoder();
                BmpEncoder.Frames.Add(BitmapFrame.Create(bmp));
                BmpEncoder.Save(stream);
                // ToArray copies the stream contents, so the array stays valid after the using
                // block disposes the stream.
                array = stream.ToArray();
            }
            return array;
        }

        /// <summary>
        /// 将bmpdata解析成BitmapImage
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public BitmapImage BmpBytesToBitmapImage(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                // OnLoad decodes the whole image during EndInit, which is what lets the using
                // block dispose the stream on return; with deferred loading the image would later
                // read from a closed stream.
                bmp.CacheOption = BitmapCacheOption.OnLoad;
                bmp.StreamSource = stream;
                bmp.EndInit();
                return bmp;
            }
        }

        /// <summary>
        /// 检测纸张
        /// 建议：优先使用C#接口，有问题再使用C++接口
        /// </summary>
        /// <param name="inputImgPath">输入待检测图片路径</param>
        /// <param name="lastFramePaper">上一帧纸张位置，第一次调用置为NULL，其余为上次检测结果，增加识别速度</param>
        /// <returns>
        /// 返回值：
        /// <para> = 0：成功，表示找到纸张</para>
        /// <para> = 1：成功，但是没有找到纸张</para>
        /// <para> = -1：图片路径为空或者图片路径未找到</para>
        /// <para> = -2：初始化失败</para>
        /// <para> = -3：检测纸张失败</para>
        /// <para> = -10：未知错误</para>
        /// <para> = -32：授权失败</para>
        /// <para> = -99：未加载dll源文件</para>
        /// </returns>
        public DetectPaperInfo DetectPaper(string inputImgPath, int[] lastFramePaper)
        {
            // Eight ints hold four corners as x,y pairs in the 0-1-2-3 order drawn in the other
            // overload's comment; lastFramePaper may have at most eight elements, or CopyTo
            // throws.
            var result = new int[8];
            int pnum = 0;
            if (lastFramePaper != null)
            {
                // The previous result goes in through the array that receives the new one, with its
                // length as paperLen. It is 0 when there is none.
                pnum = lastFramePaper.Length;
                lastFramePaper.CopyTo(result, 0);
            }
            // The native call fills result in place; pnum is the previous array's full element
            // count, e.g. 8, whereas the enhance wrappers pass Length / 2.
            var r = DetectPaperByPath(inputImgPath, result, pnum);

            // Negative codes pass through unchanged, e.g. -32 stays -32, so callers tell success
            // from failure by sign alone.
            int rint = r < 0 ? r : 0;
            // Logs the folded code and all eight values on every call, including after an error.
            Console.WriteLine(rint + " " + string.Join(",", result));
            // A native 1 gives a null Result, while a native 0 keeps the eight values. For
            // example, native 1 gives ReturnCode 0 with a null Result.
            if (r == 1)
            {
                // 正常，未找到纸张，分割全图
                result = null;
            }
            // After a negative code Result is still the eight-element array, not null, so
            // ReturnCode must be checked before the coordinates are trusted.
            return new DetectPaperInfo
            {
                ReturnCode = rint,
                Result = result
            };
        }

        /// <summary>
        /// 检测纸张
        /// </summary>
        /// <param name="bmp">输入待检测图片</param>
        /// <param name="lastFramePaper">上一帧纸张位置，第一次调用置为NULL，其余为上次检测结果，增加识别速度</param>
        /// <param name="result">
        /// 检测的纸张坐标[x0,y0,x1,y1,x2,y2,x3,y3]:
        /// <para> |0-1|</para>
        /// <para> |3-2|</para>
        /// </param>
        /// <returns>
        /// 返回值：
        /// <para> = 0：成功，表示找到纸张</para>
        /// <para> = 1：成功，但是没有找到纸张</para>
        /// <para> = -1：图片路径为空或者图片路径未找到</para>
        /// <para> = -2：初始化失败</para>
        /// <para> = -3：检测纸张失败</para>
        /// <para> = -10：未知错误</para>
        /// <para> = -32：授权失败</para>
        /// <para> = -99：未加载dll源文件</para>
        /// </returns>
        public int DetectPaper(BitmapImage bmp, int[] lastFramePaper, out int[] result)
        {
            // The out array must be assigned before any return, and it also carries the previous
            // frame's corners into the native call.
            result = new int[8];
            // lastFramePaper goes in through result, with its length, or 0 when it is null.
            int paperLen = 0;
            if (lastFramePaper != null)
            {
                paperLen = lastFramePaper.Length;
                lastFramePaper.CopyTo(result, 0);
            }
            // Detection works on BMP bytes, so bmp is re-encoded in full on every call.
            var bmpByte = BitmapImageToBmpBytes(bmp);

            // bufLen is the length of the whole encoded BMP, headers included.
            var r = DetectPaperByBuffer(bmpByte, bmpByte.Length, result, paperLen);
            // Same folding as the path overload: negatives pass through, 0 and 1 both become 0.
            int rint = r < 0 ? r : 0;
            // After a native 1 the out array is null. After a native 0 it holds eight
            // coordinates.
            if (r == 1)
            {
                // 正常，未找到纸张，分割全图
                result = null;
            }
            // Forces a full blocking collection after every detection, which adds that cost to
            // each frame.
            GC.Collect();
            return rint;
        }

        /// <summary>
        /// 增强纸张
        /// </summary>
        /// <param name="inputImgPath">输入图片路径</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <param name="outputImgPath">增强后的图片路径</param>
        /// <returns>
        /// 返回值：
        /// <para> = 0：成功</para>
        /// <para> = 1：成功，但是图片已经保存到OutPutImgPath上</para>
        /// <para> = -2: 初始化失败</para>
        /// </returns>
        public int EnhancePaper(string inputImgPath, int[] paper, string outputImgPath)
        {
            int rint = 0;
            if (paper != null)
            {
                // paperLen is the point count, not the element count, so an eight-value corner
                // array passes 4.
                rint = EnhancePaperByPath(inputImgPath, paper, paper.Length / 2, outputImgPath);
            }
            else
            {
                // A null array with length 0 lets the library process the image without known
                // corners.
                rint = EnhancePaperByPath(inputImgPath, null, 0, outputImgPath);
            }
            // Any non-negative native code, including 1, becomes 0, so only negative codes reach
            // the caller; e.g. native 1 returns 0 and -2 returns -2.
            if (rint >= 0)
            {
                return 0;
            }
            return rint;
        }

        /// <summary>
        /// 增强纸张
        /// </summary>
        /// <param name="bmp">输入图片</param>
        /// <param name="result">增强后的图片</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <returns>
        /// 返回值：
        /// <para> = 0：成功</para>
        /// <para> = -2: 初始化失败</para>
        /// </returns>
        public int EnhancePaper(BitmapImage bmp, out BitmapImage result, int[] paper)
        {
            int rint = 0;
            var bmpByte = BitmapImageToBmpBytes(bmp);
            // rint receives the result length through ref; the point count is paper.Length / 2, or
            // 0 when paper is null.
            var ptr = EnhancePaperByBuffer(bmpByte, bmpByte.Length, paper, paper == null ? 0 : paper.Length / 2, ref rint);

            int return1 = rint < 0 ? rint : 0;
            // On failure ptr is not read and result is null, so callers must check the return
            // value before using result.
            if (rint < 0)
            {
                result = null;
                return return1;
            }

            // A non-negative rint is the BMP size in bytes; e.g. rint 1000 allocates 1000 bytes
            // and copies that many starting at ptr.
            var resBytes = new byte[rint];
            Marshal.Copy(ptr, resBytes, 0, rint);
            // ReleaseBuffer must come after Marshal.Copy, because the native memory is gone
            // afterwards and only resBytes remains valid.
            ReleaseBuffer(ptr);
            // Decoding uses OnLoad caching, so the returned image does not depend on resBytes or
            // ptr afterwards.
            result = BmpBytesToBitmapImage(resBytes);

            // 通知gc垃圾回收，回收内存（否则会导致内存泄漏）
            GC.Collect();
            return return1;
        }

        /// <summary>
        /// 增强白板
        /// </summary>
        /// <param name="inputImgPath">输入图片路径</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <param name="outputImgPath">增强后的图片路径</param>
        /// <returns>
        /// 返回值：（1，没找到，2，授权失败）dll没返回负数
        /// </returns>
        public int EnhanceWhiteboard(string inputImgPath, int[] paper, string outputImgPath)
        {
            int rint = 0;
            if (paper != null)
            {
                // Same pattern as EnhancePaper's path overload: point count Length / 2, or null
                // and 0 when the corners are unknown.
                rint = EnhanceWhiteboardByPath(inputImgPath, paper, paper.Length / 2, outputImgPath);
            }
            else
            {
                rint = EnhanceWhiteboardByPath(inputImgPath, null, 0, outputImgPath);
            }
            // Non-negative codes, such as the 1 and 2 listed in the doc comment, fold to 0, so the
            // caller cannot see them.
            if (rint >= 0)
            {
                return 0;
            }
            return rint;
        }

        /// <summary>
        /// 增强白板
        /// </summary>
        /// <param name="bmp">输入图片</param>
        /// <param name="result">增强后的图片</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <returns>
        /// 返回值：（1，没找到，2，授权失败）dll没返回负数
        /// </returns>
        public int EnhanceWhiteboard(BitmapImage bmp, out BitmapImage result, int[] paper)
        {
            int rint = 0;
            var bmpByte = BitmapImageToBmpBytes(bmp);
            // Same call shape as EnhancePaper's buffer overload; rint becomes the result length or
            // a negative code.
            var ptr = EnhanceWhiteboardByBuffer(bmpByte, bmpByte.Length, paper, paper == null ? 0 : paper.Length / 2, ref rint);

            int return1 = rint < 0 ? rint : 0;
            // A negative rint returns early with a null result and leaves ptr unread.
            if (rint < 0)
            {
                result = null;
                return return1;
            }

            // rint bytes are copied from ptr into managed memory before anything else touches the
            // pointer.
            var resBytes = new byte[rint];
            Marshal.Copy(ptr, resBytes, 0, rint);
            // The native buffer is released right after copying, so it must not be used again.
            ReleaseBuffer(ptr);
            result = BmpBytesToBitmapImage(resBytes);

            // 通知gc垃圾回收，回收内存（否则会导致内存泄漏）
            GC.Collect();
            return return1;
        }

        /// <summary>
        /// 增强证件 
        /// </summary>
        /// <param name="inputImgPath">输入图片路径</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <param name="outputImgPath">增强后的图片路径</param>
        /// <returns>
        /// 返回值：（1，没找到，2，授权失败）dll没返回负数
        /// </returns>
        public int EnhanceCard(string inputImgPath, int[] paper, string outputImgPath)
        {
            int rint = 0;
            if (paper != null)
            {
                // The point count is paper.Length / 2, e.g. 4 for eight coordinates, or 0 with a
                // null array.
                rint = EnhanceCardByPath(inputImgPath, paper, paper.Length / 2, outputImgPath);
            }
            else
            {
                rint = EnhanceCardByPath(inputImgPath, null, 0, outputImgPath);
            }
            // Only negative codes survive; every non-negative value the library returns is
            // reported as 0.
            if (rint >= 0)
            {
                return 0;
            }
            return rint;
        }

        /// <summary>
        /// 增强证件
        /// </summary>
        /// <param name="bmp">输入图片</param>
        /// <param name="result">增强后的图片</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <returns>
        /// 返回值：（1，没找到，2，授权失败）dll没返回负数
        /// </returns>
        public int EnhanceCard(BitmapImage bmp, out BitmapImage result, int[] paper)
        {
            int rint = 0;
            var bmpByte = BitmapImageToBmpBytes(bmp);
            // The image is re-encoded as BMP and sent with its byte length; rint reports the
            // output size or an error.
            var ptr = EnhanceCardByBuffer(bmpByte, bmpByte.Length, paper, paper == null ? 0 : paper.Length / 2, ref rint);

            int return1 = rint < 0 ? rint : 0;
            // On error result is null and the negative code is returned as is.
            if (rint < 0)
            {
                result = null;
                return return1;
            }

            // resBytes is sized exactly by rint, so the copy reads no more than the library
            // reported.
            var resBytes = new byte[rint];
            Marshal.Copy(ptr, resBytes, 0, rint);
            // Freed before decoding, since the decode works only on the managed copy.
            ReleaseBuffer(ptr);
            result = BmpBytesToBitmapImage(resBytes);

            // 通知gc垃圾回收，回收内存（否则会导致内存泄漏）
            GC.Collect();
            return return1;
        }

        /// <summary>
        /// 增强图片
        /// </summary>
        /// <param name="inputImgPath">输入图片路径</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <param name="outputImgPath">增强后的图片路径</param>
        /// <returns>
        /// 返回值：（1，没找到，2，授权失败）dll没返回负数
        /// </returns>
        public int EnhancePhoto(string inputImgPath, int[] paper, string outputImgPath)
        {
            int rint = 0;
            if (paper != null)
            {
                // The corner count is halved to a point count, matching the other enhance
                // wrappers.
                rint = EnhancePhotoByPath(inputImgPath, paper, paper.Length / 2, outputImgPath);
            }
            else
            {
                rint = EnhancePhotoByPath(inputImgPath, null, 0, outputImgPath);
            }
            // Folds non-negative codes to 0, so callers only see negative failures.
            if (rint >= 0)
            {
                return 0;
            }
            return rint;
        }

        /// <summary>
        /// 增强图片
        /// </summary>
        /// <param name="bmp">输入图片</param>
        /// <param name="result">增强后的图片</param>
        /// <param name="paper">找到的纸张坐标，可以通过检测接口获得，如果未知，则置为null，（推荐使用检测接口找到纸张）</param>
        /// <returns>
        /// 返回值：（1，没找到，2，授权失败）dll没返回负数
        /// </returns>
        public int EnhancePhoto(BitmapImage bmp, out BitmapImage result, int[] paper)
        {
            int rint = 0;
            var bmpByte = BitmapImageToBmpBytes(bmp);
            // The buffer form of the photo mode, with the same length and paper rules as the other
            // enhancers.
            var ptr = EnhancePhotoByBuffer(bmpByte, bmpByte.Length, paper, paper == null ? 0 : paper.Length / 2, ref rint);

            int return1 = rint < 0 ? rint : 0;
            // A negative rint means no buffer is read, and result stays null.
            if (rint < 0)
            {
                result = null;
                return return1;
            }

            // The byte count comes from rint, e.g. rint 1000 copies 1000 bytes from ptr.
            var resBytes = new byte[rint];
            Marshal.Copy(ptr, resBytes, 0, rint);
            // ReleaseBuffer follows the copy, and after it ptr must not be used again.
            ReleaseBuffer(ptr);
            result = BmpBytesToBitmapImage(resBytes);

            // 通知gc垃圾回收，回收内存（否则会导致内存泄漏）
            GC.Collect();
            return return1;
        }
        
    }
}
