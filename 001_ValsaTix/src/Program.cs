namespace ValsaTix
{
    class Program
    {
        /// <summary>
        /// Does no work; all imaging calls go through GarvitiaSdk.
        /// </summary>
        static void Main(string[] args)
        {
        }
    }
}
