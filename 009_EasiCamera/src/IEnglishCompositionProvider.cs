/*
 * Two async web calls: OCR from a base64 image, and correction of composition text.
 */
using System.Threading.Tasks;

namespace EasiCamera
{
    public interface IEnglishCompositionProvider
    {
        Task<CorrectEnglishCompositionResponse> GetCorrectEnglishCompositionByTextResult(string text);

        Task<GetOcrTextResponse> GetOcrText(string imageBase64);
    }
}
