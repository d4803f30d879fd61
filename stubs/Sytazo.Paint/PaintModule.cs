// Stand-in for the maker's paint framework start-up module (Sytazo.Paint): only the members EasiCamera calls; it sets nothing up.
namespace Sytazo.Paint
{
    public class PaintModule
    {
        public void Initialize()
        {
        }
    }
}
