/*
 * Camera resolution value that prints as Width*Height and whose equality and hash use only Width
 * and Height, ignoring Friendlyname.
 */
namespace EasiCamera
{
    public struct CamResolution
    {
        public string Friendlyname { get; set; }
        public uint Width { get; set; }
        public uint Height { get; set; }

        public override string ToString()
        {
            return $"{Width}*{Height}";
        }

        public override bool Equals(object obj)
        {
            if (obj?.GetType().Name != nameof(CamResolution)) return false;
            CamResolution obj1 = (CamResolution)obj;
            return obj1.Width == Width && obj1.Height == Height;
        }

        public override int GetHashCode()
        {
            // The two sides are XORed, so 640*480 and 480*640 share a hash but still compare
            // unequal.
            return (int)(Width ^ Height);
        }
    }
}
