/*
 * A public class with only an empty parameterless constructor and no other members.
 */
namespace EasiCamera.UI
{
    public class EnglishCompositionCorrectionAdorner
    {
        public EnglishCompositionCorrectionAdorner()
        {
        }
    }
}
