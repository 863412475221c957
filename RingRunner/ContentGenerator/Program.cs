namespace RingRunner.ContentGenerator
{
    /// <summary>
    /// Writes the placeholder content into the folder given as the first argument (the program's
    /// Content folder), taking the animation keys from the source folders given after it.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            Assets.WriteAll(args[0], args[1..]);
        }
    }
}
